using System;

namespace Lib
{
    /// <summary>
    /// A daily shipment line: what a salesperson delivered to, took back from and collected from an
    /// account, with its waybill and invoice numbers. The names, KdvOran, BirimId, the order
    /// numbers, Bakiye and TezgahFiyat come from the listings that join them; the VAT split and
    /// totals below them are worked out by VT.SevkDetayHesapla.
    /// </summary>
    public class frSevkiyat : Entity
    {
        public DateTime Tarih { get; set; }
        public int CariId { get; set; }
        public int PlasiyerId { get; set; }
        public int ServisId { get; set; }
        public int UrunId { get; set; }
        public bool KdvDurumu { get; set; }
        public decimal Fiyat { get; set; }
        public decimal Miktar { get; set; }
        public decimal Iade { get; set; }
        public decimal Tahsilat { get; set; }
        public string IrsaliyeSeri { get; set; }
        public string IrsaliyeSira { get; set; }
        public string FaturaSeri { get; set; }
        public string FaturaSira { get; set; }
        public decimal CekTahsilat { get; set; }
        public decimal BankaTahsilat { get; set; }
        public int SubeId { get; set; }

        public string Cari { get; set; }
        public string Urun { get; set; }
        public string Birim { get; set; }
        public string PlasiyerAdi { get; set; }
        public string Servis { get; set; }
        public int BirimId { get; set; }
        public int KdvOran { get; set; }
        public int SiraNo { get; set; }
        public int UrunSiraNo { get; set; }
        public decimal Bakiye { get; set; }
        public decimal TezgahFiyat { get; set; }

        public decimal KdvsizFiyat { get; set; }
        public decimal Kdv1 { get; set; }
        public decimal Kdv1Toplam { get; set; }
        public decimal Kdv8 { get; set; }
        public decimal Kdv8Toplam { get; set; }
        public decimal Kdv18 { get; set; }
        public decimal Kdv18Toplam { get; set; }
        public decimal SatisTutari { get; set; }
        public decimal SatisTutariKdvHaric { get; set; }
        public decimal KdvTutari { get; set; }
        public decimal IadeTutari { get; set; }
        public decimal KdvEklenmisFiyat { get; set; }
    }
}
