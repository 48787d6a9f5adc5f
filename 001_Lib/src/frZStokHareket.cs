/*
 * Entity-derived row of Tip, UrunAdi and decimal Miktar, a separately set strMiktar, plus Bas, Bit
 * and FirmaId.
 */
using System;

namespace Lib
{
    public class frZStokHareket : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Tip { get; set; }
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public string strMiktar { get; set; }
        
    }
}
