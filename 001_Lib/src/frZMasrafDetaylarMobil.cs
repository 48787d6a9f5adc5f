/*
 * Entity-derived row of Tip, MasrafTipi, Aciklama, Tutar and Tarih, plus Bas, Bit and FirmaId;
 * strTutar and strTarih are independent strings, not derived.
 */
using System;

namespace Lib
{
    public class frZMasrafDetaylarMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }
        public string Tip { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public string MasrafTipi { get; set; }
        public DateTime Tarih { get; set; }

        public string strTutar { get; set; }
        public string strTarih { get; set; }
        
    }
}
