using System;

namespace Lib
{
    /// <summary>
    /// One item row of a notice sent to the product-tracking service.
    /// </summary>
    public class DocumentDetail
    {
        public string serialNumber { get; set; }
        public string lotNumber { get; set; }
        public string gtinNumber { get; set; }
        public string parentCarrierNo { get; set; }
        public string carrierNo { get; set; }
        public string productNote { get; set; }
        public DateTime productionDate { get; set; }
        public DateTime expirationDate { get; set; }
    }
}
