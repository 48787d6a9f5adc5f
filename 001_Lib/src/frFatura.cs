/*
 * An invoice header: branch, account, type and document type, date, series and sequence, due date,
 * total, VAT and return flags, creator, notes, and electronic-document fields.
 */
using System;

namespace Lib
{
    public class frFatura : Entity
    {
        public int SubeId { get; set; }
        public int CariId { get; set; }
        public int Tip { get; set; }
        public int EvrakTipi { get; set; }
        public DateTime Tarih { get; set; }
        public string SeriNo { get; set; }
        public string SiraNo { get; set; }
        /// <summary>
        /// VadeTarihi cannot be null, so an invoice with no due date set holds DateTime.MinValue.
        /// </summary>
        public DateTime VadeTarihi { get; set; }
        public decimal ToplamTutar { get; set; }
        public bool KdvDahil { get; set; }
        public bool GecikmeIslet { get; set; }
        public int OlusturanId { get; set; }
        public bool Iade { get; set; }
        public bool Sevk { get; set; }
        /// <summary>
        /// DipIsk is an int, so it holds only whole numbers.
        /// </summary>
        public int DipIsk { get; set; }
        public bool Gon { get; set; }
        public string FaturaText { get; set; }
        public string Aciklama { get; set; }
        public bool Elektronik { get; set; }
        /// <summary>
        /// GuidNo, Zarf, XmlYol and PdfYol are strings that stay null until assigned.
        /// </summary>
        public string GuidNo { get; set; }
        public string Zarf { get; set; }
        public string XmlYol { get; set; }
        public string PdfYol { get; set; }
    }
}
