/*
 * A plain data row with no logic: Bas, Bit and FirmaId hold the requested range and company, and
 * the properties after them describe one receipt's covers.
 */
using System;

namespace Lib
{
    /// <summary>
    /// Mobile cover row: covers charged on a receipt.
    /// </summary>
    public class frZKuverMobil : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public DateTime Tarih { get; set; }
        public int FisNo { get; set; }
        public int Kuver { get; set; }
        public string Garson { get; set; }
        public string SalonMasa { get; set; }
        public string Aciklama { get; set; }
    }
}
