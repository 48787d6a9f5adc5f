namespace Lib
{
    /// <summary>
    /// Product row sent for the mobile report of a company.
    /// </summary>
    public class frZUrunler : Entity
    {
        public int FirmaId { get; set; }
        public string UrunAdi { get; set; }
        public decimal Fiyat { get; set; }
        public string Kategori { get; set; }
        public decimal Stok { get; set; }
    }
}
