/*
 * One product line of an incoming notification: its code, GTIN, batch and serial numbers,
 * production and expiry dates, pallet and box numbers and status.
 */
using System;

namespace Lib
{
    public class frBktsGelenBildirimDetay : Entity
    {
        public int GelenBildirimId { get; set; }
        public string DetayId { get; set; }
        public string UrunKarekod { get; set; }
        public string UrunGtin { get; set; }
        public string PartiNo { get; set; }
        public string SeriNo { get; set; }
        public DateTime UretimTarihi { get; set; }
        public DateTime SKT { get; set; }
        public string SonIslemTuru { get; set; }
        public string PaletNo { get; set; }
        public string KoliNo { get; set; }
        public string Durum { get; set; }
        public int UrunId { get; set; }
        /// <summary>
        /// Ana holds the header object, and the header's Detaylar holds these lines, so following
        /// both leads in a loop.
        /// </summary>
        public frBktsGelenBildirim Ana { get; set; }
    }
}
