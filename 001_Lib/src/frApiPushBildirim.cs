/*
 * Entity-derived pair of a FirmaId and an ExpoId string.
 */
namespace Lib
{
    public class frApiPushBildirim : Entity
    {
        public int FirmaId { get; set; }
        public string ExpoId { get; set; }
    }
}
