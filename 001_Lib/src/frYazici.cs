namespace Lib
{
    /// <summary>
    /// A kitchen printer.
    /// </summary>
    public class frYazici : Entity
    {
        public string YaziciAdi { get; set; }
    }
}
