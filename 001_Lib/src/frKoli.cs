using System;

namespace Lib
{
    /// <summary>
    /// A parcel (box) of trays, identified by its barcode.
    /// </summary>
    public class frKoli : Entity
    {
        public string Barkod { get; set; }
        public int DepoId { get; set; }
        public int SubeId { get; set; }
        public DateTime Tarih { get; set; }
    }
}
