/*
 * Holds a number, an amount and a date, nothing else.
 */
using System;

namespace Lib
{
    public class CekOdenenForBanka
    {
        public int Numara { get; set; }
        public decimal Tutar { get; set; }
        public DateTime Tarih { get; set; }
    }
}
