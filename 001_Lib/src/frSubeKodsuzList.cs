namespace Lib
{
    /// <summary>
    /// A product a branch keeps under its own code. Ekle.SubeKodsuz passes the whole object as the
    /// Dapper parameters, so every column it names is a property here; SubeAdi is joined in by
    /// VT.ListSubeKodsuzlar.
    /// </summary>
    public class frSubeKodsuzList : Entity
    {
        public int UrunId { get; set; }
        public string Tip { get; set; }
        public string TipDetay { get; set; }
        public string Kod { get; set; }
        public string Ad { get; set; }
        public int SubeId { get; set; }

        public string SubeAdi { get; set; }
    }
}
