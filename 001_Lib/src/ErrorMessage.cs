namespace Lib
{
    /// <summary>
    /// One error of a rejected product-tracking request; BKTS.Hata maps Code to a message.
    /// </summary>
    public class ErrorMessage
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
