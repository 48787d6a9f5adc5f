namespace Lib
{
    /// <summary>
    /// A hall. Tip is 1 for tables, 2 for delivery and 3 for held orders; TipAciklama is that name,
    /// filled by VT.ListSalon.
    /// </summary>
    public class frSalon : Entity
    {
        public string Salon { get; set; }
        public int Tip { get; set; }
        public int SiraNo { get; set; }
        public int SubeId { get; set; }
        public bool Gon { get; set; }
        public bool GarsonGormesin { get; set; }
        public bool Otel { get; set; }

        public string TipAciklama { get; set; }
    }
}
