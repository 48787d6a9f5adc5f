/*
 * An Entity row that ties SubeId and CariId to separate decimal AcilisBorc and AcilisAlacak
 * amounts.
 */
namespace Lib
{
    public class frAcilisBakiye : Entity
    {
        public int SubeId { get; set; }
        public int CariId { get; set; }
        public decimal AcilisBorc { get; set; }
        public decimal AcilisAlacak { get; set; }
    }
}
