using System;

namespace Lib
{
    /// <summary>
    /// A hotel bonus: a product owed to a room for a stay date, and whether it has been confirmed
    /// on a receipt.
    /// </summary>
    public class frOtelBonus : Entity
    {
        public bool Aktif { get; set; }
        public int SubeId { get; set; }
        public DateTime KonakTarih { get; set; }
        public int Miktar { get; set; }
        public int OdaId { get; set; }
        public int UrunId { get; set; }
        public bool Onaylandi { get; set; }
        public DateTime OnayTarih { get; set; }
        public int GarsonId { get; set; }
        public int MasaId { get; set; }
        public int FisNo { get; set; }
    }
}
