namespace Lib
{
    /// <summary>
    /// One ingredient line of a product's recipe. SonAlis (last purchase cost) and UrunAdi (the
    /// ingredient's name) come from sp_ListReceteDetay; BirimMaliyet is worked out by
    /// VT.ListReceteDetay.
    /// </summary>
    public class frReceteDetay : Entity
    {
        public int OrjUrunId { get; set; }
        public int OrjBirimId { get; set; }
        public decimal OrjMiktar { get; set; }
        public int KullanilanUrunId { get; set; }
        public int KullanilanBirimId { get; set; }
        public decimal KullanilanMiktar { get; set; }

        public string UrunAdi { get; set; }
        public decimal SonAlis { get; set; }
        public decimal BirimMaliyet { get; set; }
    }
}
