using System;

namespace Lib
{
    /// <summary>
    /// Cash movement row sent for the mobile report of a company, with its display texts.
    /// </summary>
    public class frListKasaMobil : Entity
    {
        public int FirmaId { get; set; }
        public DateTime Tarih { get; set; }
        public string Kaynak { get; set; }
        public string Hedef { get; set; }
        public decimal Tutar { get; set; }
        public string GGTip { get; set; }
        public string Aciklama { get; set; }
        public string ParaTipi { get; set; }
        public string TutarString { get; set; }
        public int Sira { get; set; }
        public string Saat { get; set; }
        public string icon { get; set; }
        public string renk { get; set; }
    }
}
