using System;

namespace Lib
{
    /// <summary>
    /// Mobile waiter turnover row; Oran is the share of the total in percent, strOran and strTutar
    /// its display text.
    /// </summary>
    public class frZGarsonMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Garson { get; set; }
        public int Sayi { get; set; }
        public decimal Tutar { get; set; }
        public decimal Oran { get; set; }

        public string strOran { get; set; }
        public string strTutar { get; set; }
    }
}
