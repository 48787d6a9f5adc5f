/*
 * A POS sale row: receipt number, date, account id and name, Seri and Sira texts, and the total
 * amount.
 */
using System;

namespace Lib
{
    public class PosSatisListModel
    {
        public int FisNo { get; set; }
        public DateTime Tarih { get; set; }
        public int CariId { get; set; }
        public string Cari { get; set; }
        public string Seri { get; set; }
        public string Sira { get; set; }
        public decimal Tutar { get; set; }
    }
}
