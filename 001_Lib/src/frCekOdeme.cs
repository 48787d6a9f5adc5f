/*
 * One payment made against a cheque, with its amount, date, instalment, number and bank.
 */
using System;

namespace Lib
{
    public class frCekOdeme : Entity
    {
        public int CekId { get; set; }
        public decimal Tutar { get; set; }
        public DateTime Tarih { get; set; }
        public int Taksit { get; set; }
        public int Numara { get; set; }
        public int BankaId { get; set; }
    }
}
