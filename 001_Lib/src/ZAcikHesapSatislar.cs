namespace Lib
{
    public class ZAcikHesapSatislar
    {
        public string CariAdi { get; set; }
    }
}
