namespace Lib
{
    public class FiyatRaporu : Entity
    {
        public decimal AlisFiyati { get; set; }
        public decimal SonAlis { get; set; }
        public decimal Maliyet { get; set; }
    }
}
