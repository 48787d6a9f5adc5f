/*
 * Collects an end-of-day report as flat auto-properties with no logic: ten decimal totals,
 * fourteen lists and one object. Nothing here creates the lists, so each is null until the builder
 * sets it.
 */
using System.Collections.Generic;

namespace Lib
{
    /// <summary>
    /// End-of-day Z report built by VT.ZModel: sales by place and payment type, account and expense
    /// totals, the detail lists and the statistics row.
    /// </summary>
    public class rprZModel
    {
        public decimal TezgahTutar { get; set; }
        public decimal MasaTutar { get; set; }
        public decimal PaketTutar { get; set; }
        public decimal ToplamTutar { get; set; }
        public decimal NakitSatis { get; set; }
        public decimal KKSatis { get; set; }
        public decimal CariGelir { get; set; }
        public decimal CariGider { get; set; }
        public decimal MasrafToplam { get; set; }
        public decimal IlaveToplam { get; set; }

        public List<CariHareket> VeresiyeDetaylar { get; set; }
        public List<CariHareket> TransferDetaylar { get; set; }
        public List<CariHareket> CariTransferler { get; set; }
        public List<ZMasrafDetaylar> MasrafDetaylar { get; set; }
        public List<ZCariGiderler> CariGiderler { get; set; }
        public List<ZCariGelirler> CariGelirler { get; set; }
        public List<ZKategoriCirolar> KategoriCirolar { get; set; }
        public List<rprCiroOdemeTipleri> OdemeTipleriCirolar { get; set; }
        /// <summary>
        /// IptalDetaylar and IkramDetaylar share the ZIptalIkram row type, just as
        /// PosIslemDetaylari and PosTransferler share PosIslemDetayModel and the first three lists
        /// share CariHareket, so the type alone does not tell rows apart and each must go to the
        /// right list.
        /// </summary>
        public List<ZIptalIkram> IptalDetaylar { get; set; }
        public List<ZIptalIkram> IkramDetaylar { get; set; }
        public List<ZUrunSatisDetaylar> UrunSatisDetaylar { get; set; }
        public List<ZGarson> GarsonDetaylar { get; set; }
        public List<PosIslemDetayModel> PosIslemDetaylari { get; set; }
        public List<PosIslemDetayModel> PosTransferler { get; set; }
        /// <summary>
        /// Typed as object, so readers must cast it to its runtime type before reading any field.
        /// </summary>
        public object Istatistikler { get; set; }
    }
}
