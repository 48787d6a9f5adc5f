namespace Lib
{
    /// <summary>
    /// The product-tracking service's reply envelope: Result tells success, Data carries the
    /// payload (an object, a list or a text) or, on failure, the list of ErrorMessage.
    /// </summary>
    public class JsonTypeResult
    {
        public bool Result { get; set; }
        public object Data { get; set; }
    }
}
