namespace Lib
{
    /// <summary>
    /// Row of the profit and loss report that sp_rprKarZarar returns.
    /// </summary>
    public class rprKarZararModel
    {
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Satis { get; set; }
        public decimal Maliyet { get; set; }
        public decimal Kar { get; set; }
    }
}
