namespace Lib
{
    /// <summary>
    /// Numbered kinds stored in the database or compared with stored numbers. Files reach the
    /// nested ones as Enums.X or through <c>using static Lib.Enums</c>.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// frCari.Tip, numbered as ListCariForTip passes them to sp_ListCariYeni.
        /// </summary>
        public enum CariTip
        {
            Tedarikci = 1,
            Perakende = 2,
            Bayi = 4,
            Banka = 5,
            // The parent account whose Tip 4 sub-accounts point at it through UstCari (VT.ListCari).
            Cari = 6,
            Sube = 7,
            Personel = 8,
            // VT.CariHareket's names for the same kinds: the store partner is the branch's own
            // account, salary accounts are staff accounts, and POS payment accounts are Tip 5
            // accounts (VT.ListCariGunlukEkstre, VT.ListCari).
            Magaza = Sube,
            Maas = Personel,
            PosHesap = Banka
        }

        /// <summary>
        /// frFatura.Tip: VT.SevkFaturaKes and VT.PosFaturaKes write 2 for a sale, and sp_StokHareket rows show Tip 1 as an entry.
        /// </summary>
        public enum FaturaTip
        {
            Alis = 1,
            Satis = 2
        }

        /// <summary>
        /// frFatura.EvrakTipi. Stock movements show 1 as a receipt and 3 as an invoice
        /// (VT.StokHareketleri); VT.SevkFaturaKes writes 4 for the invoice made from shipments and
        /// VT.PosFaturaKes 5 for the retail invoice.
        /// </summary>
        public enum FaturaEvrakTipi
        {
            SatisFisi = 1,
            SatisFaturasi = 3,
            Sevkiyat = 4,
            Perakende = 5
        }

        /// <summary>
        /// CariHareket.KasaHareketTipi, set and compared only in memory while statements are built.
        /// </summary>
        public enum KasaHareketTipi
        {
            // Virman rows ("Virman - ...", KasaHareketId 99) are built without a type (VT.CariHareket).
            Transfer = 0,
            // VT.CariHareket and VT.ListCariGunlukEkstre write 2 on cash-box collection and payment rows.
            Tahsilat = 2,
            MasrafGelir = 2,
            // VT.ListCekForEkstre writes 11 on cheque rows, whose Borc and Alacak are kept as built.
            CekCekVerilenEkstredeGozukur = 11,
            // The rest are written and read only by name; they differ from 0, 2, 11 and from 17,
            // which VT.SatisFisIskontolar writes on discount rows.
            MaasTahakkuk = 12,
            MaasBanka = 13,
            BankaMasraf = 14,
            PosVeresiyeFiseBagli = 15,
            BankaVirman = 16,
            UrunCikisi = 18,
            CekBankaOdendi = 19,
            HariciKart = 20
        }

        /// <summary>
        /// Fixed KasaHareketId values: VT.CariHareket gives virman rows KasaHareketId 99.
        /// </summary>
        public enum SistemKasaId
        {
            Virman = 99
        }

        /// <summary>
        /// Drawer kinds held by name in Ayar.CekmecePort.
        /// </summary>
        public enum CekmeceTipleri
        {
            YZC
        }
    }

    /// <summary>
    /// frSalon.Tip, as VT.cs names them: 1 Masa, 2 Paket, 3 Beklet.
    /// </summary>
    public enum SalonTipi
    {
        Masa = 1,
        Paket = 2,
        Beklet = 3
    }

    /// <summary>
    /// Where a sale was made: the Tip of the receipt's salon, 0 when the receipt has no table
    /// ("HIZLI SATIS", as VT.Fis.cs and Z read MasaTip).
    /// </summary>
    public enum SatisOdemeYeri
    {
        Tezgah = 0,
        Masa = 1,
        Paket = 2
    }

    /// <summary>
    /// How a sale was paid: cash is frOdeme.OdemeTipiId 0; card is any payment type above 0 other
    /// than 99 (on account).
    /// </summary>
    public enum SatisOdemeTuru
    {
        Nakit = 0,
        KrediKarti = 1
    }

    /// <summary>
    /// User actions; frKullaniciLog stores their names.
    /// </summary>
    public enum Islem
    {
        Yeni,
        Kaydet,
        Düzenle,
        Güncelle,
        Sil
    }

    /// <summary>
    /// Cheque groups that VT.ListCekForTip selects for a statement.
    /// </summary>
    public enum CekEkstreTip
    {
        AlinanPortfoy = 1,
        AlinanCiro,
        AlinanCiroEdilen,
        AlinanCiroEdilenForAlinan,
        VerilenCiroEdilen,
        VerilenOdenenCekForBanka
    }
}
