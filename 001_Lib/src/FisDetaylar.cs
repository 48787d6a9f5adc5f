namespace Lib
{
    /// <summary>
    /// A frFis row (f.*) with the names VT.FisDetaylar joins onto it.
    /// </summary>
    public class FisDetaylar : frFis
    {
        public string Salon { get; set; }
        public string Kasiyer { get; set; }
        public string Sube { get; set; }
    }
}
