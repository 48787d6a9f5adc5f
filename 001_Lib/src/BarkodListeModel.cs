/*
 * A product row for barcode lists: name, unit, category, stock, barcode and counter price, plus an
 * AramaMetni text field.
 */
namespace Lib
{
    public class BarkodListeModel
    {
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public string Kategori { get; set; }
        public decimal Stok { get; set; }
        public string Barkod { get; set; }
        public decimal TezgahFiyat { get; set; }
        public string AramaMetni { get; set; }
    }
}
