using System;

namespace Lib
{
    /// <summary>
    /// A table or room reservation. Entry and exit dates and times are kept as text as entered.
    /// Saat, Masa and Salon are joined in by VT.ListRezervasyon.
    /// </summary>
    public class frRezervasyon : Entity
    {
        public int MasaId { get; set; }
        public DateTime Tarih { get; set; }
        public string AdSoyad { get; set; }
        public string Telefon { get; set; }
        public string Aciklama { get; set; }
        public int KullaniciId { get; set; }
        public bool Aktif { get; set; }
        public string GirisTarihi { get; set; }
        public string GirisSaati { get; set; }
        public string CikisTarihi { get; set; }
        public string CikisSaati { get; set; }
        public string Kat { get; set; }
        public string Oda { get; set; }
        public string Seziya { get; set; }
        public string Pin { get; set; }

        public string Saat { get; set; }
        public string Masa { get; set; }
        public string Salon { get; set; }
    }
}
