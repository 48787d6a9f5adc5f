/*
 * An Entity row of three strings, with Fiyat held as text rather than a decimal.
 */
namespace Lib
{
    public class frBarkodBas : Entity
    {
        public string UrunAdi { get; set; }
        public string Fiyat { get; set; }
        public string Barkod { get; set; }
    }
}
