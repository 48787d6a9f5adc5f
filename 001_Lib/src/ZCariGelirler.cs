/*
 * A row with a date, CariAdi, Aciklama, a Tip string and a decimal Tutar, listed in
 * ZModel.CariGelirler.
 */
using System;

namespace Lib
{
    public class ZCariGelirler
    {
        public DateTime Tarih { get; set; }
        public string CariAdi { get; set; }
        public string Aciklama { get; set; }
        public string Tip { get; set; }
        public decimal Tutar { get; set; }
    }
}
