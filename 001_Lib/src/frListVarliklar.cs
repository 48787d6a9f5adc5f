namespace Lib
{
    /// <summary>
    /// Asset row (cash, bank and the like) sent for the mobile report of a company.
    /// </summary>
    public class frListVarliklar : Entity
    {
        public int FirmaId { get; set; }
        public int Sira { get; set; }
        public string icon { get; set; }
        public string Ad { get; set; }
        public string BakiyeStr { get; set; }
        public string Yuzde { get; set; }
        public string YuzdeStr { get; set; }
        public decimal Bakiye { get; set; }
    }
}
