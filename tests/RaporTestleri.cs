// Issue 14: the end-of-day Z report, the mobile report, the sales lists, sales by account and profit
// and loss (jobs 1-5), on a day of sales made with the library's own calls; then the rules they rest
// on: percentages, cancelled and complimentary lines, and the day's bounds at midnight.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares the "vt" collection with the module tests, so the two classes never run at the same
    /// time; both set static Ayar, Modul and Login values.
    /// </summary>
    [Collection("vt")]
    public class RaporTestleri
    {
        readonly SqlSunucu sunucu;
        /// <summary>
        /// Today's first and last moments, set once per test instance; every report below uses them
        /// unless it shifts them by a day.
        /// </summary>
        readonly DateTime bas = Tarih.GunBasi(DateTime.Today), bit = Tarih.GunSonu(DateTime.Today);
        /// <summary>
        /// Ids filled in by Gun(); they stay zero in tests that build their own database.
        /// </summary>
        int kasiyer, garson, masa, kebap, ayran, kart, musteri, f1, f2, f3, f4, f5;

        /// <summary>
        /// Each test gets a new instance, and this constructor puts back every static setting that
        /// the tests change.
        /// </summary>
        public RaporTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            Ayar.Subem = new frCari { Id = 1, Kod = "M1" };
            // No cover is charged unless Gun() turns it on for one payment.
            Ayar.KuverYuzde = 0;
            Ayar.MasaBolge = false;
            // 0 leaves the report percentage unset; YuzdelerVeOlcekliRapor relies on this.
            Ayar.RaporYuzde = 0;
            // Stock operations stay out of the Z report unless a test turns them on, as ZRaporu
            // does.
            Ayar.ZStoklar = false;
            Ayar.ZStokIslemleri = false;
            Ayar.MaliyetHesapla = false;
            Modul.Paket = false;
            // No user until Gun() logs in the cashier.
            Login.Kullanicim = null;
        }

        // Errors the library logged (frLog) or the server met on this database. The account-balance
        // refresh (sp_ListCariYenileTek) belongs to the accounts' scripts.
        string Hatalar(SqlConnection con) =>
            string.Join("\n", con.Query<string>("select Islem + ': ' + Exc from frLog where Exc <> '' and Islem <> 'CariListYenileTek'"))
            + string.Join("\n", sunucu.Gunluk.Split('\n').Where(s => s.Contains(con.Database) && !s.Contains("sp_ListCariYenileTek")));

        /// <summary>
        /// Two decimals in the current culture plus the currency sign, the same text as the
        /// report's str fields that it is compared with.
        /// </summary>
        static string Tl(decimal d) => d.ToString("n2") + " ₼";

        // The day, in a new database:
        // f1 at table M1, waiter Ali: 2 kebabs (40) and an ayran (10), an ayran cancelled and one on
        //    the house; with a 10% cover (5) it comes to 55, paid in cash; 2 covers.
        // f2 at the counter: a kebab (20) paid by card.
        // f3 at M1, Ali: 2 ayrans (20) on account of Müşteri.
        // f4 a delivery carried by Kurye for Müşteri: a kebab (20) paid in cash.
        // f5 a held order: an ayran (10) paid in cash.
        // Cash book: rent 15 (an expense), 30 collected from Müşteri, 7 paid to him; 2 kebabs wasted.
        SqlConnection Gun()
        {
            // The caller owns the connection and disposes of it through using.
            var con = sunucu.YeniVeritabani();
            kasiyer = DB.EkleKullanici(con, new frKullanici { Ad = "Kasa", Aktif = true, SubeId = 1 });
            garson = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Aktif = true, SubeId = 1 });
            // The logged-in cashier is the one the cover is credited to in the waiter totals.
            Login.Kullanicim = new frKullanici { Id = kasiyer, Ad = "Kasa" };
            masa = DB.EkleMasa(con, new frMasa { Masa = "M1", SalonId = DB.EkleSalon(con, new frSalon { Salon = "Salon", Tip = 1, SubeId = 1 }), SubeId = 1 });
            // A salon of Tip 2 holds the delivery table P1 and the courier table Kurye.
            int paketSalon = DB.EkleSalon(con, new frSalon { Salon = "Paket", Tip = 2, SubeId = 1 });
            int paketMasa = DB.EkleMasa(con, new frMasa { Masa = "P1", SalonId = paketSalon, SubeId = 1 });
            int kurye = DB.EkleMasa(con, new frMasa { Masa = "Kurye", SalonId = paketSalon, SubeId = 1 });
            // B1 is in a Tip 3 salon; the Z report counts its sale under Tezgah (30 = f2's 20 +
            // f5's 10).
            int bekle = DB.EkleMasa(con, new frMasa { Masa = "B1", SalonId = DB.EkleSalon(con, new frSalon { Salon = "Bekle", Tip = 3, SubeId = 1 }), SubeId = 1 });
            int yemek = DB.EkleKategori(con, new frKategori { Kategori = "Yemek", Aktif = true });
            int et = DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Et", KategoriId = yemek, Aktif = true });
            kebap = DB.EkleUrun(con, new frUrun { UrunAdi = "Kebap", KategoriId = yemek, AltKategoriId = et, Aktif = true });
            ayran = DB.EkleUrun(con, new frUrun { UrunAdi = "Ayran", KategoriId = yemek, Aktif = true });
            // A product named KUVER with no category; the cover line shows under it.
            DB.EkleUrun(con, new frUrun { UrunAdi = "KUVER" });
            // A Tip 5 account with PosOdemeTipi is the card payment; the Z report lists its
            // takings as Kart.
            kart = DB.EkleCari(con, new frCari { Ad = "Kart", Tip = 5, Aktif = true, PosOdemeTipi = true });
            musteri = DB.EkleCari(con, new frCari { Ad = "Müşteri", Tip = 2, Aktif = true });

            f1 = VT.YeniFis(con);
            VT.Sat(con, kebap, 20, f1, masa, garson, false, 2, "", 0);
            VT.Sat(con, ayran, 10, f1, masa, garson, false, 1, "", 0);
            // Cancelled and complimentary lines are written directly with their flags rather than
            // through Sat.
            DB.EkleFis(con, new frFis { FisNo = f1, UrunId = ayran, SatisFiyat = 10, Miktar = 1, MasaId = masa, GarsonId = garson, Tarih = DateTime.Now, Aciklama = "", Iptal = true, SubeId = 1 });
            DB.EkleFis(con, new frFis { FisNo = f1, UrunId = ayran, SatisFiyat = 10, Miktar = 1, MasaId = masa, GarsonId = garson, Tarih = DateTime.Now, Aciklama = "", Ikram = true, SubeId = 1 });
            // The 10% cover is on only for this payment: 10% of 50 = 5, so 55 is due; turning it
            // off afterwards keeps the later payments free of cover.
            Ayar.KuverYuzde = 10;
            Assert.True(VT.OdemeAl(con, f1, 0, 0, 2, 55, 0, null, 1, 0));
            Ayar.KuverYuzde = 0;
            // The cover count of 2 is stored apart from the payment; ZKuver and KuverMobil read
            // it.
            Ekle.FisKuver(con, new frFisKuver { FisNo = f1, Kuver = 2, SubeId = 1 });

            f2 = VT.YeniFis(con);
            // Table 0 and waiter 0 make a counter sale, listed as HIZLI SATIS.
            VT.Sat(con, kebap, 20, f2, 0, 0, false, 1, "", 0);
            Assert.True(VT.OdemeAl(con, f2, kart, 0, 0, 20, 0, null, 1, 0));
            f3 = VT.YeniFis(con);
            VT.Sat(con, ayran, 10, f3, masa, garson, false, 2, "", 0);
            // The customer account is passed, so these 20 go on account and stay out of the cash
            // and card takings.
            Assert.True(VT.OdemeAl(con, f3, 99, 0, 0, 20, musteri, null, 1, 0));
            f4 = VT.YeniFis(con);
            VT.Sat(con, kebap, 20, f4, paketMasa, 0, false, 1, "", 0);
            // The package receipt is written first without a receipt number, read back (Id 1 in a
            // fresh database) and saved again with f4; this links the courier and the customer to
            // the delivery.
            DB.EklePaketFis(con, new frPaketFis { PaketciId = kurye, CariId = musteri, GonderimTarihi = DateTime.Now });
            var paket = Bilgi.PaketFis(con, 1, 0);
            paket.FisNo = f4;
            DB.EklePaketFis(con, paket);
            Assert.True(VT.OdemeAl(con, f4, 0, 0, 0, 20, 0, null, 1, 0));
            f5 = VT.YeniFis(con);
            VT.Sat(con, ayran, 10, f5, bekle, 0, false, 1, "", 0);
            Assert.True(VT.OdemeAl(con, f5, 0, 0, 0, 10, 0, null, 1, 0));

            int kira = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Kira", Aktif = true });
            DB.EkleKasaHareket(con, new frKasaHareket { Tarih = DateTime.Now, Tutar = 15, Aciklama = "kira", FisTipiId = 1, KaynakId = kira, SubeId = 1 });
            DB.EkleKasaHareket(con, new frKasaHareket { Tarih = DateTime.Now, Tutar = 30, Aciklama = "tahsilat", FisTipiId = 2, KaynakId = musteri, IsGiris = true, SubeId = 1 });
            DB.EkleKasaHareket(con, new frKasaHareket { Tarih = DateTime.Now, Tutar = 7, Aciklama = "ödeme", FisTipiId = 2, KaynakId = musteri, SubeId = 1 });
            // Two kebabs written off as waste; it shows as the Fire operation.
            Assert.True(VT.FireGir(con, DateTime.Today, 2, kebap, false, 1));
            // Gun() stops at once if building the day logged any error.
            Assert.Equal("", Hatalar(con));
            return con;
        }

        [Fact]
        public void ZRaporu()
        {
            using (var con = Gun())
            {
                // Turned on so that the waste shows in PosIslemDetaylari.
                Ayar.ZStokIslemleri = true;
                var z = Z.ZCek(con, bas, bit, 1, false);
                Assert.True(z != null, Hatalar(con));
                // Tezgah 30 = f2 20 + f5 10; Masa 75 = f1 55 + f3 20; Paket 20 = f4; Toplam 125;
                // IkramToplam 10 for the free ayran.
                Assert.Equal(new[] { 30m, 75m, 20m, 125m, 0m, 25m, 10m }, new[] { z.Tezgah, z.Masa, z.Paket, z.Toplam, z.Iskonto, z.CiroFis, z.IkramToplam });
                // Five receipts, all paid in full, so none is open.
                Assert.Equal(new[] { 5, 0 }, new[] { z.FisSay, z.AcikFisSayisi });
                // The report without details reaches the same total.
                Assert.Equal(z.Toplam, Z.ZDetaysizCek(con, bas, bit, 1).Toplam);
                // Cash 85 = f1 55 + f4 20 + f5 10; card 20 = f2; f3's 20 on account is in neither.
                Assert.Equal(new[] { "Nakit 85", "Kart 20" }, z.Gelirler.Select(g => g.Tip + " " + g.Tutar.ToString("0")));
                Assert.Equal(new[] { "Ali 2 70", "Kasa 1 5" }, z.GarsonCirolar.Select(g => $"{g.Garson} {g.Sayi} {g.Tutar:0}"));
                // The cover-by-waiter list, however, puts f1's 5 cover under the waiter.
                Assert.Equal("Ali 5", string.Join(",", z.GarsonKuverCirolar.Select(g => g.Garson + " " + g.Tutar.ToString("0"))));
                Assert.Equal(new[] { "IKRAM Ayran 1 10 M1 Salon Kasa Ali", "IPTAL Ayran 1 10 M1 Salon Kasa Ali" },
                    z.Ikramlar.Concat(z.Iptaller).Select(i => $"{i.Tip} {i.UrunAdi} {i.Miktar:0} {i.Tutar:0} {i.SalonMasa} {i.KasiyerAdi} {i.GarsonAdi}"));
                // 120 = kebabs 80 + ayrans 40; the cover product has no category, so its 5 shows
                // under a blank name.
                Assert.Equal(new[] { "Yemek 120", " 5" }, z.KategoriCirolar.Select(k => k.Kategori + " " + k.Tutar.ToString("0")));
                // Et holds the kebabs' 80; the ayrans have no subcategory, so their 40 shows under
                // a blank one.
                Assert.Equal(new[] { "Et 80", " 40" }, z.KategoriCirolar[0].ZAltKategoriCirolar.Select(a => $"{a.AltKategori} {a.Tutar:0}"));
                // Kebap 4 = 2 + 1 + 1; Ayran 4 = f1 1 + f3 2 + f5 1, without the cancelled and the
                // free line.
                Assert.Equal(new[] { "Kebap 4 80", "Ayran 4 40", "KUVER 1 5" }, z.UrunSatislari.Select(u => u.UrunAdi + " " + u.Miktar.ToString("0") + " " + u.Tutar.ToString("0")));
                Assert.Equal(20m, Z.ZUrunSatisDetaylarForExcel(con, bas, bit, 1)[0].Fiyat);
                var acik = Assert.Single(Assert.Single(z.AcikHesapSatislarCariBazli).AcikHesap);
                Assert.Equal("Müşteri Ayran 2 20", $"{acik.CariAdi} {acik.UrunAdi} {acik.Miktar:0} {acik.Tutar:0}");
                Assert.Equal(new[] { 15m, 30m, 7m }, new[] { Assert.Single(z.Masraflar).Tutar, Assert.Single(z.CariGelirler).Tutar, Assert.Single(z.CariGiderler).Tutar });
                // Each Aciklama comes back in upper case, as KIRA and TAHSILAT.
                Assert.Equal("Kira KIRA, Müşteri TAHSILAT", $"{z.Masraflar[0].MasrafTipi} {z.Masraflar[0].Aciklama}, {z.CariGelirler[0].CariAdi} {z.CariGelirler[0].Aciklama}");
                var masaSatis = Assert.Single(z.MasaBazliSatislar);
                // M1 shows one receipt worth 55, which is f1 alone; f3's sale on account at the
                // same table is not in it.
                Assert.Equal("M1 1 55", masaSatis.Masa + " " + masaSatis.Sayi + " " + masaSatis.Tutar.ToString("0"));
                Assert.Equal(new[] { f1, 2 }, new[] { Assert.Single(z.KuverMobil).FisNo, z.KuverMobil[0].Kuver });
                var kurye = Assert.Single(z.PaketciRaporu);
                // The courier carried f4: one receipt of 20, all paid in cash.
                Assert.Equal("Kurye 1 20 20", kurye.Paketci + " " + kurye.Sayi + " " + kurye.Tutar.ToString("0") + " " + kurye.Nakit.ToString("0"));
                Assert.Equal("Fire", Assert.Single(z.PosIslemDetaylari).Islem);
                // cash left: takings 85 - (account payment 7 + rent 15) + collection 30; less the cover 5
                Assert.Equal(new[] { 93m, 88m }, new[] { z.tplNakitKalan, z.tplNakitKalanServisle });
                // ZCek also keeps its result in Genel.Z.
                Assert.Same(z, Genel.Z);
                // There was no waste the day before, so the same report for yesterday has no
                // operation rows.
                Assert.Empty(Z.ZCek(con, bas.AddDays(-1), bit.AddDays(-1), 1, false).PosIslemDetaylari);

                // With the last argument true, NakitSatis is 93, the cash left; the false call
                // below gives the bare cash takings of 85.
                var r = VT.ZModel(con, bas, bit, 1, true);
                Assert.Equal(new[] { 30m, 75m, 20m, 125m, 93m, 20m, 15m }, new[] { r.TezgahTutar, r.MasaTutar, r.PaketTutar, r.ToplamTutar, r.NakitSatis, r.KKSatis, r.MasrafToplam });
                var ist = (rprIstatistik)r.Istatistikler;
                // IptalToplam 10 is the cancelled ayran; VeresiyeToplam 20 is f3 on account.
                Assert.Equal(new[] { 5m, 125m, 10m, 10m, 20m }, new[] { ist.FisSayisi, ist.SatisToplam, ist.IptalToplam, ist.IkramToplam, ist.VeresiyeToplam });
                Assert.Equal(85m, VT.ZModel(con, bas, bit, 1, false).NakitSatis);

                // a line whose note was cleared; a cover of another branch; none after the day's receipts
                VT.FiseNotEkle(con, con.Query<int>("select top 1 Id from frFis where FisNo = @f1 and UrunId = @kebap", new { f1, kebap }).Single(), null);
                Assert.Equal("Ali 5", string.Join(",", Z.ZGarsonKuver(con, bas, bit, 1).Select(g => g.Garson + " " + g.Tutar.ToString("0"))));
                // A receipt and a cover of 3 under branch 2; ZKuver for branch 1 leaves them out.
                DB.EkleFis(con, new frFis { FisNo = 77, UrunId = kebap, SatisFiyat = 20, Miktar = 1, Tarih = DateTime.Now, Aciklama = "", SubeId = 2 });
                Ekle.FisKuver(con, new frFisKuver { FisNo = 77, Kuver = 3, SubeId = 2 });
                Assert.Equal(new[] { f1 }, Z.ZKuver(con, bas, bit, 1).Select(k => k.FisNo));
                // The range starts two seconds after the cover rows were written, so none is
                // found.
                Assert.Empty(Z.ZKuver(con, DateTime.Now.AddSeconds(2), bit, 1));

                Ekle.FitnessHareket(con, new frFitnessHareket { FitnessCariId = 1, Miktar = 10, Tutar = 100, IslemTipiId = 1, SKT = DateTime.Today.AddDays(30) });
                // Paid with the card account, so it counts as GirisKart.
                Ekle.FitnessHareket(con, new frFitnessHareket { FitnessCariId = 1, Miktar = 5, Tutar = 50, IslemTipiId = 1, OdemeTipiId = kart, SKT = DateTime.Today.AddDays(30) });
                Ekle.FitnessHareket(con, new frFitnessHareket { FitnessCariId = 1, Miktar = 1, IslemTipiId = 2, SKT = DateTime.Today.AddDays(30) });
                var fit = Z.ZFitness(con, bas, bit);
                // 100 cash and 50 card from the two packages; GirisSayisi 1 is the single use; two
                // loads and one read.
                Assert.Equal(new[] { 100m, 50m, 1m, 2m, 1m }, new[] { fit.GirisNakit, fit.GirisKart, fit.GirisSayisi, fit.HareketlerYukleme.Count, fit.HareketlerOkuma.Count });
                Assert.Equal("", Hatalar(con));
            }
        }

        // The mobile report adds up what was stored for a firm in the range, in two uploads here; a
        // row of another firm or of the day before is left out.
        [Fact]
        public void MobilRapor()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // Noon splits today into the two uploads.
                var ogle = bas.AddHours(12);
                // The third tuple covers yesterday and ends one second before bas, so its 100s
                // must not reach today's report.
                foreach (var (b, e, tezgah, acik) in new[] { (bas, ogle, 10m, 3m), (ogle, bit, 20m, 4m), (bas.AddDays(-1), bas.AddSeconds(-1), 100m, 100m) })
                {
                    // Masa is twice and Toplam three times the counter value, so 10 and 20 add up
                    // to 30, 60 and 90.
                    Assert.True(Ekle.ZMobil(con, new frZMobil { Bas = b, Bit = e, FirmaId = 5, Tezgah = tezgah, Masa = 2 * tezgah, Toplam = 3 * tezgah, FisSayisi = 2, AcikFisTutari = acik, AcikFisSayisi = 1 }) > 0);
                    Ekle.ZGelirlerMobil(con, new frZGelirlerMobil { Bas = b, Bit = e, FirmaId = 5, Tip = "Kart", Tutar = tezgah });
                    Ekle.ZGelirlerMobil(con, new frZGelirlerMobil { Bas = b, Bit = e, FirmaId = 5, Tip = "Nakit", Tutar = 2 * tezgah });
                    Ekle.ZGarsonMobil(con, new frZGarsonMobil { Bas = b, Bit = e, FirmaId = 5, Garson = "Ali", Sayi = 1, Tutar = tezgah });
                    Ekle.ZKategoriCirolarMobil(con, new frZKategoriCirolarMobil { Bas = b, Bit = e, FirmaId = 5, Kategori = "Yemek", Tutar = 3 * tezgah });
                }
                // A row of firm 6 for the whole day; the report for firm 5 leaves out its 1000.
                Ekle.ZMobil(con, new frZMobil { Bas = bas, Bit = bit, FirmaId = 6, Tezgah = 1000 });
                Ekle.ZGarsonMobil(con, new frZGarsonMobil { Bas = bas, Bit = bit, FirmaId = 5, Garson = "Veli", Sayi = 1, Tutar = 10 });
                Ekle.ZMasrafDetaylarMobil(con, new frZMasrafDetaylarMobil { Bas = bas, Bit = bit, FirmaId = 5, Tip = "Nakit", MasrafTipi = "Kira", Tutar = 15, Tarih = DateTime.Now });
                Ekle.ZCariGiderlerMobil(con, new frZCariGiderlerMobil { Bas = bas, Bit = bit, FirmaId = 5, CariAdi = "Müşteri", Tutar = 7, Tarih = DateTime.Now });
                Ekle.ZCariGelirlerMobil(con, new frZCariGelirlerMobil { Bas = bas, Bit = bit, FirmaId = 5, CariAdi = "Müşteri", Tutar = 30, Tip = "Nakit", Tarih = DateTime.Now });
                Ekle.ZAcikHesapSatislarMobil(con, new frZAcikHesapSatislarMobil { Bas = bas, Bit = bit, FirmaId = 5, CariAdi = "Müşteri", UrunAdi = "Ayran", Tutar = 20, Tarih = DateTime.Now });
                Ekle.ZIptalIkramMobil(con, new frZIptalIkramMobil { Bas = bas, Bit = bit, FirmaId = 5, Tip = "IPTAL", UrunAdi = "Ayran", Tutar = 10, Tarih = DateTime.Now });
                Ekle.ZUrunSatisDetaylarMobil(con, new frZUrunSatisDetaylarMobil { Bas = bas, Bit = ogle, FirmaId = 5, UrunAdi = "Kebap", Miktar = 1, Tutar = 20 });
                Ekle.ZUrunSatisDetaylarMobil(con, new frZUrunSatisDetaylarMobil { Bas = ogle, Bit = bit, FirmaId = 5, UrunAdi = "Kebap", Miktar = 2, Tutar = 40 });

                var m = Z.ZCekMobil(con, bas, bit, 1, 5);
                Assert.True(m != null, Hatalar(con));
                // AcikFisTutari 7 = 3 + 4 from the two uploads.
                Assert.Equal(new[] { 30m, 60m, 90m, 7m }, new[] { m.Tezgah, m.Masa, m.Toplam, m.AcikFisTutari });
                Assert.Equal(new[] { Tl(30), "-" + Tl(0), Tl(4) }, new[] { m.strTezgah, m.strIskonto, m.strAcikFisTutari });
                // FisSayisi 4 = 2 + 2.
                Assert.Equal(new[] { 4, 1 }, new[] { m.FisSayisi, m.AcikFisSayisi });
                // Cash 20 + 40 = 60 comes first with SiraNo 0; card 10 + 20 = 30 is second.
                Assert.Equal(new[] { "Nakit 60 0", "Kart 30 1" }, m.frZGelirlerMobil.Select(g => g.Tip + " " + g.Tutar.ToString("0") + " " + g.SiraNo));
                Assert.Equal(Tl(90), m.strToplamGelir);
                // Expenses 22 = rent 15 + the 7 paid to the customer; the 30 collected from the
                // customer is not in the income of 90.
                Assert.Equal(Tl(22), m.strToplamGider);
                // The waiter has 10 + 20 = 30 of 40, so 75%; the other waiter's 10 is 25%.
                Assert.Equal(new[] { "Ali 30 75.00", "Veli 10 25.00" }, m.frZGarsonMobil.Select(g => g.Garson + " " + g.Tutar.ToString("0") + " " + g.Oran.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Equal("Yemek 90", string.Join(",", m.frZKategoriCirolarMobil.Select(k => k.Kategori + " " + k.Tutar.ToString("0"))));
                // The two Kebap rows merge: 1 + 2 units and 20 + 40.
                Assert.Equal("Kebap 3 60", string.Join(",", m.frZUrunSatisDetaylarMobil.Select(u => u.UrunAdi + " " + u.Miktar.ToString("0") + " " + u.Tutar.ToString("0"))));
                Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { m.frZCariGelirlerMobil.Count, m.frZAcikHesapSatislarMobil.Count, m.frZIptalIkramMobil.Count, m.frZMasrafDetaylarMobil.Count });
                Assert.Equal(Tl(7), m.frZCariGiderlerMobil[0].strTutar);
                // A firm with no stored rows gives null.
                Assert.Null(Z.ZCekMobil(con, bas, bit, 1, 7));

                // the rows that go with the report: each is stored and given its Id
                var idler = new[]
                {
                    Ekle.ZGarsonFaiz(con, new frZGarsonFaiz { Bas = bas, Bit = bit, FirmaId = 5, Garson = "Ali", Toplam = 5 }),
                    Ekle.ZKuver(con, new frZKuverMobil { Bas = bas, Bit = bit, FirmaId = 5, Tarih = DateTime.Now, FisNo = 1, Kuver = 2, Garson = "Ali" }),
                    Ekle.ZMasalarSatis(con, new frZMasalarSatis { Bas = bas, Bit = bit, FirmaId = 5, Masa = "M1", Sayi = 1, Toplam = 55 }),
                    Ekle.ZPaketciRaporu(con, new frZPaketciRaporuMobil { Bas = bas, Bit = bit, FirmaId = 5, Paketci = "Kurye", Sayi = 1, Tutar = 20, Nakit = 20 }),
                    Ekle.ZStokHareket(con, new frZStokHareket { Bas = bas, Bit = bit, FirmaId = 5, Tip = "Fire", UrunAdi = "Kebap", Miktar = 2 }),
                    Ekle.ZUrunler(con, new frZUrunler { FirmaId = 5, UrunAdi = "Kebap", Fiyat = 20, Kategori = "Yemek", Stok = 3 }),
                    Ekle.ZSilinenFisMobil(con, new frZSilinenFisMobil { Bas = bas, Bit = bit, FirmaId = 5, FisNo = 9, UrunAdi = "Kebap", SiparisTarihi = DateTime.Now, SilinmeTarihi = DateTime.Now }),
                    Ekle.ListCariMobil(con, new frListCariMobil { FirmaId = 5, CariAdi = "Müşteri", CariId = 2, Bakiye = 13, SubeId = 1, Tip = "Müşteri" }),
                    Ekle.ListKasaMobil(con, new frListKasaMobil { FirmaId = 5, Tarih = DateTime.Now, Kaynak = "KASA", Hedef = "Kira", Tutar = 15, GGTip = "Gider", Sira = 1 }),
                    Ekle.ListVarliklar(con, new frListVarliklar { FirmaId = 5, Sira = 1, Ad = "Kasa", Bakiye = 93 }),
                };
                // Every table starts empty, so each first row gets Id 1.
                Assert.Equal(Enumerable.Repeat(1, 10), idler);
                Assert.Equal(93m, con.Query<decimal>("select Bakiye from frListVarliklar where FirmaId = 5").Single());
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void SatisListeleri()
        {
            using (var con = Gun())
            {
                Modul.Paket = true;
                var fisler = VT.ListeleFis(con, bas, bit, 1, 0);
                // Receipts in the order they were opened.
                Assert.Equal(new[] { f1, f2, f3, f4, f5 }, fisler.Select(f => f.FisNo));
                Assert.Equal(new[] { 55m, 20m, 20m, 20m, 10m }, fisler.Select(f => f.Tutar));
                // f2 has no table, so it shows as HIZLI SATIS and its 20 under Pos; f3 on account
                // shows 0 for both cash and card.
                Assert.Equal(new[] { "M1 55 0", "HIZLI SATIS 0 20", "M1 0 0", "P1 20 0", "B1 10 0" }, fisler.Select(f => f.Masa + " " + f.Nakit.ToString("0") + " " + f.Pos.ToString("0")));
                // f4 takes its customer from the package receipt; f3 from its payment on account.
                Assert.Equal(new[] { "", "", "Müşteri", "Müşteri", "" }, fisler.Select(f => f.Cari));
                // Filtering by the customer returns only f3, not the delivery f4.
                Assert.Equal(new[] { f3 }, VT.ListeleFis(con, bas, bit, 1, musteri).Select(f => f.FisNo));

                // A deleted line of 2 × 20 = 40, kept with its table and customer.
                Ekle.FisTemps(con, new frFisTemps { FisNo = 99, UrunAdi = "Kebap", Miktar = 2, Fiyat = 20, CariAdi = "Müşteri", SalonMasa = "M1", SiparisTarihi = DateTime.Now, SilinmeTarihi = DateTime.Now });
                var silinen = Assert.Single(VT.ListeleFisSilinen(con, bas, bit, 1, musteri));
                Assert.Equal("99 40 M1", silinen.FisNo + " " + silinen.Tutar.ToString("0") + " " + silinen.Masa);
                Assert.Empty(VT.ListeleFisSilinen(con, bas.AddDays(-1), bas.AddSeconds(-1), 1, 0));

                var satirlar = VT.ListGununSatislari(con, bas, bit, 1, 0);
                // Eight lines: f1's kebab, ayran, free ayran and cover, plus one each for f2 to
                // f5; the cancelled line is not among them.
                Assert.Equal(8, satirlar.Count);
                // 40 + 10 + 0 + 5 + 20 + 20 + 20 + 10 = 125.
                Assert.Equal(125m, satirlar.Sum(s => s.Tutar));
                Assert.Equal(0m, satirlar.Single(s => s.Ikram).Tutar);
                // The customer's line is f3's two ayrans.
                var alis = Assert.Single(VT.ListGununAlislari(con, bas, bit, 1, musteri));
                Assert.Equal("Ayran 2 Müşteri", alis.UrunAdi + " " + alis.Miktar.ToString("0") + " " + alis.Cari);

                // a receipt turned into an invoice is listed with the invoiced sales
                DB.EkleFis(con, new frFis { FisNo = 88, UrunId = ayran, SatisFiyat = 10, Miktar = 1, Tarih = DateTime.Now, KasiyerId = kasiyer, Seri = "A", Sira = "1", Aciklama = "", SubeId = 1 });
                Assert.Equal(new[] { f1 + " 55", f2 + " 20", f3 + " Müşteri 20", f4 + " 20", f5 + " 10" },
                    VT.ListPosSatis(con, DateTime.Now, DateTime.Now).Select(p => $"{p.FisNo} {p.Cari} {p.Tutar:0}".Replace("  ", " ")));
                // Only receipt 88 appears among the invoiced sales.
                var fat = Assert.Single(VT.ListFatSatis(con, DateTime.Now, DateTime.Now));
                Assert.Equal("88 A 1 10", $"{fat.FisNo} {fat.Seri} {fat.Sira} {fat.Tutar:0}");

                // a receipt written to an account without payment is a transfer
                DB.EkleFis(con, new frFis { FisNo = 89, UrunId = kebap, SatisFiyat = 20, Miktar = 3, Tarih = DateTime.Now, CariId = musteri, Aciklama = "", SubeId = 1 });
                var islemler = VT.ListelePosIslem(con, DateTime.Today);
                // Waste, the free ayran and the transfer of 3 kebabs; the cancelled line is not
                // listed.
                Assert.Equal(new[] { "Fire Kebap 2", "İkram Ayran 1", "Cari Transfer Kebap 3" }, islemler.Select(i => i.Islem + " " + i.UrunAdi + " " + i.Miktar.ToString("0")));
                var r = VT.ZModel(con, bas, bit, 1, false);
                // ZModel puts the waste in PosIslemDetaylari and the transfer in PosTransferler;
                // the free line is in neither.
                Assert.Equal(new[] { "Fire", "Cari Transfer" }, r.PosIslemDetaylari.Concat(r.PosTransferler).Select(i => i.Islem));
                var dun = VT.ZModel(con, bas.AddDays(-1), bit.AddDays(-1), 1, false);
                Assert.Empty(dun.PosIslemDetaylari.Concat(dun.PosTransferler));
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void CariSatislari()
        {
            using (var con = Gun())
            {
                var alis = new frFatura { CariId = musteri, Tip = 1, EvrakTipi = 3, Tarih = DateTime.Now, VadeTarihi = DateTime.Today, SubeId = 1, ToplamTutar = 120, SeriNo = "", SiraNo = "" };
                // A purchase invoice for 10 kebabs at 12, worth 120.
                Assert.True(DB.EkleFatura(con, alis, new List<frFaturaDetay> { new frFaturaDetay { UrunId = kebap, Fiyat = 12, Miktar = 10, KdvliTutar = 120 } }) > 0);
                // FisTipiId 6 with no source: 12 in and 5 out, read below as the GENEL row.
                DB.EkleKasaHareket(con, new frKasaHareket { Tarih = DateTime.Now, Tutar = 12, Aciklama = "bahşiş", FisTipiId = 6, IsGiris = true, SubeId = 1 });
                DB.EkleKasaHareket(con, new frKasaHareket { Tarih = DateTime.Now, Tutar = 5, Aciklama = "temizlik", FisTipiId = 6, SubeId = 1 });

                var m = VT.RprCariSatis(con, bas, bit, 1).Single(c => c.CariId == musteri);
                // SatisTutari 20 is f3; AlisTutari 120 is the invoice; Gelir 30 and Gider 7 are
                // the cash-book rows for the customer.
                Assert.Equal(new[] { 20m, 120m, 30m, 7m }, new[] { m.SatisTutari, m.AlisTutari, m.Gelir, m.Gider });

                // with movement only: the branch itself with its receipt takings (cash and card), the
                // customer and the general cash-book row
                var toplamlar = VT.CariBazliToplamlarModel(con, bas, bit, true, 1);
                // The branch's 105 = cash 85 + card 20.
                Assert.Equal(new[] { "Merkez 105", "Müşteri 0", "GENEL 0" }, toplamlar.Select(c => c.CariAdi + " " + c.PosNakit.ToString("0")));
                Assert.Equal(new[] { 12m, 5m }, new[] { toplamlar[2].Gelir, toplamlar[2].Gider });
                // Without the movement filter the list has six rows.
                Assert.Equal(6, VT.CariBazliToplamlarModel(con, bas, bit, false, 1).Count);

                // true lists sales and false lists purchases, each labelled in its Tip.
                var satis = Assert.Single(VT.CariGunlukSatislar(con, DateTime.Now, DateTime.Now, true));
                Assert.Equal("SATIŞ Müşteri Ayran 2 20", $"{satis.Tip} {satis.CariAdi} {satis.UrunAdi} {satis.Miktar:0} {satis.Tutar:0}");
                var alinan = Assert.Single(VT.CariGunlukSatislar(con, DateTime.Now, DateTime.Now, false));
                Assert.Equal("ALIŞ Müşteri Kebap 10 120", $"{alinan.Tip} {alinan.CariAdi} {alinan.UrunAdi} {alinan.Miktar:0} {alinan.Tutar:0}");
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void KarZararVeSubeKodsuzlar()
        {
            using (var con = Gun())
            {
                // one row for each product sold: kebab, ayran and the cover
                Assert.Equal(new[] { "Ayran 4 40 0 40", "Kebap 4 80 0 80", "KUVER 1 5 0 5" },
                    VT.ListRprKarZarar(con, bas, bit, 1).Select(k => $"{k.UrunAdi} {k.Miktar:0} {k.Satis:0} {k.Maliyet:0} {k.Kar:0}"));
                // Nothing was sold yesterday, so there are no rows.
                Assert.Empty(VT.ListRprKarZarar(con, bas.AddDays(-1), bas.AddSeconds(-1), 1));

                Ekle.SubeKodsuz(con, new frSubeKodsuzList { UrunId = kebap, Tip = "Barkod", Kod = "K-1", Ad = "Kebap", SubeId = 1 }, false);
                // Branch 42 is not in this database, and the list leaves this row out.
                Ekle.SubeKodsuz(con, new frSubeKodsuzList { UrunId = ayran, Tip = "Barkod", Kod = "A-1", Ad = "Ayran", SubeId = 42 }, false);
                var kod = Assert.Single(VT.ListSubeKodsuzlar(con));
                // Branch 1 shows under the name Merkez.
                Assert.Equal("K-1 Merkez", kod.Kod + " " + kod.SubeAdi);
                Assert.Equal("", Hatalar(con));
            }
        }

        // Yuzdele scales by RaporYuzde (30 when unset, and then kept); the scaled Z report scales the
        // place totals and the takings but keeps their shares, and clears counts and detail lists.
        [Fact]
        public void YuzdelerVeOlcekliRapor()
        {
            // The constructor left RaporYuzde at 0, so Yuzdele takes 30%: 30% of 200 = 60, and the
            // next line shows 30 has been kept.
            Assert.Equal(60m, Z.Yuzdele(200));
            Assert.Equal(30, Ayar.RaporYuzde);
            Ayar.RaporYuzde = 50;
            // With 50%, half of 200.
            Assert.Equal(100m, Z.Yuzdele(200));
            using (var con = Gun())
            {
                var z = Z.ZCek(con, bas, bit, 1, false);
                // 70 / 75 = 93.33% and 5 / 75 = 6.67%; the Replace makes the check the same under
                // a culture that uses a decimal comma.
                Assert.Equal(new[] { "%93.33", "%6.67" }, z.GarsonCirolar.Select(g => g.strOran.Replace(',', '.')));
                // 120 / 125 = 96 and 5 / 125 = 4.
                Assert.Equal(new[] { 96m, 4m }, z.KategoriCirolar.Select(k => k.Oran));

                Ayar.RaporYuzde = 10;
                // true asks for the report scaled by RaporYuzde, now 10%.
                var s = Z.ZCek(con, bas, bit, 1, true);
                // 30, 75, 20 and 125 at 10%.
                Assert.Equal(new[] { 3m, 7.5m, 2m, 12.5m }, new[] { s.Tezgah, s.Masa, s.Paket, s.Toplam });
                // Cash 85 and card 20 at 10%.
                Assert.Equal(new[] { 8.5m, 2m }, s.Gelirler.Select(g => g.Tutar));
                Assert.Equal(z.Gelirler.Select(g => g.strOran), s.Gelirler.Select(g => g.strOran));
                Assert.Equal(new[] { 0m, 0m, 0m, 0m }, new[] { s.CiroFis, s.FisSay, s.IkramToplam, s.AcikFisTutari });
                Assert.Empty(s.GarsonCirolar.Concat<object>(s.Masraflar).Concat(s.CariGiderler).Concat(s.UrunSatislari).Concat(s.Iptaller));
                // the cover shares are left as they are
                Assert.Equal(new[] { 8.5m, 5m, 3.5m }, new[] { s.tplNakitKalan, s.tplServisHakki, s.tplNakitKalanServisle });
            }
        }

        // A cancelled line is in no total; a complimentary one only in IkramToplam and the İkram
        // operations. A receipt not paid in full is open for what is still owed, not sold. A line's
        // extras count in the Z report as the bill charges them, a complimentary line's not at all.
        [Fact]
        public void IptalIkramVeAcikFis()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // Only the Id is set on the logged-in user.
                Login.Kullanicim = new frKullanici { Id = DB.EkleKullanici(con, new frKullanici { Ad = "Kasa", Aktif = true, SubeId = 1 }) };
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Çorba", KategoriId = DB.EkleKategori(con, new frKategori { Kategori = "Sıcak", Aktif = true }) });
                int fis = VT.YeniFis(con);
                // Sat returns the line's Id, which the extras below attach to.
                int satir = VT.Sat(con, urun, 30, fis, 0, 0, false, 1, "", 0);
                // Cancelled: 2 × 30 = 60, found only in IptalToplam.
                DB.EkleFis(con, new frFis { FisNo = fis, UrunId = urun, SatisFiyat = 30, Miktar = 2, Tarih = DateTime.Now, Aciklama = "", Iptal = true, SubeId = 1 });
                int ikram = DB.EkleFis(con, new frFis { FisNo = fis, UrunId = urun, SatisFiyat = 30, Miktar = 1, Tarih = DateTime.Now, Aciklama = "", Ikram = true, SubeId = 1 });
                // Arti adds 3 to a line and Eksi takes 1 off it.
                int ekmek = DB.EkleUrunIlave(con, new frIlave { UrunId = urun, IlaveAdi = "Ekmek", Fiyat = 3, Arti = true });
                int limonsuz = DB.EkleUrunIlave(con, new frIlave { UrunId = urun, IlaveAdi = "Limonsuz", Fiyat = 1, Eksi = true });
                // Bread and no-lemon go on the sold line, bread on the free line.
                foreach (var (id, ilave) in new[] { (satir, ekmek), (satir, limonsuz), (ikram, ekmek) })
                    DB.EkleFisIlave(con, new frFisIlave { FisId = id, FisNo = fis, UrunId = urun, IlaveId = ilave, SubeId = 1 });
                // 30 + 3 - 1 = 32; the free line and its bread add nothing.
                Assert.Equal(32m, VT.SatisBilgi(con, fis, 0, 1, false, 0).Sum(s => s.Tutar));
                Assert.True(VT.OdemeAl(con, fis, 0, 0, 0, 32, 0, null, 1, 0));
                int acik = VT.YeniFis(con);
                DB.EkleFisIlave(con, new frFisIlave { FisId = VT.Sat(con, urun, 12, acik, 0, 0, false, 1, "", 0), FisNo = acik, UrunId = urun, IlaveId = ekmek, SubeId = 1 });
                // The open receipt is 12 + 3 for bread = 15; 5 is paid, so 10 is still owed.
                DB.EkleOdeme(con, new frOdeme { FisNo = acik, Tutar = 5, Tarih = DateTime.Now, SubeId = 1 });

                var z = Z.ZCek(con, bas, bit, 1, false);
                // Toplam and Tezgah hold only the paid receipt's 32; the open one counts once and
                // only in AcikFisTutari (10).
                Assert.Equal(new[] { 32m, 32m, 30m, 1m, 10m, 1m }, new[] { z.Toplam, z.Tezgah, z.IkramToplam, z.FisSay, z.AcikFisTutari, z.AcikFisSayisi });
                // The category and product totals hold the line's 30 without its extras.
                Assert.Equal(new[] { 30m, 30m }, new[] { z.KategoriCirolar.Single().Tutar, z.UrunSatislari.Single().Tutar });
                // Only the sold unit: neither the cancelled nor the free one.
                Assert.Equal(1m, z.UrunSatislari.Single().Miktar);
                Assert.Equal(new[] { "IKRAM", "IPTAL" }, z.Ikramlar.Concat(z.Iptaller).Select(i => i.Tip));
                var r = VT.ZModel(con, bas, bit, 1, false);
                Assert.Equal(z.Toplam, r.ToplamTutar);
                var ist = (rprIstatistik)r.Istatistikler;
                // Sales 30, cancelled 60 (2 × 30), free 30.
                Assert.Equal(new[] { 30m, 60m, 30m }, new[] { ist.SatisToplam, ist.IptalToplam, ist.IkramToplam });
                // The paid receipt is listed at 30, its line without extras; the open receipt is
                // not listed.
                Assert.Equal(new[] { 30m }, VT.ListeleFis(con, bas, bit, 1, 0).Select(f => f.Tutar));
                // The free line at 0 and the sold line at 30.
                Assert.Equal(new[] { 0m, 30m }, VT.ListGununSatislari(con, bas, bit, 1, 0).Select(f => f.Tutar).OrderBy(t => t));
                Assert.Equal("İkram", Assert.Single(VT.ListelePosIslem(con, DateTime.Today)).Islem);
                Assert.Equal("", Hatalar(con));
            }
        }

        // A day runs from Tarih.GunBasi to Tarih.GunSonu: a sale at 23:59:59 is that day's, one at
        // midnight the next day's.
        [Fact]
        public void GeceYarisiSiniri()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // One product, with no category.
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay" });
                // A second before today, the day's first moment, its last moment, and a second
                // after it.
                var anlar = new[] { bas.AddSeconds(-1), bas, bit, bit.AddSeconds(1) };
                for (int i = 0; i < anlar.Length; i++)
                    DB.EkleFis(con, new frFis { FisNo = 10 + i, UrunId = urun, SatisFiyat = 1 << i, Miktar = 1, Tarih = anlar[i], KasiyerId = 1, Aciklama = "", SubeId = 1 });

                // Today takes the two inner moments: 2 + 4 = 6.
                Assert.Equal(6m, Z.ZCek(con, Tarih.GunBasi(DateTime.Now), Tarih.GunSonu(DateTime.Now), 1, false).Toplam);
                // Yesterday takes only the second before midnight: 1.
                Assert.Equal(1m, Z.ZCek(con, Tarih.GunBasi(bas.AddDays(-1)), Tarih.GunSonu(bas.AddDays(-1)), 1, false).Toplam);
                Assert.Equal(new[] { 11, 12 }, VT.ListeleFis(con, bas, bit, 1, 0).Select(f => f.FisNo));
                // Both ends are DateTime.Now, yet the whole day's two sales come back, so the list
                // works by whole days.
                Assert.Equal(2, VT.ListPosSatis(con, DateTime.Now, DateTime.Now).Count);
                // From yesterday to now: 3, without the sale at the next midnight.
                Assert.Equal(3, VT.ListPosSatis(con, bas.AddDays(-1), DateTime.Now).Count);
                Assert.Equal("", Hatalar(con));
            }
        }
    }
}
