/*
 * An incoming notification header: sender and receiver identifiers, document number, date, status,
 * operation type and product count, with its product lines held in Detaylar.
 */
using System;
using System.Collections.Generic;

namespace Lib
{
    public class frBktsGelenBildirim : Entity
    {
        public string BaslikId { get; set; }
        public string IslemiYapanGln { get; set; }
        public string AliciGln { get; set; }
        public string DokumanNo { get; set; }
        public DateTime Tarih { get; set; }
        public string BaslikDurumu { get; set; }
        public string IslemTuru { get; set; }
        public int UrunSayisi { get; set; }
        public string GonderenFirma { get; set; }
        /// <summary>
        /// Detaylar has no initial value, so it stays null until something assigns a list.
        /// </summary>
        public List<frBktsGelenBildirimDetay> Detaylar { get; set; }
    }
}
