/*
 * Entity-based price report row: a product and unit with purchase, counter, last purchase and cost
 * prices.
 */
namespace Lib
{
    public class FiyatRaporu : Entity
    {
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public decimal AlisFiyati { get; set; }
        public decimal TezgahFiyat { get; set; }
        public decimal SonAlis { get; set; }
        public decimal Maliyet { get; set; }
    }
}
