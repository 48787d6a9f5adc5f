namespace Lib
{
    /// <summary>
    /// One product's entries and exits in a period (VT.ListStokHareket, sp_ListStokHareket).
    /// </summary>
    public class StokHareketModel
    {
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public decimal Giris { get; set; }
        public decimal Cikis { get; set; }
    }
}
