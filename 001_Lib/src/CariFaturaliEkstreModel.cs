/*
 * One row of an account statement with invoices: account, date, receipt number, description, and
 * separate sale, purchase, collection, payment and balance amounts.
 */
using System;

namespace Lib
{
    public class CariFaturaliEkstreModel
    {
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public DateTime Tarih { get; set; }
        public int FisNo { get; set; }
        public string Aciklama { get; set; }
        public decimal SatisTutari { get; set; }
        public decimal AlisTutari { get; set; }
        public decimal Tahsilat { get; set; }
        public decimal Odeme { get; set; }
        public decimal Bakiye { get; set; }
    }
}
