using System;

namespace Lib
{
    /// <summary>
    /// A task row for a company database: what to do, when, whether it repeats and whether it is done.
    /// </summary>
    public class frGorev : Entity
    {
        public bool Yapildi { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime YapilisTarihi { get; set; }
        public string Tip { get; set; }
        public string Aciklama { get; set; }
        public bool Surekli { get; set; }
        public int FirmaId { get; set; }
        public string DataAdi { get; set; }
    }
}
