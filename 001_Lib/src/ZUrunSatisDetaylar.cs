/*
 * A product line with a Sureli flag, decimal Miktar and Tutar, a Birim string and a strMiktar
 * string kept apart from Miktar.
 */
namespace Lib
{
    public class ZUrunSatisDetaylar
    {
        public string UrunAdi { get; set; }
        public bool Sureli { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
        public string Birim { get; set; }
        public string strMiktar { get; set; }
    }
}
