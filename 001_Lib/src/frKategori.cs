namespace Lib
{
    /// <summary>
    /// Product category shown on the sales screens in SiraNo order.
    /// </summary>
    public class frKategori : Entity
    {
        public string Kategori { get; set; }
        public int SiraNo { get; set; }
        public bool Aktif { get; set; }
        public string Renk { get; set; }
        public bool GarsonGormesin { get; set; }
    }
}
