/*
 * An incoming e-invoice as listed: its GUID, invoice number, status code and text, date, account
 * name, amount, and source and target tax numbers.
 */
using System;

namespace Lib
{
    public class frGelenEfat : Entity
    {
        public string GuidNo { get; set; }
        public string FatNo { get; set; }
        public string DurumAciklama { get; set; }
        public string DurumKodu { get; set; }
        public DateTime Tarih { get; set; }
        public string Cari { get; set; }
        public decimal Tutar { get; set; }
        public string Pk { get; set; }
        public string KaynakVN { get; set; }
        public string HedefVN { get; set; }
    }
}
