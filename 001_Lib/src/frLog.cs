using System;

namespace Lib
{
    /// <summary>
    /// A log row: where it happened, what was done and, for mobile logs, the company and branch.
    /// </summary>
    public class frLog : Entity
    {
        public string Detay { get; set; }
        public string Form { get; set; }
        public DateTime Tarih { get; set; }
        public int Kullanici { get; set; }
        public string Islem { get; set; }
        public string Exc { get; set; }
        public string FirmaAdi { get; set; }
        public string LocalIp { get; set; }
        public int SubeId { get; set; }
        public string SubeAdi { get; set; }
        public int FirmaId { get; set; }
    }
}
