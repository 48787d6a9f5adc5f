namespace Lib
{
    public class CariSatislari
    {
        public string Tip { get; set; }
        public decimal Miktar { get; set; }
        public string Birim { get; set; }
        public string MiktarString { get; set; }
    }
}
