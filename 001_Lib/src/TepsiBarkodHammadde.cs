/*
 * Holds a product name and its UrunAdiEng counterpart, both nullable strings.
 */
namespace Lib
{
    public class TepsiBarkodHammadde
    {
        public string UrunAdi { get; set; }
        public string UrunAdiEng { get; set; }
    }
}
