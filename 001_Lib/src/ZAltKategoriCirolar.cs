/*
 * A name and a decimal total for one AltKategori, and ZKategoriCirolar nests a list of these.
 */
namespace Lib
{
    public class ZAltKategoriCirolar
    {
        public string AltKategori { get; set; }
        public decimal Tutar { get; set; }
    }
}
