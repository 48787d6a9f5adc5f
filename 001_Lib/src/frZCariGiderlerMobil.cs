using System;

namespace Lib
{
    /// <summary>
    /// Mobile account outgoing row; strTarih and strTutar carry the display text of Tarih and Tutar.
    /// </summary>
    public class frZCariGiderlerMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public DateTime Tarih { get; set; }
        public string CariAdi { get; set; }
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; }

        public string strTarih { get; set; }
        public string strTutar { get; set; }
    }
}
