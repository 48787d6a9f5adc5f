/*
 * Entity-derived row of a Paketci string, a Sayi count and decimal Tutar, Nakit and Kart, each
 * with a separately set string, plus Bas, Bit, FirmaId.
 */
using System;

namespace Lib
{
    public class frZPaketciRaporuMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Paketci { get; set; }
        public int Sayi { get; set; }
        public decimal Tutar { get; set; }
        public decimal Nakit { get; set; }
        public decimal Kart { get; set; }

        public string strTutar { get; set; }
        public string strNakit { get; set; }
        public string strKart { get; set; }
    }
}
