/*
 * A row with Masa, FisNo, a decimal Tutar and an int Sayi, listed in ZModel.MasaBazliSatislar.
 */
namespace Lib
{
    public class ZMasaBazliSatis
    {
        public string Masa { get; set; }
        public int FisNo { get; set; }
        public decimal Tutar { get; set; }
        public int Sayi { get; set; }
    }
}
