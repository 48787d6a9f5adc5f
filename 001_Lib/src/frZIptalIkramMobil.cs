using System;

namespace Lib
{
    /// <summary>
    /// Mobile cancelled or complimentary line; strTarih and strTutar carry the display text of Tarih
    /// and Tutar.
    /// </summary>
    public class frZIptalIkramMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Tip { get; set; }
        public string UrunAdi { get; set; }
        public DateTime Tarih { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public string SalonMasa { get; set; }
        public string KasiyerAdi { get; set; }
        public string GarsonAdi { get; set; }

        public string strTarih { get; set; }
        public string strTutar { get; set; }
    }
}
