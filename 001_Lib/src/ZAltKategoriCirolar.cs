namespace Lib
{
    public class ZAltKategoriCirolar
    {
        public decimal Tutar { get; set; }
    }
}
