/*
 * An extra chosen on a receipt line: it names the receipt by both FisId and FisNo, along with the
 * product, the extra, its linked product, price and count.
 */
namespace Lib
{
    public class frFisIlave : Entity
    {
        public int SubeId { get; set; }
        public int FisId { get; set; }
        public int FisNo { get; set; }
        public int UrunId { get; set; }
        public decimal Fiyat { get; set; }
        public int IlaveId { get; set; }
        public int IlaveUrunId { get; set; }
        public bool Gon { get; set; }
        public int Verilen { get; set; }
    }
}
