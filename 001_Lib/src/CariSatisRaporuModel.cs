/*
 * Per-account sales report row keyed by CariId: sale and purchase totals, and the Gelir, Gider,
 * Masraf and PosNakit sums.
 */
namespace Lib
{
    public class CariSatisRaporuModel
    {
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public decimal SatisTutari { get; set; }
        public decimal AlisTutari { get; set; }
        public decimal Gelir { get; set; }
        public decimal Gider { get; set; }
        public decimal Masraf { get; set; }
        public decimal PosNakit { get; set; }
    }
}
