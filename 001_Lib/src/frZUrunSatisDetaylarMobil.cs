/*
 * Entity-derived row of UrunAdi, Birim, decimal Miktar and Tutar, each number with a separately
 * set string, plus Bas, Bit and FirmaId.
 */
using System;

namespace Lib
{
    public class frZUrunSatisDetaylarMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Tutar { get; set; }
        public string Birim { get; set; }
        

        public string strTutar { get; set; }
        public string strMiktar { get; set; }
        
    }
}
