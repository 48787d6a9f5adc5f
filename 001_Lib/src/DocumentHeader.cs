/*
 * Header fields of an outgoing product-tracking notice, all as text, documentDate included, while
 * the item rows in DocumentDetail carry their dates as DateTime.
 */
namespace Lib
{
    /// <summary>
    /// Header of a notice sent to the product-tracking service, serialised with these member names.
    /// </summary>
    public class DocumentHeader
    {
        public string sender { get; set; }
        public string receiver { get; set; }
        public string key { get; set; }
        public string actionType { get; set; }
        public string documentNumber { get; set; }
        public string documentDate { get; set; }
        /// <summary>
        /// The deactivation, export, import, return and destruction notes sit side by side; nothing
        /// here ties which of them is filled to actionType.
        /// </summary>
        public string note { get; set; }
        public string deactivationNote { get; set; }
        public string exportReceiverNote { get; set; }
        public string exportCountry { get; set; }
        public string importSenderNote { get; set; }
        public string importCountry { get; set; }
        public string returnNote { get; set; }
        public string destructionNote { get; set; }
        public string idTaxNo { get; set; }
    }
}
