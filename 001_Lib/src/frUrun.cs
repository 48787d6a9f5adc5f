/*
 * Carries one product's data as auto-properties only, with no logic, so each member holds just
 * what its caller or a query mapping sets and otherwise keeps its default of 0, false or null. The
 * example program builds one with a name, three prices, category ids and the Aktif and Pos flags,
 * then hands it to DB.EkleUrun, which returns the new id; it leaves every other member at its
 * default.
 */
namespace Lib
{
    /// <summary>
    /// A product with its prices, category, unit, VAT, printer and label data. Kategori, Birim and
    /// Stok come from the procedures and listings that join them; trzMiktar is the weight read from a
    /// scale barcode.
    /// </summary>
    public class frUrun : Entity
    {
        public string UrunAdi { get; set; }
        /// <summary>
        /// The example sets TezgahFiyat, MasaFiyat and PaketFiyat to one figure, so a product added
        /// that way costs the same at the counter, at a table and for delivery.
        /// </summary>
        public decimal TezgahFiyat { get; set; }
        public decimal MasaFiyat { get; set; }
        public decimal PaketFiyat { get; set; }
        public decimal OzelFiyat1 { get; set; }
        public decimal OzelFiyat2 { get; set; }
        public decimal OzelFiyat3 { get; set; }
        public int KategoriId { get; set; }
        /// <summary>
        /// The example passes 0 here for products that have no subcategory, such as Ayran and
        /// Köfte.
        /// </summary>
        public int AltKategoriId { get; set; }
        public int BirimId { get; set; }
        public bool Aktif { get; set; }
        public bool Pos { get; set; }
        public int YaziciId { get; set; }
        public int KdvId { get; set; }
        public int Tipi { get; set; }
        /// <summary>
        /// The example leaves this unset, so products added there are passed with a null code.
        /// </summary>
        public string UrunKodu { get; set; }
        public int SiraNo { get; set; }
        public decimal MinSeviye { get; set; }
        public decimal MaxSeviye { get; set; }
        public int TeraziGrup { get; set; }
        public bool Tartim { get; set; }
        public int PluNo { get; set; }
        public bool Sevkiyat { get; set; }
        public decimal SevkiyatFiyati { get; set; }
        public bool Uretim { get; set; }
        public int HizliMenuId { get; set; }
        public int RafOmru { get; set; }
        public decimal KatSayi { get; set; }
        public decimal PisirmeFiresi { get; set; }
        public decimal EkFiyat1 { get; set; }
        public decimal EkFiyat2 { get; set; }
        public decimal EkFiyat3 { get; set; }
        public decimal EkFiyat4 { get; set; }
        public decimal EkFiyat5 { get; set; }
        public decimal EkFiyat6 { get; set; }
        public bool SatistaMiktarSor { get; set; }
        public bool AramadaGizle { get; set; }
        public int SaklamaDerecesi { get; set; }
        public decimal PisirmeFiresiSube { get; set; }
        public bool SatistanUretim { get; set; }
        public string UrunAdiEng { get; set; }
        public bool BarkoddaGizle { get; set; }
        public string Gs1 { get; set; }
        public string Icindekiler { get; set; }
        public string AlerjiUyarisi { get; set; }
        public string DepolamaKosullari { get; set; }
        public string TuketimOnerisi { get; set; }
        public string Per { get; set; }
        public string GDAPer { get; set; }
        public string BesinOgeBaslik { get; set; }
        public string Tarif { get; set; }
        public bool IlaveZorunlu { get; set; }
        public bool Sureli { get; set; }
        public bool Kuversiz { get; set; }
        public int OtelBonusId { get; set; }
        public bool Setli { get; set; }

        /// <summary>
        /// The example's insert sets none of these four, so a freshly built frUrun carries null
        /// names and 0 for Stok and trzMiktar.
        /// </summary>
        public string Kategori { get; set; }
        public string Birim { get; set; }
        public decimal Stok { get; set; }
        public decimal trzMiktar { get; set; }
    }
}
