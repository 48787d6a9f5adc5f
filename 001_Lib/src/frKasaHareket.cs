using System;

namespace Lib
{
    /// <summary>
    /// Cash movement: an amount in or out of the till, with its payment type, source account and
    /// receipt type.
    /// </summary>
    public class frKasaHareket : Entity
    {
        public DateTime Tarih { get; set; }
        public int KullaniciId { get; set; }
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; }
        public int OdemeTipiId { get; set; }
        public bool IsGiris { get; set; }
        public int FisTipiId { get; set; }
        public int KaynakId { get; set; }
        public int SubeId { get; set; }
    }
}
