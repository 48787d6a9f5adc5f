/*
 * Plain holder of a date, decimal Miktar and Fiyat, the KdvDahil flag and a Kaynak string.
 */
using System;

namespace Lib
{
    public class SonAlisModel
    {
        public DateTime Tarih { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public bool KdvDahil { get; set; }
        public string Kaynak { get; set; }
    }
}
