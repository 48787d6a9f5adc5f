namespace Lib
{
    /// <summary>
    /// Turnover of one payment type (its account) for a day or range.
    /// </summary>
    public class rprCiroOdemeTipleri
    {
        public int CariId { get; set; }
        public string OdemeTipi { get; set; }
        public decimal Tutar { get; set; }
    }
}
