using System;

namespace Lib
{
    /// <summary>
    /// Delivery details of a receipt: customer, payment type, courier and delivery time.
    /// GonderimSaat is the delivery time slot that Bilgi.PaketFis attaches.
    /// </summary>
    public class frPaketFis : Entity
    {
        public int FisNo { get; set; }
        public string SiparisNot { get; set; }
        public int CariId { get; set; }
        public int OdemeTipiId { get; set; }
        public int PaketciId { get; set; }
        public int SubeId { get; set; }
        public bool Gon { get; set; }
        public int GonderimSaatId { get; set; }
        public DateTime GonderimTarihi { get; set; }
        public bool GelAl { get; set; }
        public bool Gonderildi { get; set; }

        public frGonderimSaat GonderimSaat { get; set; }
    }
}
