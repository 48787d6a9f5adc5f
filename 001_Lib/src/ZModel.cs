/*
 * Aggregates one report's figures into three groups: decimal and count totals first, then one list
 * per section built from the row types in this library, then the tpl totals and their str strings.
 * No constructor initialises the lists, so each stays null until it is assigned, and a consumer
 * must check it before iterating. ZIptalIkram serves two lists, Ikramlar and Iptaller, and the two
 * can only be told apart by the property that holds them.
 */
using System.Collections.Generic;

namespace Lib
{
    public class ZModel
    {
        public decimal Tezgah { get; set; }
        public decimal Masa { get; set; }
        public decimal Paket { get; set; }
        public decimal Toplam { get; set; }
        /// <summary>
        /// CiroFis and FisSay are kept apart from Toplam, and no member here adds Tezgah, Masa and
        /// Paket into Toplam.
        /// </summary>
        public decimal CiroFis { get; set; }
        public int FisSay { get; set; }
        public decimal AcikFisTutari { get; set; }
        public int AcikFisSayisi { get; set; }
        public decimal IkramToplam { get; set; }
        public decimal Iskonto { get; set; }

        public List<ZGelir> Gelirler { get; set; }
        public List<ZGarson> GarsonCirolar { get; set; }
        public List<ZGarsonKuver> GarsonKuverCirolar { get; set; }
        public List<ZIptalIkram> Ikramlar { get; set; }
        public List<ZIptalIkram> Iptaller { get; set; }
        public List<ZKategoriCirolar> KategoriCirolar { get; set; }
        public List<ZUrunSatisDetaylar> UrunSatislari { get; set; }
        public List<ZAcikHesapSatislar> AcikHesapSatislar { get; set; }
        public List<ZAcikHesapSatislarCariBazli> AcikHesapSatislarCariBazli { get; set; }
        public List<ZMasrafDetaylar> Masraflar { get; set; }
        public List<ZCariGelirler> CariGelirler { get; set; }
        public List<ZCariGiderler> CariGiderler { get; set; }
        public List<ZMasaBazliSatis> MasaBazliSatislar { get; set; }
        public List<ZKuver> KuverMobil { get; set; }
        public List<frZPaketciRaporuMobil> PaketciRaporu { get; set; }
        public List<frZSilinenFisMobil> SilinenFisler { get; set; }
        public List<StokModel> Stoklar { get; set; }
        public List<PosIslemDetayModel> PosIslemDetaylari { get; set; }

        /// <summary>
        /// Each str field is a separate string beside the decimal whose name it shares, such as
        /// strIskonto beside Iskonto. Nothing here formats or syncs the pair, so changing one
        /// leaves the other as it was, and strTplNakitGelir has no decimal partner among these
        /// fields.
        /// </summary>
        public decimal tplNakitMasraf { get; set; }
        public decimal tplNakitGider { get; set; }
        public decimal tplNakitKalan { get; set; }
        public decimal tplServisHakki { get; set; }
        public decimal tplNakitKalanServisle { get; set; }
        public string strTplNakitGider { get; set; }
        public string strTplNakitGelir { get; set; }
        public string strTplServisHakki { get; set; }
        public string strTplNakitKalanServisle { get; set; }
        public string strIskonto { get; set; }
        public string strIkramToplam { get; set; }
    }
}
