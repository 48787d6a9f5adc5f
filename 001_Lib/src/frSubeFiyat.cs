namespace Lib
{
    /// <summary>
    /// A branch's own counter, table and delivery prices for a product.
    /// </summary>
    public class frSubeFiyat : Entity
    {
        public int UrunId { get; set; }
        public decimal TezgahFiyat { get; set; }
        public decimal MasaFiyat { get; set; }
        public decimal PaketFiyat { get; set; }
        public int SubeId { get; set; }
    }
}
