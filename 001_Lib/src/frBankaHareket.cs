/*
 * An Entity row with SubeId, Tarih, Tutar, KullaniciId, Aciklama, a KaynakId and HedefId pair, and
 * a Masraf flag. Each Kaynak field after these has a matching Hedef field, so code that shapes the
 * row must fill both sides together.
 */
using System;

namespace Lib
{
    public class frBankaHareket : Entity
    {
        public int SubeId { get; set; }
        public DateTime Tarih { get; set; }
        public decimal Tutar { get; set; }
        public int KullaniciId { get; set; }
        public string Aciklama { get; set; }
        public int KaynakId { get; set; }
        public int HedefId { get; set; }
        public bool Masraf { get; set; }
        // Names and account data joined from frCari.
        public string Kaynak { get; set; }
        public string Hedef { get; set; }
        /// <summary>
        /// The CariTip values are ints whose meaning is not defined in this class.
        /// </summary>
        public int KaynakCariTip { get; set; }
        public int HedefCariTip { get; set; }
        public string KaynakBankaKodu { get; set; }
        public string HedefBankaKodu { get; set; }
    }
}
