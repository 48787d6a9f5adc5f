/*
 * A data row with no behaviour: one product on a receipt (FisId) with its price, amount, region
 * number, Sureli flag and date.
 */
using System;

namespace Lib
{
    public class AdisyonModel
    {
        public int FisId { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public decimal Fiyat { get; set; }
        public decimal Tutar { get; set; }
        public int BolgeNo { get; set; }
        public bool Sureli { get; set; }
        public DateTime Tarih { get; set; }
    }
}
