namespace Lib
{
    /// <summary>
    /// Cached balance of one account in one branch.
    /// </summary>
    public class frListCari : Entity
    {
        public int CariId { get; set; }
        public decimal Bakiye { get; set; }
        public decimal BorcBakiye { get; set; }
        public decimal AlacakBakiye { get; set; }
        public int SubeId { get; set; }
    }
}
