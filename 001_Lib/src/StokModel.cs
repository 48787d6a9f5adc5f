/*
 * Holds one product row with EskiMiktar and SayimMiktari, MinSeviye and MaxSeviye bounds, two
 * prices and the Fark, FarkTutari and StokDegeri values.
 */
namespace Lib
{
    public class StokModel
    {
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public decimal EskiMiktar { get; set; }
        public decimal SayimMiktari { get; set; }
        public decimal MinSeviye { get; set; }
        public decimal MaxSeviye { get; set; }
        public decimal OzelFiyat1 { get; set; }
        public decimal TezgahFiyat { get; set; }
        /// <summary>
        /// Fark, FarkTutari and StokDegeri are plain settable values, and nothing here computes
        /// them from the quantities or prices.
        /// </summary>
        public decimal Fark { get; set; }
        public decimal FarkTutari { get; set; }
        public decimal StokDegeri { get; set; }
        public string strStok { get; set; }
    }
}
