using System;

namespace Lib
{
    /// <summary>
    /// Day closing row: the delivery and open amounts recorded for one date.
    /// </summary>
    public class frHesapBagla : Entity
    {
        public DateTime Tarih { get; set; }
        public decimal Teslimat { get; set; }
        public decimal Acik { get; set; }
    }
}
