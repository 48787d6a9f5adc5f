using System;

namespace Lib
{
    /// <summary>
    /// A serial number that came in with a product-tracking notice (VT.RprSeriNoTakip, sp_SeriNoTakip).
    /// </summary>
    public class SeriNoTakibiModel
    {
        public DateTime Tarih { get; set; }
        public string DokumanNo { get; set; }
        public string GonderenFirma { get; set; }
        public string UrunAdi { get; set; }
        public string UrunGtin { get; set; }
        public string SeriNo { get; set; }
        public string PartiNo { get; set; }
        public DateTime UretimTarihi { get; set; }
        public DateTime SKT { get; set; }
        public string Durum { get; set; }
    }
}
