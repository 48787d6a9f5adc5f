/*
 * A per-Garson count, total and Oran, with strOran as a separate string that nothing here derives
 * from Oran.
 */
namespace Lib
{
    public class ZGarson
    {
        public string Garson { get; set; }
        public int Sayi { get; set; }
        public decimal Tutar { get; set; }
        public decimal Oran { get; set; }
        public string strOran { get; set; }
    }
}
