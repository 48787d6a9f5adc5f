/*
 * Like ZCariGelirler without Tip, and ZModel.CariGiderler holds a list of these.
 */
using System;

namespace Lib
{
    public class ZCariGiderler
    {
        public DateTime Tarih { get; set; }
        public string CariAdi { get; set; }
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; }
    }
}
