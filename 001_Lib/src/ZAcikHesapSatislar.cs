/*
 * A row with CariAdi, Tarih, UrunAdi, Miktar and Tutar, and both ZAcikHesapSatislarCariBazli and
 * ZModel hold lists of it.
 */
using System;

namespace Lib
{
    public class ZAcikHesapSatislar
    {
        public string CariAdi { get; set; }
        public DateTime Tarih { get; set; }
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
    }
}
