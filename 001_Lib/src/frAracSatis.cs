/*
 * An Entity row with FisNo, Tarih, UrunId, a decimal Fiyat and an int Miktar, so fractional
 * quantities cannot be stored.
 */
using System;

namespace Lib
{
    public class frAracSatis : Entity
    {
        public int FisNo { get; set; }
        public DateTime Tarih { get; set; }
        public int UrunId { get; set; }
        public int Miktar { get; set; }
        public decimal Fiyat { get; set; }
    }
}
