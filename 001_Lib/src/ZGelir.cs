/*
 * A row with SiraNo, Tip, Tutar, Oran and a strOran string that is set independently of Oran.
 */
namespace Lib
{
    public class ZGelir
    {
        public int SiraNo { get; set; }
        public string Tip { get; set; }
        public decimal Tutar { get; set; }
        public decimal Oran { get; set; }
        public string strOran { get; set; }
    }
}
