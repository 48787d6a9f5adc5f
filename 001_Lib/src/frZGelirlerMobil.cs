using System;

namespace Lib
{
    /// <summary>
    /// Mobile income row per payment type; Oran is the share of the total in percent, SiraNo the
    /// display order (cash first).
    /// </summary>
    public class frZGelirlerMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Tip { get; set; }
        public decimal Oran { get; set; }
        public decimal Tutar { get; set; }
        public int SiraNo { get; set; }

        public string strOran { get; set; }
        public string strTutar { get; set; }
    }
}
