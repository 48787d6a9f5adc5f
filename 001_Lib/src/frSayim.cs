using System;

namespace Lib
{
    /// <summary>
    /// A stock count of one product: the quantity before and the counted quantity.
    /// </summary>
    public class frSayim : Entity
    {
        public int UrunId { get; set; }
        public decimal EskiMiktar { get; set; }
        public decimal YeniMiktar { get; set; }
        public DateTime Tarih { get; set; }
        public int SubeId { get; set; }
    }
}
