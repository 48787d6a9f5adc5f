/*
 * A shelf-label row: product, category, unit, price and barcode, an integer BarkodMiktar, and a
 * Sec flag marking the row as chosen.
 */
namespace Lib
{
    public class RafEtiketListModel
    {
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public string Kategori { get; set; }
        public string Birim { get; set; }
        public int BarkodMiktar { get; set; }
        public decimal Fiyat { get; set; }
        public string Barkod { get; set; }
        public bool Sec { get; set; }
    }
}
