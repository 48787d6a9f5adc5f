/*
 * A flat row that joins a receipt (FisNo, FisId), a product with its unit and category, the
 * amounts, a KullaniciId and two cari parties, with each Id paired with its display name.
 */
using System;

namespace Lib
{
    public class SubeTransferRaporModel
    {
        public DateTime Tarih { get; set; }
        public int FisNo { get; set; }
        public int FisId { get; set; }
        public string Aciklama { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public int BirimId { get; set; }
        public string Birim { get; set; }
        public int KategoriId { get; set; }
        public string Kategori { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        /// <summary>
        /// Tutar is stored, not derived, and nothing here ties it to Miktar times Fiyat.
        /// </summary>
        public decimal Tutar { get; set; }
        public int KullaniciId { get; set; }
        /// <summary>
        /// KaynakCariId and HedefCariId each pair with the name in the string field that follows
        /// them.
        /// </summary>
        public int KaynakCariId { get; set; }
        public string Kaynak { get; set; }
        public int HedefCariId { get; set; }
        public string Hedef { get; set; }
    }
}
