namespace Lib
{
    /// <summary>
    /// One item of an incoming notice as getTransactionDetailList returns it; the dates come as
    /// text ("2023-05-10T00:00:00").
    /// </summary>
    public class BktsGelenBildirimDetayJson
    {
        public string DETAILID { get; set; }
        public string KAREKOD { get; set; }
        public string GTIN { get; set; }
        public string LOTNUMBER { get; set; }
        public string SERIALNUMBER { get; set; }
        public string PRODUCTIONDATE { get; set; }
        public string EXPIRATIONDATE { get; set; }
        public string CARRIERLABEL1 { get; set; }
        public string CARRIERLABEL2 { get; set; }
        public string STATUS { get; set; }
    }
}
