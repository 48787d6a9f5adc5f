/*
 * Groups four string settings, none validated or defaulted here, so each starts null.
 */
namespace Lib
{
    public class VatanSmsAyar
    {
        public string MusteriNo { get; set; }
        public string KullaniciAdi { get; set; }
        public string Sifre { get; set; }
        public string Orjinator { get; set; }
    }
}
