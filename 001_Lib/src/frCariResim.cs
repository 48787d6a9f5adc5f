/*
 * Picture bytes for one account; Resim is null until assigned.
 */
namespace Lib
{
    public class frCariResim : Entity
    {
        public int CariId { get; set; }
        public byte[] Resim { get; set; }
    }
}
