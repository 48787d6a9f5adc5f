/*
 * One row shape shared by ZModel.Ikramlar and ZModel.Iptaller, and nothing in the type marks which
 * list a row belongs to apart from whatever its Tip string holds.
 */
using System;

namespace Lib
{
    public class ZIptalIkram
    {
        public DateTime Tarih { get; set; }
        public string Tip { get; set; }
        public string UrunAdi { get; set; }
        public string Aciklama { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
        public string SalonMasa { get; set; }
        public string KasiyerAdi { get; set; }
        public string GarsonAdi { get; set; }
    }
}
