/*
 * Per-product category figures: quantity, amount, OzelFiyat1 price and cost, with MiktarOran and
 * TutarOran ratio fields beside the raw quantity and amount.
 */
namespace Lib
{
    public class KategorizeOranlar
    {
        public int UrunId { get; set; }
        public string Kategori { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
        public decimal OzelFiyat1 { get; set; }
        public decimal Maliyet { get; set; }
        public decimal MiktarOran { get; set; }
        public decimal TutarOran { get; set; }
    }
}
