/*
 * One branch's cash day on a date: lists of KasaModel movements by kind, the card turnover per
 * payment type, and the day's income, expense, bank, carried-over and balance sums for the till
 * and the bank.
 */
using System;
using System.Collections.Generic;

namespace Lib
{
    public class KasaDetay
    {
        public DateTime Tarih { get; set; }
        public int SubeId { get; set; }
        public List<KasaModel> KasaHareketleri { get; set; }
        public List<KasaModel> VirmanHareketleri { get; set; }
        public List<KasaModel> BankaMasraflari { get; set; }
        public List<KasaModel> CekOdemeleri { get; set; }
        /// <summary>
        /// Same row type that RaporModel.OdemeTipleriCirolar returns, with the payment type's
        /// account in CariId and its name in OdemeTipi.
        /// </summary>
        public List<rprCiroOdemeTipleri> kkCirolar { get; set; }
        public decimal posNakit { get; set; }
        public decimal gunGelir { get; set; }
        public decimal gunGider { get; set; }
        public decimal bankaGiris { get; set; }
        public decimal bankaCikis { get; set; }
        public decimal devir { get; set; }
        public decimal bankaDevir { get; set; }
        public decimal gunBakiye { get; set; }
        public decimal bankaBakiye { get; set; }
        public List<KasaModel> gunGelirHareketler { get; set; }
        public List<KasaModel> gunGiderHareketler { get; set; }
        public List<KasaModel> bankaGirisHareketler { get; set; }
        public List<KasaModel> bankaCikisHareketler { get; set; }
    }
}
