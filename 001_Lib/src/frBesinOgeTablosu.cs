/*
 * An Entity row for a UrunId and a Cinsi, with Per100g and Yuzde kept as text rather than numbers.
 */
namespace Lib
{
    public class frBesinOgeTablosu : Entity
    {
        public int UrunId { get; set; }
        public string Cinsi { get; set; }
        public string Per100g { get; set; }
        public string Yuzde { get; set; }
    }
}
