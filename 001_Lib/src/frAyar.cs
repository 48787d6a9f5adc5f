/*
 * Holds a single Cevap string and, unlike the other fr classes shown, does not derive from Entity.
 */
namespace Lib
{
    public class frAyar
    {
        public string Cevap { get; set; }
    }
}
