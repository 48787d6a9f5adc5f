/*
 * Holds one mobile Z report as flat auto-properties with no logic: the requested range and
 * company, the summed figures, a display string for each figure, four chart strings and nine
 * detail lists. Nothing here ties a str* text to its number, so code that changes an amount must
 * also rewrite its text, or the two will disagree.
 */
using System;
using System.Collections.Generic;

namespace Lib
{
    /// <summary>
    /// Mobile Z report header for a company and range. The amounts are stored per uploaded row;
    /// Z.ZCekMobil sums them, fills the str* display texts and attaches the detail lists. The pie*
    /// fields are chart data, always returned empty.
    /// </summary>
    public class frZMobil : Entity
    {
        /// <summary>
        /// Bas and Bit bound the report range and FirmaId picks the company; the same three
        /// properties appear on each of the six detail row classes shown above, so every row
        /// carries the header's company and range.
        /// </summary>
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public decimal Tezgah { get; set; }
        public decimal Masa { get; set; }
        public decimal Paket { get; set; }
        public decimal Iskonto { get; set; }
        public decimal Toplam { get; set; }
        /// <summary>
        /// The four counts (FisSayisi, IkramSayisi, IptalSayisi, AcikFisSayisi) are ints with no
        /// str* partner; only the decimal amounts get display text.
        /// </summary>
        public int FisSayisi { get; set; }
        public decimal CiroFis { get; set; }
        public int IkramSayisi { get; set; }
        public int IptalSayisi { get; set; }
        public decimal IptalTutari { get; set; }
        public int AcikFisSayisi { get; set; }
        public decimal AcikFisTutari { get; set; }
        public decimal Masraf { get; set; }
        public decimal AcikHesap { get; set; }
        public decimal CariNakitGelir { get; set; }
        public decimal CariBankaGelir { get; set; }
        public decimal CariGider { get; set; }
        public decimal NakitGelir { get; set; }
        public decimal NakitGider { get; set; }
        public decimal NakitKalan { get; set; }
        public decimal IkramToplam { get; set; }

        public string strTezgah { get; set; }
        public string strMasa { get; set; }
        public string strPaket { get; set; }
        public string strIskonto { get; set; }
        public string strToplam { get; set; }
        public string strCiroFis { get; set; }
        public string strIptalTutari { get; set; }
        public string strAcikFisTutari { get; set; }
        public string strMasraf { get; set; }
        public string strAcikHesap { get; set; }
        public string strCariNakitGelir { get; set; }
        public string strCariBankaGelir { get; set; }
        public string strCariGider { get; set; }
        public string strNakitGelir { get; set; }
        public string strNakitGider { get; set; }
        public string strNakitKalan { get; set; }
        public string strIkramToplam { get; set; }
        /// <summary>
        /// strToplamGelir and strToplamGider have no decimal property behind them, so these totals
        /// exist only as text on this class.
        /// </summary>
        public string strToplamGelir { get; set; }
        public string strToplamGider { get; set; }

        public string pieGarsonlar { get; set; }
        public string pieKategCirolar { get; set; }
        public string pieNakitKK { get; set; }
        public string pieTezgahMasaPaket { get; set; }

        /// <summary>
        /// None of the lists has an initializer, so each stays null until set; deleted receipt
        /// lines (frZSilinenFisMobil) have no list here.
        /// </summary>
        public List<frZAcikHesapSatislarMobil> frZAcikHesapSatislarMobil { get; set; }
        public List<frZCariGelirlerMobil> frZCariGelirlerMobil { get; set; }
        public List<frZCariGiderlerMobil> frZCariGiderlerMobil { get; set; }
        public List<frZGarsonMobil> frZGarsonMobil { get; set; }
        public List<frZGelirlerMobil> frZGelirlerMobil { get; set; }
        public List<frZIptalIkramMobil> frZIptalIkramMobil { get; set; }
        public List<frZKategoriCirolarMobil> frZKategoriCirolarMobil { get; set; }
        public List<frZMasrafDetaylarMobil> frZMasrafDetaylarMobil { get; set; }
        public List<frZUrunSatisDetaylarMobil> frZUrunSatisDetaylarMobil { get; set; }
    }
}
