/*
 * Entity-derived row of Masa, Sayi and Toplam, a separately set strToplam, plus Bas, Bit and
 * FirmaId.
 */
using System;

namespace Lib
{
    public class frZMasalarSatis : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public int Sayi { get; set; }
        public string Masa { get; set; }
        public decimal Toplam { get; set; }
        public string strToplam { get; set; }
    }
}
