using System;

namespace Lib
{
    /// <summary>
    /// A production entry for one product and day: produced, staff, waste and left-over quantities.
    /// </summary>
    public class frUretim : Entity
    {
        public DateTime Tarih { get; set; }
        public int UrunId { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fire { get; set; }
        public int OlusturanId { get; set; }
        public decimal Personel { get; set; }
        public decimal Kalan { get; set; }
        public int SubeId { get; set; }
        public bool Gon { get; set; }
    }
}
