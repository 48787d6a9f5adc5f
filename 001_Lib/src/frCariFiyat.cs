/*
 * An account's own price for one product, and whether that price includes VAT.
 */
namespace Lib
{
    public class frCariFiyat : Entity
    {
        public int CariId { get; set; }
        public int UrunId { get; set; }
        public decimal Fiyat { get; set; }
        public bool KdvDahil { get; set; }
        // Read from joins in VT.CariFiyatlari.
        public string Ad { get; set; }
        public string Unvan { get; set; }
        public string UrunAdi { get; set; }
        public bool Sevkiyat { get; set; }
        public string Kategori { get; set; }
        public string Birim { get; set; }
        /// <summary>
        /// These are separate decimals set when the row is read, and nothing in this class derives
        /// them from Fiyat.
        /// </summary>
        public decimal TezgahFiyat { get; set; }
        public decimal MasaFiyat { get; set; }
        public decimal PaketFiyat { get; set; }
        public decimal AlisFiyati { get; set; }
    }
}
