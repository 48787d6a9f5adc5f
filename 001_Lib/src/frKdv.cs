namespace Lib
{
    /// <summary>
    /// A VAT rate, as a whole percentage.
    /// </summary>
    public class frKdv : Entity
    {
        public int Oran { get; set; }
        public bool Aktif { get; set; }
    }
}
