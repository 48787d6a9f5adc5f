/*
 * Entity-derived row of Kategori, decimal Tutar and Oran, and Bas, Bit, FirmaId; strTutar and
 * strOran are set independently of the numbers.
 */
using System;

namespace Lib
{
    public class frZKategoriCirolarMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Kategori { get; set; }
        
        public decimal Tutar { get; set; }

        public decimal Oran { get; set; }
        

        public string strTutar { get; set; }
        public string strOran { get; set; }
        
    }
}
