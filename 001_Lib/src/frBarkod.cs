/*
 * An Entity row that ties one Barkod string to a UrunId.
 */
namespace Lib
{
    public class frBarkod : Entity
    {
        public int UrunId { get; set; }
        public string Barkod { get; set; }
    }
}
