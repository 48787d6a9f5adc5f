/*
 * A row with a date, Tip, Aciklama, Tutar and a MasrafTipi string, listed in ZModel.Masraflar.
 */
using System;

namespace Lib
{
    public class ZMasrafDetaylar
    {
        public DateTime Tarih { get; set; }
        public string Tip { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public string MasrafTipi { get; set; }
    }
}
