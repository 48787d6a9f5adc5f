/*
 * One receipt line: a product sold at a price and quantity at a table, with waiter, cashier,
 * account and flags for taken, complimentary, cancelled and printed. Each row carries both a
 * product and a receipt number, so it describes one line, not a whole receipt. Below the stored
 * fields it also carries display and total values that readers fill in.
 */
using System;

namespace Lib
{
    public class frFis : Entity
    {
        public int SubeId { get; set; }
        public int FisNo { get; set; }
        public int UrunId { get; set; }
        public decimal SatisFiyat { get; set; }
        /// <summary>
        /// Miktar is a decimal, so a line can hold a fractional quantity.
        /// </summary>
        public decimal Miktar { get; set; }
        public int MasaId { get; set; }
        /// <summary>
        /// Tarih cannot be null, so a row with no date set holds DateTime.MinValue.
        /// </summary>
        public DateTime Tarih { get; set; }
        public int GarsonId { get; set; }
        public int KasiyerId { get; set; }
        public string Aciklama { get; set; }
        public int Kuver { get; set; }
        public bool Alindi { get; set; }
        public bool Ikram { get; set; }
        public bool Iptal { get; set; }
        public bool Yazdirildi { get; set; }
        public int CariId { get; set; }
        public bool Gon { get; set; }
        public string Seri { get; set; }
        public string Sira { get; set; }
        public bool KdvDahil { get; set; }

        // Read from joins and procedures, not stored in frFis.
        public string UrunAdi { get; set; }
        public int KategoriId { get; set; }
        public string Kategori { get; set; }
        public int BirimId { get; set; }
        public string Birim { get; set; }
        public int KdvOran { get; set; }
        /// <summary>
        /// EkFiyat1 to EkFiyat6 are six independent prices; this class does not choose between them
        /// or compare them with SatisFiyat.
        /// </summary>
        public decimal EkFiyat1 { get; set; }
        public decimal EkFiyat2 { get; set; }
        public decimal EkFiyat3 { get; set; }
        public decimal EkFiyat4 { get; set; }
        public decimal EkFiyat5 { get; set; }
        public decimal EkFiyat6 { get; set; }
        public bool Tartim { get; set; }
        public bool Sureli { get; set; }
        public bool Kuversiz { get; set; }
        public string Garson { get; set; }
        public string Masa { get; set; }
        public int MasaTip { get; set; }
        public int BolgeNo { get; set; }
        public string Cari { get; set; }
        /// <summary>
        /// These totals and payment amounts are plain values set by whoever reads the row; nothing
        /// here works them out from SatisFiyat and Miktar.
        /// </summary>
        public decimal Tutar { get; set; }
        public decimal Odenen { get; set; }
        public decimal YuzdeIsk { get; set; }
        public decimal TutarIsk { get; set; }
        public decimal Nakit { get; set; }
        public decimal Pos { get; set; }
        /// <summary>
        /// MiktarStr is a text form kept beside Miktar, and the two are not linked here.
        /// </summary>
        public string MiktarStr { get; set; }
    }
}
