/*
 * Holds Cari, FaturaId, Tutar and Vade, and KalanGun is a separate int that nothing here
 * recomputes from Vade.
 */
using System;

namespace Lib
{
    public class VadesiYaklasanFatura
    {
        public string Cari { get; set; }
        public int FaturaId { get; set; }
        public decimal Tutar { get; set; }
        public DateTime Vade { get; set; }
        public int KalanGun { get; set; }
    }
}
