namespace Lib
{
    /// <summary>
    /// A shelf.
    /// </summary>
    public class frRaf : Entity
    {
        public string RafAdi { get; set; }
        public bool Aktif { get; set; }
    }
}
