namespace Lib
{
    /// <summary>
    /// An extra offered on a product: a fixed, added or removed item with its price, printer and
    /// linked product. YaziciAdi and IlaveUrun are filled only by the listing that joins them.
    /// </summary>
    public class frIlave : Entity
    {
        public int UrunId { get; set; }
        public string IlaveAdi { get; set; }
        public decimal Fiyat { get; set; }
        public bool Sabit { get; set; }
        public bool Arti { get; set; }
        public bool Eksi { get; set; }
        public int YaziciId { get; set; }
        public int IlaveUrunId { get; set; }
        public int Limit { get; set; }

        public string YaziciAdi { get; set; }
        public string IlaveUrun { get; set; }
    }
}
