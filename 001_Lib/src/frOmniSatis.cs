namespace Lib
{
    /// <summary>
    /// Links a receipt to the sale document the cash-register service gave it.
    /// </summary>
    public class frOmniSatis : Entity
    {
        public int FisNo { get; set; }
        public int document_number { get; set; }
        public string long_id { get; set; }
        public int shift_document_number { get; set; }
        public string short_id { get; set; }
    }
}
