using System;

namespace Lib
{
    /// <summary>
    /// A tray of one product with its barcode, quantity and expiry date. UrunAdi, Birim and Koli are
    /// filled by the listings and procedures that join them.
    /// </summary>
    public class frTepsi : Entity
    {
        public int UrunId { get; set; }
        public int BirimId { get; set; }
        public decimal Miktar { get; set; }
        public string Barkod { get; set; }
        public DateTime SKT { get; set; }
        public int DepoId { get; set; }
        public int SubeId { get; set; }
        public DateTime Tarih { get; set; }
        public int FisId { get; set; }
        public int FisNo { get; set; }
        public bool Ihracat { get; set; }

        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public string Koli { get; set; }
    }
}
