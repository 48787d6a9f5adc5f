/*
 * An Entity-based cash-book row: date, branch, receipt type, direction, payment type, source and
 * target ids, amount, names and type texts.
 */
using System;

namespace Lib
{
    public class KasaModel : Entity
    {
        public int KasaHareketId { get; set; }
        public int SubeId { get; set; }
        public DateTime Tarih { get; set; }
        public int FisTipiId { get; set; }
        /// <summary>
        /// RaporModel.CariGG counts frKasaHareket rows whose IsGiris is true as collections (gelir)
        /// and false as payments.
        /// </summary>
        public bool IsGiris { get; set; }
        /// <summary>
        /// In that query OdemeTipiId 0 means cash and any value above 0 another box or payment
        /// type.
        /// </summary>
        public int OdemeTipiId { get; set; }
        public int KaynakId { get; set; }
        public decimal Tutar { get; set; }
        public decimal SafDeger { get; set; }
        public string Aciklama { get; set; }
        public string Cari { get; set; }
        public string Hedef { get; set; }
        public string GelirGider { get; set; }
        public string Tip { get; set; }
        public string IslemTuru { get; set; }
        /// <summary>
        /// Starts empty, so VT.KasaHareketleri can still mark a row it gave no target type as "Virman".
        /// </summary>
        public string HedefTipi { get; set; } = "";
        public int KaynakCariTip { get; set; }
        public int HedefCariTip { get; set; }
        public int KaynakBankaSubeId { get; set; }
        public int HedefBankaSubeId { get; set; }
    }
}
