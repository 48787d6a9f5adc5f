/*
 * A wide account-movement row that the report queries fill only in part:
 * RaporModel.VeresiyeDetaylar and its transfer lists set just Tarih, FisNo, Tutar, CariId and
 * Aciklama, leaving every other member at its default (0, null or false).
 */
using System;

namespace Lib
{
    public class CariHareket
    {
        public DateTime Tarih { get; set; }
        public int Sira { get; set; }
        public int CariId { get; set; }
        public string AltCari { get; set; }
        public int FaturaId { get; set; }
        public int FaturaDetayId { get; set; }
        public int FisNo { get; set; }
        public string SeriNo { get; set; }
        public string SiraNo { get; set; }
        public int Tip { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public int BirimId { get; set; }
        public string Birim { get; set; }
        public int Parca { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public bool KdvDahil { get; set; }
        public int KdvOrani { get; set; }
        public decimal KdvliTutar { get; set; }
        public decimal Tutar { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public decimal Bakiye { get; set; }
        /// <summary>
        /// In those report queries Aciklama carries the account's name rather than a free
        /// description; VeresiyeDetaylar gives an empty text when the receipt has no matching
        /// account.
        /// </summary>
        public string Aciklama { get; set; }
        public bool Iade { get; set; }
        public bool IsGiris { get; set; }
        public int KasaHareketId { get; set; }
        public int KasaHareketTipi { get; set; }
    }
}
