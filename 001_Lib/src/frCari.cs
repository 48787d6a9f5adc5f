using System;

namespace Lib
{
    public class frCari : Entity
    {
        public string Ad { get; set; }
        public string Kod { get; set; }
        public string Unvan { get; set; }
        public string VD { get; set; }
        public string VN { get; set; }
        public string FaturaAdresi { get; set; }
        public string IrsaliyeAdresi { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string Gsm1 { get; set; }
        public string Gsm2 { get; set; }
        public string Gsm3 { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string Mail1 { get; set; }
        public string Mail2 { get; set; }
        public string Mail3 { get; set; }
        public string Web { get; set; }
        public string Iban { get; set; }
        public string SubeKodu { get; set; }
        public string SubeAdi { get; set; }
        public string HesapNo { get; set; }
        public string Yetkili { get; set; }
        public string KullaniciAdi { get; set; }
        public string Parola { get; set; }
        public int Tip { get; set; }
        public bool Aktif { get; set; }
        public string Adres { get; set; }
        public int SiraNo { get; set; }
        public int UstCari { get; set; }
        public bool PosOdemeTipi { get; set; }
        public int EkFiyatTipi { get; set; }
        public string TicaretSicilNo { get; set; }
        public string MersisNo { get; set; }
        public int VergiTipi { get; set; }
        public decimal Maas { get; set; }
        public bool MaasHesabi { get; set; }
        public string Plaka { get; set; }
        public decimal RiskLimiti { get; set; }
        public int SubeId { get; set; }
        public string WebSifre { get; set; }
        public bool MasterSube { get; set; }

        /// <summary>
        /// Picture joined from frCariResim through EkFiyatTipi.
        /// </summary>
        public byte[] Resim { get; set; }
        /// <summary>
        /// Opening debit (AB) and credit (AA) summed from frAcilisBakiye.
        /// </summary>
        public decimal AB { get; set; }
        public decimal AA { get; set; }
        public decimal Bakiye { get; set; }
        public decimal DevirBakiye { get; set; }

        private string odemeTipi;
        /// <summary>
        /// Payment type name. A query may set it (PaketCariBilgi); otherwise a payment-type
        /// account, as OdemeTipiBilgi returns it, is named by its own Ad.
        /// </summary>
        public string OdemeTipi
        {
            get { return odemeTipi ?? Ad; }
            set { odemeTipi = value; }
        }
        public string SiparisNot { get; set; }
        /// <summary>
        /// Date of a delivery receipt's first line (PaketCariBilgi); unset otherwise, so that
        /// Ekle.Cari, which hands every member to sp_EkleCari, sends no out-of-range date.
        /// </summary>
        public DateTime? Tarih { get; set; }
    }
}
