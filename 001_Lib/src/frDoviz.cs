/*
 * A currency figure set: exchange rate, discount, amount and total.
 */
namespace Lib
{
    public class frDoviz : Entity
    {
        public decimal Kur { get; set; }
        public decimal Indirim { get; set; }
        public decimal Tutar { get; set; }
        public decimal Toplam { get; set; }
    }
}
