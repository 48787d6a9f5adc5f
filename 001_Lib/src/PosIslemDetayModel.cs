/*
 * One POS operation line with product, quantity, price and amount, plus strMiktar and strTutar
 * text fields beside the decimal values.
 */
namespace Lib
{
    public class PosIslemDetayModel
    {
        public string Islem { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public decimal Tutar { get; set; }
        public string strMiktar { get; set; }
        public string strTutar { get; set; }
    }
}
