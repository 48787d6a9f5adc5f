/*
 * One sold item per account and date, with its type, quantity, amount and unit; MiktarString is a
 * text field beside the decimal Miktar.
 */
using System;

namespace Lib
{
    public class CariSatislari
    {
        public DateTime Tarih { get; set; }
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public string UrunAdi { get; set; }
        public string Tip { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
        public string Birim { get; set; }
        public string MiktarString { get; set; }
    }
}
