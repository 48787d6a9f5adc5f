namespace Lib
{
    public class ZGarson
    {
        public decimal Tutar { get; set; }
        public decimal Oran { get; set; }
        public string strOran { get; set; }
    }
}
