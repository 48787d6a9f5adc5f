using System;

namespace Lib
{
    /// <summary>
    /// A payment taken on a receipt. OdemeTipi (the paying account's name, or Nakit) and Doviz are
    /// filled only by VT.OdemeBilgi.
    /// </summary>
    public class frOdeme : Entity
    {
        public int OdemeTipiId { get; set; }
        public decimal Tutar { get; set; }
        public DateTime Tarih { get; set; }
        public int FisNo { get; set; }
        public int DovizTipiId { get; set; }
        public int SubeId { get; set; }
        public bool Gon { get; set; }
        public int CariId { get; set; }

        public string OdemeTipi { get; set; }
        public string Doviz { get; set; }
    }
}
