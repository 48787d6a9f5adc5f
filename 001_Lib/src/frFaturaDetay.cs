/*
 * One invoice line tied to its invoice by FaturaId: product, price, unit, quantity, warehouse and
 * shelf, three discounts, tray and box barcodes, VAT and line totals.
 */
namespace Lib
{
    public class frFaturaDetay : Entity
    {
        public int FaturaId { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public decimal Fiyat { get; set; }
        public int BirimId { get; set; }
        public string Birim { get; set; }
        public decimal Miktar { get; set; }
        public string Aciklama { get; set; }
        public int DepoId { get; set; }
        public int RafId { get; set; }
        /// <summary>
        /// Each discount is kept twice, as a rate (Isk1 to Isk3) and as an amount (Isk1Tutari to
        /// Isk3Tutari); nothing in this class keeps the two in step.
        /// </summary>
        public decimal Isk1 { get; set; }
        public decimal Isk2 { get; set; }
        public decimal Isk3 { get; set; }
        public decimal Isk1Tutari { get; set; }
        public decimal Isk2Tutari { get; set; }
        public decimal Isk3Tutari { get; set; }
        public string TepsiBarkod { get; set; }
        public string KoliBarkod { get; set; }
        public int Parca { get; set; }
        public int AlisFatId { get; set; }
        /// <summary>
        /// KdvOran and Kdv are ints, and the totals below are separate decimals that this class
        /// does not compute.
        /// </summary>
        public int KdvOran { get; set; }
        public int Kdv { get; set; }
        public bool KdvDahil { get; set; }
        public decimal Toplam { get; set; }
        public decimal Tutar { get; set; }
        public decimal KdvTutari { get; set; }
        public decimal KdvliTutar { get; set; }
    }
}
