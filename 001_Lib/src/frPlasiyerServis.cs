namespace Lib
{
    /// <summary>
    /// A delivery round (service) a salesperson can be assigned to.
    /// </summary>
    public class frPlasiyerServis : Entity
    {
        public string Servis { get; set; }
        public bool Aktif { get; set; }
    }
}
