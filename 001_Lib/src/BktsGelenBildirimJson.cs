/*
 * Holds one incoming notice header from the product-tracking service, with every value as text
 * except the integer DETAILCOUNT.
 */
namespace Lib
{
    /// <summary>
    /// One incoming notice as getReceivedTransactionList returns it.
    /// </summary>
    public class BktsGelenBildirimJson
    {
        public string HEADERID { get; set; }
        public string HEADERSTATE { get; set; }
        public string SENDER { get; set; }
        public string RECEIVER { get; set; }
        public string OPERATION { get; set; }
        public string WAYBILLNUMBER { get; set; }
        /// <summary>
        /// The waybill date stays text here and is not parsed into a DateTime.
        /// </summary>
        public string WAYBILLDATE { get; set; }
        public int DETAILCOUNT { get; set; }
    }
}
