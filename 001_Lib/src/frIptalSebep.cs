namespace Lib
{
    /// <summary>
    /// A cancellation reason that can be chosen when a line is cancelled.
    /// </summary>
    public class frIptalSebep : Entity
    {
        public string Ad { get; set; }
        public bool Aktif { get; set; }
    }
}
