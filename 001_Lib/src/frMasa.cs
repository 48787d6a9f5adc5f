namespace Lib
{
    /// <summary>
    /// A table in a hall. FisNo, FisTutar, Odenen and SureliSayisi come from the table listing
    /// procedures (the open receipt on the table); AtananGarson and SalonAdi from listings that join
    /// them; Salon is the hall object that Bilgi.Masa attaches.
    /// </summary>
    public class frMasa : Entity
    {
        public string Masa { get; set; }
        public int SalonId { get; set; }
        public int Yukseklik { get; set; }
        public int SubeId { get; set; }
        public bool Gon { get; set; }
        public bool Aktif { get; set; }
        public string GeciciAd { get; set; }
        public bool Kilitli { get; set; }
        public int DurumId { get; set; }
        public int AtananGarsonId { get; set; }
        public bool Kuversiz { get; set; }

        public int FisNo { get; set; }
        public decimal FisTutar { get; set; }
        public decimal Odenen { get; set; }
        public int SureliSayisi { get; set; }
        public string AtananGarson { get; set; }
        public string SalonAdi { get; set; }
        public frSalon Salon { get; set; }
    }
}
