/*
 * An Entity row with a Birim name, its BirimEng counterpart and an Aktif flag.
 */
namespace Lib
{
    public class frBirim : Entity
    {
        public string Birim { get; set; }
        public bool Aktif { get; set; }
        public string BirimEng { get; set; }
    }
}
