/*
 * An Entity row that gives a decimal Katsayi between the Birim1 and Birim2 ids for one UrunId.
 */
namespace Lib
{
    public class frBirimCevirme : Entity
    {
        public int UrunId { get; set; }
        public int Birim1 { get; set; }
        public int Birim2 { get; set; }
        public decimal Katsayi { get; set; }
    }
}
