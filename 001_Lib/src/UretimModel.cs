/*
 * A per-product row with UrunId, UrunAdi, Birim, TezgahFiyat and a set of decimal quantity columns
 * from Dunden to Tezgah, plus TezgahTutar.
 */
namespace Lib
{
    public class UretimModel
    {
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public decimal TezgahFiyat { get; set; }
        public decimal Dunden { get; set; }
        public decimal Uretim { get; set; }
        public decimal SatinAlma { get; set; }
        public decimal SatinAlmaIade { get; set; }
        public decimal PlasiyerIade { get; set; }
        public decimal FaturaSatis { get; set; }
        public decimal PosSatis { get; set; }
        public decimal Plasiyer { get; set; }
        public decimal Fire { get; set; }
        public decimal Personel { get; set; }
        /// <summary>
        /// Kalan, Tezgah and TezgahTutar are set by callers, and this class does no arithmetic
        /// between the columns.
        /// </summary>
        public decimal Kalan { get; set; }
        public decimal Tezgah { get; set; }
        public decimal TezgahTutar { get; set; }
    }
}
