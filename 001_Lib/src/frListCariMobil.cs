namespace Lib
{
    /// <summary>
    /// Account balance row sent for the mobile report of a company.
    /// </summary>
    public class frListCariMobil : Entity
    {
        public int FirmaId { get; set; }
        public string CariAdi { get; set; }
        public int CariId { get; set; }
        public decimal Bakiye { get; set; }
        public decimal BorcBakiye { get; set; }
        public decimal AlacakBakiye { get; set; }
        public int SubeId { get; set; }
        public string Tip { get; set; }
    }
}
