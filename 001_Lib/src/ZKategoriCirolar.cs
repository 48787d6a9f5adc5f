/*
 * A Kategori total with Oran and a separate strOran string, plus a nested ZAltKategoriCirolar list
 * that stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Lib
{
    public class ZKategoriCirolar
    {
        public string Kategori { get; set; }
        public decimal Tutar { get; set; }
        public decimal Oran { get; set; }
        public string strOran { get; set; }
        public List<ZAltKategoriCirolar> ZAltKategoriCirolar { get; set; }
    }
}
