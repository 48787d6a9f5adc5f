namespace Lib
{
    /// <summary>
    /// An expense type.
    /// </summary>
    public class frMasrafTipi : Entity
    {
        public string MasrafTipi { get; set; }
        public bool Aktif { get; set; }
    }
}
