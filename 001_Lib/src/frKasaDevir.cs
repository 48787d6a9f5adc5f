using System;

namespace Lib
{
    /// <summary>
    /// Cash carry-over row: one branch's cash and bank takings and outgoings for one day.
    /// </summary>
    public class frKasaDevir : Entity
    {
        public DateTime Tarih { get; set; }
        public decimal NakitGelir { get; set; }
        public decimal NakitGider { get; set; }
        public decimal BankaGelir { get; set; }
        public decimal BankaGider { get; set; }
        public int SubeId { get; set; }
    }
}
