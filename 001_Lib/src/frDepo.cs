/*
 * A warehouse, with its name and whether it is active.
 */
namespace Lib
{
    public class frDepo : Entity
    {
        public string DepoAdi { get; set; }
        public bool Aktif { get; set; }
    }
}
