// Issue 11: accounts, balances, statements, invoices, shipments, customer and branch prices,
// incoming e-invoices and the day's account, through the library's own calls; then the rules they
// rest on (invoice discounts and VAT, due-date days, what makes a balance and its date bounds).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the "vt" collection share the SqlSunucu fixture and xUnit runs them one at a time.
    /// That matters because the static Ayar, Modul and Login settings are also changed by the
    /// product-tracking tests in the same collection.
    /// </summary>
    [Collection("vt")]
    public class CariTestleri : IDisposable
    {
        /// <summary>
        /// The shared SQL Server fixture. Each test takes its own fresh database from it through
        /// YeniVeritabani, so no rows carry over between tests.
        /// </summary>
        readonly SqlSunucu sunucu;
        /// <summary>
        /// Two fixed consecutive days at 09:00. Several tests start a range at Gun2.Date, so
        /// whatever is dated Gun1 becomes the balance carried into that range.
        /// </summary>
        static readonly DateTime Gun1 = new DateTime(2025, 3, 10, 9, 0, 0), Gun2 = new DateTime(2025, 3, 11, 9, 0, 0);

        /// <summary>
        /// xUnit builds a new instance for every test, so these static settings are reset before
        /// each one. Tests change some of them, such as SubeyeAitCariler, VadeHatirlatGunSayisi and
        /// SubeId, and rely on starting from these values.
        /// </summary>
        public CariTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            // Branch 1 is the master branch, with code "M1". BakiyeKurallari relies on that code:
            // a card account with SubeKodu "M1" is owed what is paid with it, while one with "M2"
            // is not.
            Ayar.Subem = new frCari { Id = 1, Kod = "M1", MasterSube = true };
            Ayar.IlkFis = new DateTime(2020, 1, 1);
            // With this false, account lists include other branches' accounts.
            // HesaplarEklenirVeBulunur turns it on partway through to show branch 2's account
            // dropping out of the list.
            Ayar.SubeyeAitCariler = false;
            Ayar.CariTriggerKullanma = false;
            // With 7, invoices due in 1 to 6 days are listed as due soon. VadesiYaklasanGunler
            // lowers it to 3 to show the window shrinking.
            Ayar.VadeHatirlatGunSayisi = 7;
            // Invoices are numbered in series "A" from 1. FaturaKesilirOkunurSilinir expects
            // SonFatNo to give 3 once A/1 and A/2 are stored.
            Ayar.FaturaSeri = "A";
            Ayar.FaturaSira = 1;
            Ayar.FaturaSiraIlk = 1;
            // No user is logged in by default. Tests that call Ekle.Cari or OdemeAl set a user
            // first.
            Login.Kullanicim = null;
            Modul.Pos = true;
        }

        /// <summary>
        /// xUnit calls this after each test. It turns the module flags back off so they do not stay
        /// on in other test classes of the collection. Sevkiyat is only switched on by
        /// SevkiyatFaturayaVeIrsaliyeye.
        /// </summary>
        public void Dispose()
        {
            Modul.Pos = false;
            Modul.Sevkiyat = false;
        }

        /// <summary>
        /// Set by Kur and read by the Fis and Fatura helpers, so those helpers only work after Kur
        /// has run on the same instance. GelenEfaturalar skips Kur and uses neither.
        /// </summary>
        int birim, urun;

        /// <summary>
        /// Gives a fresh database holding one 18% VAT rate, one unit, one category and the
        /// shippable product "Ekmek" priced 5. If the product insert fails, the assertion message
        /// carries the library's logged errors. The caller owns the returned connection and
        /// disposes it with using.
        /// </summary>
        SqlConnection Kur()
        {
            var con = sunucu.YeniVeritabani();
            int kdv = DB.EkleKdv(con, new frKdv { Oran = 18, Aktif = true });
            birim = DB.EkleBirim(con, new frBirim { Birim = "adet", Aktif = true });
            int ktg = DB.EkleKategori(con, new frKategori { Kategori = "Fırın", Aktif = true });
            urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Ekmek", KdvId = kdv, BirimId = birim, KategoriId = ktg, Aktif = true, Sevkiyat = true, TezgahFiyat = 5 });
            Assert.True(urun > 0, Loglar(con));
            return con;
        }

        /// <summary>
        /// Adds an active account of branch 1. The type defaults to 2 and the code to empty.
        /// </summary>
        static int Cari(SqlConnection con, string ad, int tip = 2, string kod = "") =>
            DB.EkleCari(con, new frCari { Ad = ad, Kod = kod, Tip = tip, Aktif = true, SubeId = 1 });

        /// <summary>
        /// Adds a one-line receipt of quantity 1, so the receipt's amount equals tutar. Passing
        /// cari 0 gives a receipt with no account.
        /// </summary>
        int Fis(SqlConnection con, int fisNo, int cari, decimal tutar, DateTime tarih, int subeId = 1) =>
            DB.EkleFis(con, new frFis { FisNo = fisNo, UrunId = urun, SatisFiyat = tutar, Miktar = 1, Tarih = tarih, CariId = cari, SubeId = subeId, Seri = "", Sira = "" });

        /// <summary>
        /// Adds an invoice with one line of quantity 2 at half the total, so the line comes to
        /// tutar. The series is "A" only when a number is given. The due date defaults to the
        /// invoice date. Prices include VAT unless kdvDahil is false: with false, an amount of 100
        /// is listed as 118 when due.
        /// </summary>
        int Fatura(SqlConnection con, int cari, int tip, decimal tutar, DateTime tarih, string sira = "", DateTime? vade = null, bool kdvDahil = true) =>
            DB.EkleFatura(con, new frFatura { CariId = cari, Tip = tip, EvrakTipi = 3, Tarih = tarih, VadeTarihi = vade ?? tarih, SeriNo = sira == "" ? "" : "A", SiraNo = sira, KdvDahil = kdvDahil, SubeId = 1, ToplamTutar = tutar },
                new List<frFaturaDetay> { new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = 2, Fiyat = tutar / 2, KdvOran = 18 } });

        /// <summary>
        /// Adds a cash-box movement of type 2 whose source is the account. Its "KASA" description
        /// shows in statements as "Tahsilat KASA". Incoming money lowers the account's balance;
        /// with a payment type, for example 5 paid through a card account, the card account's
        /// balance rises by the same amount.
        /// </summary>
        static int Tahsilat(SqlConnection con, int cari, decimal tutar, DateTime tarih, bool giris = true, int odemeTipi = 0) =>
            DB.EkleKasaHareket(con, new frKasaHareket { Tarih = tarih, Tutar = tutar, Aciklama = "KASA", IsGiris = giris, FisTipiId = 2, KaynakId = cari, OdemeTipiId = odemeTipi, SubeId = 1 });

        /// <summary>
        /// Reads the kept branch-1 balance, not a recomputed one. Writing a frListCari row with
        /// Bakiye 5 makes this return 5 until a refresh recomputes it.
        /// </summary>
        static decimal Bakiye(SqlConnection con, int cari) => VT.CariForBakiye(con, cari, 1).Bakiye;

        /// <summary>
        /// Computes the balance from all movements dated up to bit. In BakiyeKurallari it gives 40
        /// at Gun1 and 90 at Gun2.
        /// </summary>
        static decimal Bakiye(SqlConnection con, int cari, DateTime bit) => VT.CariBilgiBakiyeli(con, cari, Tarih.Ezel(), bit).Bakiye;

        // The errors the library logged, and the server's for this database (the server is shared).
        string Loglar(SqlConnection con) => string.Join("\n", con.Query<string>("select concat(Form, ' ', Islem, ' ', Exc) from frLog where Exc <> ''")
            .Concat(sunucu.Gunluk.Split('\n').Where(l => l.Contains(con.Database))));

        [Fact]
        public void HesaplarEklenirVeBulunur()
        {
            using (var con = Kur())
            {
                // Ali is added through DB.EkleCari. That call writes no user-log row, which is why
                // the log only holds Veli's two entries.
                int ali = DB.EkleCari(con, new frCari { Ad = "Ali", Kod = "C1", VN = "123", Tip = 2, Aktif = true, Gsm1 = "555 10", Adres = "Çarşı", WebSifre = "w1", SubeId = 1 });
                // Ekle.Cari writes a frKullaniciLog row for each save, with "Kaydet" for a new
                // account and "Güncelle" for an update. A user is set before calling it.
                Login.Kullanicim = new frKullanici { Id = 1, LocalIp = "127.0.0.1", PcAdi = "pc", PcKullanici = "k" };
                int veli = Ekle.Cari(con, new frCari { Ad = "Veli", Kod = "C2", Tip = 4, Aktif = true, SubeId = 1 });
                Assert.True(veli > ali, Loglar(con));
                // Passing an existing Id updates that account and returns the same Id.
                Assert.Equal(veli, Ekle.Cari(con, new frCari { Id = veli, Ad = "Veli Bey", Kod = "C2", Tip = 4, Aktif = true, SubeId = 1 }));
                Assert.Equal(new[] { "frCari Kaydet", "frCari Güncelle" }, con.Query<string>("select Tablo + ' ' + Islem from frKullaniciLog order by Id"));
                int eski = Cari(con, "Eski");
                // The deleted account stays in the table. It shows in the passive list (second
                // argument 0) and in ListPasifCari.
                Assert.True(DB.SilEntity(con, "frCari", eski));
                // This branch-2 account shows how SubeyeAitCariler filters the lists: it is listed
                // while the flag is false and drops out once it is true.
                DB.EkleCari(con, new frCari { Ad = "Öteki şubenin", Tip = 2, Aktif = true, SubeId = 2 });

                Assert.Equal("Ali", VT.CariBilgi(con, ali).Ad);
                Assert.Equal("Çarşı", VT.CariBilgiBasit(con, ali).Adres);
                Assert.Equal(ali, VT.CariBilgiForKod(con, "C1").Id);
                Assert.Equal(ali, VT.CariBilgiForVn(con, "123").Id);
                Assert.Equal(veli, VT.CariBilgiForAd(con, "Veli Bey").Id);
                Assert.Equal(7, VT.ListCari(con).Count);
                Assert.Equal(new[] { "Ali", "Öteki şubenin" }, VT.ListCari(con, 2, 1, false).Select(c => c.Ad));
                Assert.Equal(new[] { "Eski" }, VT.ListCari(con, 2, 0, false).Select(c => c.Ad));
                Ayar.SubeyeAitCariler = true;
                Assert.Equal(new[] { "Ali" }, VT.ListCari(con, 2, 1, false).Select(c => c.Ad));
                // OrderBy on a != "Merkez" puts "Merkez" first, since false sorts before true. The
                // stable sort keeps the others in the order returned.
                Assert.Equal(new[] { "Merkez", "Ali", "Veli Bey" }, VT.ListCariForTip(con, false, true, true, false, true, false, false, true).Select(c => c.Ad).OrderBy(a => a != "Merkez"));
                Assert.Equal(eski, Assert.Single(VT.ListPasifCari(con)).Id);
                // The search text "arş" matches Ali through part of his address "Çarşı".
                Assert.Equal(ali, Assert.Single(VT.CariAra(con, "arş", 2)).Id);
                Assert.Equal("Merkez", Assert.Single(VT.ListSube(con)).Ad);
                Assert.Equal(ali, VT.TelefondanCari(con, "555 10").Id);
                // The phone lookup needs the whole number: "555" alone finds nobody.
                Assert.Null(VT.TelefondanCari(con, "555"));
                Assert.Equal(ali, VT.CariBulForWebSifre(con, "w1").Id);
                Assert.Equal(new[] { ali, veli }, VT.TSCari(con).Select(c => c.Id));
                Assert.Equal(4, VT.TSTumCari(con).Count);

                // The temp file is deleted before the picture is read back, so the bytes compared
                // come from the database.
                string dosya = Path.GetTempFileName();
                File.WriteAllBytes(dosya, new byte[] { 1, 2, 3 });
                int resim = VT.CariResimEkle(con, dosya, ali);
                File.Delete(dosya);
                Assert.Equal(new byte[] { 1, 2, 3 }, VT.CariResimCagir(con, resim).Resim);
                Assert.Equal(new byte[] { 1, 2, 3 }, VT.CariBilgi(con, ali).Resim);
                // Deleting fails for Veli because the picture belongs to Ali. It then succeeds for
                // Ali and the picture is gone.
                Assert.False(VT.CariResimSil(con, veli, resim));
                Assert.True(VT.CariResimSil(con, ali, resim));
                Assert.Null(VT.CariResimCagir(con, resim));

                // First insert without a receipt number, then an update through the same Id that
                // sets FisNo 77 and the branch. PaketCariBilgi(77) then finds the account and note
                // through the package, and the date through receipt 77 on Gun1, which itself has
                // no account.
                int pf = DB.EklePaketFis(con, new frPaketFis { CariId = ali, SiparisNot = "zil", GonderimTarihi = DateTime.Today });
                DB.EklePaketFis(con, new frPaketFis { Id = pf, FisNo = 77, CariId = ali, SiparisNot = "zil", SubeId = 1, GonderimTarihi = DateTime.Today });
                Fis(con, 77, 0, 5, Gun1);
                var paket = VT.PaketCariBilgi(con, 77);
                Assert.Equal(new object[] { "Ali", "zil", Gun1 }, new object[] { paket.Ad, paket.SiparisNot, paket.Tarih });
                // Every test ends by requiring an empty error log, so a failure the library only
                // logged still fails the test.
                Assert.Equal("", Loglar(con));
            }
        }

        // Each movement moves the balance by its amount, kept in frListCari by the code's refreshes.
        [Fact]
        public void BakiyeHareketlerleYuruyor()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali"), veli = Cari(con, "Veli", 4);
                // Debit 100 and credit 30 give a balance of 70. The second call returns the same
                // Id, so it updates the row. The debit of -120 is stored as 120, giving 120 − 30 =
                // 90.
                int acilis = EU.AcilisBakiye(con, 1, ali, 100, 30);
                Assert.Equal(70m, Bakiye(con, ali));
                Assert.Equal(acilis, EU.AcilisBakiye(con, 1, ali, -120, 30));
                Assert.Equal(new[] { 120m, 30m }, new[] { VT.AcilisBakiye(con, ali, 1).AcilisBorc, VT.AcilisBakiye(con, ali, 1).AcilisAlacak });
                Assert.Equal(90m, Bakiye(con, ali));

                // A receipt of 50 raises the balance 90 → 140. Its payment of type 99 leaves it
                // there. The collection of 40 lowers it to 100, and the sales invoice of 20 raises
                // it to 120.
                Fis(con, 10, ali, 50, Gun1);
                DB.EkleOdeme(con, new frOdeme { FisNo = 10, Tutar = 50, OdemeTipiId = 99, CariId = ali, Tarih = Gun1, SubeId = 1 });
                Assert.Equal(140m, Bakiye(con, ali));
                Tahsilat(con, ali, 40, Gun1);
                Assert.Equal(100m, Bakiye(con, ali));
                Fatura(con, ali, 2, 20, Gun2);
                Assert.Equal(120m, Bakiye(con, ali));
                Assert.Equal(120m, Assert.Single(VT.ListCari(con, 2, 1, true)).Bakiye);

                // Up to Gun2, AB and AA are the opening debit 120 and credit 30. DevirBakiye is 90
                // and Bakiye is 120.
                var b = VT.CariBilgiBakiyeli(con, ali, Tarih.Ezel(), Gun2);
                Assert.Equal(new[] { 120m, 30m, 120m, 90m }, new[] { b.AB, b.AA, b.Bakiye, b.DevirBakiye });
                // The detailed totals add the movements: AB 190 = 120 + 50 + 20, AA 70 = 30 + 40,
                // and 190 − 70 = 120.
                var d = VT.CariBilgiBakiyeliDetayli(con, ali, Tarih.Ezel(), Gun2);
                Assert.Equal(new[] { 190m, 70m, 120m }, new[] { d.AB, d.AA, d.Bakiye });

                // The kept row is overwritten with 5, and Bakiye reads it back. CariListYenileTek
                // then recomputes Ali's row to 120, with debit 190 and credit 70.
                Assert.Equal(1, DB.EkleListCari(con, new frListCari { CariId = ali, SubeId = 1, Bakiye = 5 }));
                Assert.Equal(5m, Bakiye(con, ali));
                Assert.True(VT.CariListYenileTek(con, ali));
                Assert.Equal(new[] { 120m, 190m, 70m }, new[] { Bakiye(con, ali), VT.CariForBakiye(con, ali, 1).BorcBakiye, VT.CariForBakiye(con, ali, 1).AlacakBakiye });
                // Veli's opening debit is changed by plain SQL, outside the library. Only VT.yap
                // brings it to AcilisBakiye, and only CariListYenile brings it to the kept balance
                // of 15. The same refresh puts Ali back from 5 to 120.
                con.Execute("update frCari set AcilisBorc = 15 where Id = @veli", new { veli });
                DB.EkleListCari(con, new frListCari { CariId = ali, SubeId = 1, Bakiye = 5 });
                Assert.True(VT.yap(con));
                Assert.Equal(15m, VT.AcilisBakiye(con, veli, 1).AcilisBorc);
                Assert.True(VT.CariListYenile(con));
                Assert.Equal(new[] { 120m, 15m }, new[] { Bakiye(con, ali), Bakiye(con, veli) });
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void EkstrelerTarihSirasiylaYuruyenBakiye()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali");
                // Opening debit 100 plus the 30 receipt on Gun1 give 130 before Gun2. On Gun2:
                // invoice A/5 for 20 at 09:00, a collection of 40 at 10:00, and receipt 11 for 50
                // at 11:00 with a discount of 10 and a payment of 40.
                EU.AcilisBakiye(con, 1, ali, 100, 0);
                Fis(con, 10, ali, 30, Gun1);
                Fatura(con, ali, 2, 20, Gun2, "5");
                Tahsilat(con, ali, 40, Gun2.AddHours(1));
                Fis(con, 11, ali, 50, Gun2.AddHours(2));
                DB.EkleFisIskonto(con, new frFisIskonto { FisNo = 11, Tutar = 10, SubeId = 1 });
                DB.EkleOdeme(con, new frOdeme { FisNo = 11, Tutar = 40, OdemeTipiId = 99, CariId = ali, Tarih = Gun2.AddHours(2), SubeId = 1 });
                // Cash of 25 from branch 7, with source 1. It appears only in
                // SubedenGelenNakitParalar and not in the account's rows.
                DB.EkleKasaHareket(con, new frKasaHareket { Tarih = Gun2, Tutar = 25, Aciklama = "şubeden", FisTipiId = 2, KaynakId = 1, SubeId = 7 });

                // Balances run 130 (opening row with Gun1 carried) → 150 (+20) → 110 (−40) → 100
                // (−10) → 150 (+50). The rows at 10:00 and 11:00 appear although the end is Gun2
                // at 09:00.
                var hareket = VT.CariHareket(con, ali, Gun2.Date, Gun2, 1);
                Assert.Equal(new[] { "Açılış Bakiyesi", "Tahsilat KASA", "11 nolu satış fişi" }, new[] { hareket[0], hareket[2], hareket[4] }.Select(h => h.Aciklama));
                Assert.Equal(new[] { 130m, 150m, 110m, 100m, 150m }, hareket.Select(h => h.Bakiye));
                Assert.Equal(new[] { 20m, 0m, 0m, 50m }, hareket.Skip(1).Select(h => h.Borc));

                // The invoiced statement opens with a "Devir" row of 100 before the opening row of
                // 130. The −10 step appears as "Tahsilat", and the invoice is named by its series
                // and number.
                var ekstre = VT.CariFaturaliEkstre(con, Gun2.Date, Gun2, ali);
                Assert.Equal(new[] { "Devir", "Açılış Bakiyesi", "A/5 No lu Satış Faturası", "Tahsilat KASA", "Tahsilat", "11 No lu Satış Fişi" }, ekstre.Select(e => e.Aciklama));
                Assert.Equal(new[] { 100m, 130m, 150m, 110m, 100m, 150m }, ekstre.Select(e => e.Bakiye));

                // The daily statement gives the carry row, the opening row and one row with no
                // description for the day, at 150.
                var gunluk = VT.CariGunlukEkstre(con, ali, Gun2.Date, Gun2.Date.AddDays(1));
                Assert.Equal(new[] { "Devir", "Açılış Bakiyesi", null }, gunluk.Select(g => g.Aciklama));
                Assert.Equal(new[] { 100m, 130m, 150m }, gunluk.Select(g => g.Bakiye));
                // There is one row per day from Gun1 through the day after Gun2. Sales: 30, then
                // 70 = 20 + 50. Collections on Gun2: 50 = 40 + 10.
                var gunler = VT.ListCariGunlukEkstre(con, Gun1.Date, Gun2.Date.AddDays(1), ali, 1, false);
                Assert.Equal(new[] { 30m, 70m, 0m }, gunler.Select(g => g.SatisTutari));
                Assert.Equal(new[] { 0m, 50m, 0m }, gunler.Select(g => g.Tahsilat));
                // a range without movements still shows the balances it opens with
                var bos = VT.CariGunlukEkstre(con, ali, Gun2.Date.AddDays(1), Gun2.Date.AddDays(2));
                Assert.Equal(new[] { 100m, 150m }, bos.Select(g => g.Bakiye));

                // Only receipt 11's 50 counts as sold on account in that range.
                Assert.Equal(50m, Assert.Single(VT.ListeleCariFisVeresiye(con, ali, Gun2.Date, Gun2.Date.AddDays(1))).Tutar);
                Assert.Equal(25m, Assert.Single(VT.SubedenGelenNakitParalar(con, 1, 7, Gun2, Gun2)).Tahsilat);

                // a Tip 6 account shows its Tip 4 accounts' statements, each opening balance once
                int ust = Cari(con, "Grup", 6);
                // Both dealers hang under the Tip 6 account through UstCari.
                int bayi = DB.EkleCari(con, new frCari { Ad = "Bayi", Tip = 4, Aktif = true, SubeId = 1, UstCari = ust });
                int bayi2 = DB.EkleCari(con, new frCari { Ad = "Bayi 2", Tip = 4, Aktif = true, SubeId = 1, UstCari = ust });
                EU.AcilisBakiye(con, 1, bayi, 100, 0);
                EU.AcilisBakiye(con, 1, bayi2, 0, 40);
                Fis(con, 12, bayi, 30, Gun1);
                Fis(con, 13, bayi, 20, Gun2);
                // The group's rows run: Bayi's opening 100 plus its Gun1 receipt 30 = 130; then
                // Bayi 2's opening credit 40 → 90; then Bayi's Gun2 receipt 20 → 110.
                Assert.Equal(new[] { 130m, 90m, 110m }, VT.CariHareket(con, ust, Gun2.Date, Gun2, 1).Select(h => h.Bakiye));
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void FaturaKesilirOkunurSilinir()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali"), veli = Cari(con, "Veli", 1);
                // 2 × 10 = 20, less 10% = 18, plus 18% VAT = 21.24. That is the total passed in
                // and the amount the balance rises by.
                var satir = new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = 2, Fiyat = 10, KdvOran = 18, Isk1 = 10 };
                int fat = DB.EkleFatura(con, new frFatura { CariId = ali, Tip = 2, EvrakTipi = 3, Tarih = Gun1, VadeTarihi = DateTime.Today.AddDays(3), SeriNo = "A", SiraNo = "1", SubeId = 1, ToplamTutar = 21.24m }, new List<frFaturaDetay> { satir });
                Assert.True(fat > 0, Loglar(con));
                Assert.Equal(21.24m, Bilgi.Fatura(con, fat).ToplamTutar);
                Assert.Equal("A", VT.FaturaBilgi(con, fat).SeriNo);
                Assert.Equal(21.24m, Bakiye(con, ali));
                // This second line gives 5 × 1 = 5. FaturaDuzenle lists the line amounts after
                // discount and before VAT: 18 and 5.
                int satir2 = DB.EkleFaturaDetay(con, new frFaturaDetay { FaturaId = fat, UrunId = urun, BirimId = birim, Miktar = 1, Fiyat = 5 });
                var detaylar = VT.TSFaturaDetaylar(con, fat);
                Assert.Equal(2, detaylar.Count);
                Assert.Equal(2, VT.FaturaDetayListe(con, satir2).Count);
                Assert.Equal(new[] { 18m, 5m }, VT.FaturaDuzenle(con, fat).FaturaDetayList.Select(x => x.Tutar));
                var duzen = VT.FaturaDetayDuzen(con, satir2);
                Assert.Equal(new object[] { fat, 5m, "Ekmek" }, new object[] { duzen.Fatura.Id, duzen.FaturaDetay.Fiyat, duzen.FaturaDetayList[1].UrunAdi });
                Assert.Equal(fat, Assert.Single(VT.TSFaturalar(con, 1)).Id);
                var cariFatura = Assert.Single(VT.ListCariFaturaModel(con, Gun1.Date, Gun1.Date.AddDays(1), ali, 1));
                Assert.Equal(new object[] { "Ali", "A", "1", 21.24m }, new object[] { cariFatura.Cari, cariFatura.SeriNo, cariFatura.SiraNo, cariFatura.ToplamTutar });
                // The invoice is due in 3 days, inside the 7-day window, so it is listed with 3
                // days left.
                Assert.Equal(3, Assert.Single(VT.ListVadesiYaklasanFaturalar(con, 1)).KalanGun);

                // A purchase invoice of 4 × 2 from Veli. It is later the product's last purchase,
                // at price 2.
                int alis = DB.EkleFaturaTS(con, new frFatura { CariId = veli, Tip = 1, Tarih = Gun2, VadeTarihi = Gun2, SeriNo = "A", SiraNo = "2", SubeId = 1, ToplamTutar = 8 },
                    new List<frFaturaDetay> { new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = 4, Fiyat = 2, Aciklama = "Kutu" } });
                Assert.Equal(alis, VT.FaturaSorBySeriSira(con).Id);
                // branch 2 can't delete branch 1's invoice, nor its lines
                DB.FaturaSil(con, alis, "", "", 2);
                Assert.Equal("Kutu", Assert.Single(VT.TSFaturaDetaylar(con, alis)).Aciklama);
                Assert.Equal(3, VT.SonFatNo(con, 1));
                Assert.Equal("A", VT.SonFatSeri(con, 1));
                var son = Assert.Single(VT.ListSonAlislar(con, 1, urun));
                Assert.Equal(new object[] { "Veli", 2m }, new object[] { son.Kaynak, son.Fiyat });

                // The receipt of 30, dated now, is listed for POS invoicing. The balance becomes
                // 21.24 + 30 = 51.24.
                int fisId = Fis(con, 10, ali, 30, DateTime.Now);
                Assert.Equal(fisId, Assert.Single(VT.ListPosFatura(con, DateTime.Today, DateTime.Today, 1, ali)).Id);
                Assert.Equal(51.24m, Bakiye(con, ali));
                // Deleting with its own branch removes the header and lines, and takes 21.24 back
                // off the balance: 51.24 → 30.
                Assert.True(DB.FaturaSil(con, fat, "A", "1", 1));
                Assert.Null(VT.FaturaBilgi(con, fat));
                Assert.Empty(VT.TSFaturaDetaylar(con, fat));
                Assert.Equal(30m, Bakiye(con, ali));
                Assert.Equal("", Loglar(con));
            }
        }

        // Shipments: the day's list made from the customers' prices, their waybill and invoice
        // lists, the invoice made from them and from receipts.
        [Fact]
        public void SevkiyatFaturayaVeIrsaliyeye()
        {
            using (var con = Kur())
            {
                // The shipment calls below need this module. Dispose switches it off again.
                Modul.Sevkiyat = true;
                int ali = Cari(con, "Ali"), sube = Cari(con, "Şube 2", 7);
                // A salesman whose route holds Ali at position 3. It is used to filter the
                // shipment lists.
                int plasiyer = DB.EkleKullanici(con, new frKullanici { Ad = "Plasiyer", Aktif = true, YetkiTipi = 6, SubeId = 1 });
                DB.EklePlasiyerSira(con, plasiyer, ali, 3, true, false);
                DB.EkleCariFiyat(con, new frCariFiyat { CariId = ali, UrunId = urun, Fiyat = 4, KdvDahil = true });
                EU.AcilisBakiye(con, 1, ali, 12, 0);

                // The day's list is built from Ali's customer price and is already stored: the row
                // has an Id, quantity 0 and the opening balance 12.
                var gun = VT.ListSevkiyat(con, DateTime.Today, 0, 0, true, 1);
                var sevk = Assert.Single(gun);
                Assert.True(sevk.Id > 0, Loglar(con));
                Assert.Equal(new object[] { "Ali", "Ekmek", 12m, 0m }, new object[] { sevk.Cari, sevk.Urun, sevk.Bakiye, sevk.Miktar });
                // Saving the listed row with quantity 10 updates it in place. Listing again gives
                // the same row, not a second one.
                sevk.Miktar = 10;
                sevk.Tarih = DateTime.Today.AddHours(10);
                Assert.Equal(sevk.Id, DB.EkleSevkiyat(con, sevk));
                Assert.Equal(10m, VT.SevkiyatBilgi(con, sevk.Id).Miktar);
                var kayitli = Assert.Single(VT.ListSevkiyat(con, DateTime.Today, plasiyer, 0, false, 1));
                Assert.Equal(new object[] { "Ali", "Plasiyer", "adet", 10m }, new object[] { kayitli.Cari, kayitli.PlasiyerAdi, kayitli.Birim, kayitli.Miktar });
                Assert.Equal(sevk.Id, Assert.Single(VT.ListSevkiyat(con, DateTime.Today, 0, 0, true, 1)).Id);
                // a new price: the day's row is listed at it with its own quantity
                DB.EkleCariFiyat(con, new frCariFiyat { CariId = ali, UrunId = urun, Fiyat = 5, KdvDahil = true });
                // The row takes the new price 5 but keeps its quantity 10. The price is then set
                // back to 4 so the totals below are 10 × 4 = 40.
                var yeni = Assert.Single(VT.ListSevkiyat(con, DateTime.Today, 0, 0, true, 1));
                Assert.Equal(new object[] { sevk.Id, 5m, 10m, 12m }, new object[] { yeni.Id, yeni.Fiyat, yeni.Miktar, yeni.Bakiye });
                DB.EkleCariFiyat(con, new frCariFiyat { CariId = ali, UrunId = urun, Fiyat = 4, KdvDahil = true });

                Assert.Equal(40m, Assert.Single(VT.ListSevkiyatForIrsaliye(con, DateTime.Today, plasiyer, 0)).SatisTutari);
                Assert.Equal(40m, Assert.Single(VT.ListSevkFaturaKes(con, DateTime.Today, DateTime.Today.AddDays(1), plasiyer, true)).Tutar);
                // With the same start and end day the shipment is still found, since the end day
                // is taken whole.
                Assert.Equal(40m, Assert.Single(VT.ListSevkFaturaKes(con, DateTime.Today, DateTime.Today, 0, true)).Tutar);
                var faturalik = VT.ListSevkiyatForFatura(con, DateTime.Today, DateTime.Today.AddDays(1), 0, ali, true);
                Assert.Single(VT.ListSevkiyatForFatura(con, DateTime.Today, DateTime.Today, 0, ali, true)); // the last day whole
                Assert.Equal(40m, Assert.Single(VT.SevkCfOlanlariTirasla(con, faturalik)).SatisTutari);
                Assert.Equal(40m, Assert.Single(VT.SevkHareketleri(con, DateTime.Today, DateTime.Today.AddDays(1), ali)).Borc);
                // Once invoiced, the shipments leave the uninvoiced list, and the balance goes 12
                // → 52.
                Assert.True(VT.SevkFaturaKes(con, faturalik, ali, DateTime.Now));
                Assert.Empty(VT.ListSevkiyatForFatura(con, DateTime.Today, DateTime.Today.AddDays(1), 0, ali, true));
                Assert.Equal(52m, Bakiye(con, ali));

                // The two receipts of 5 become one invoice of 10 and leave the POS list.
                Fis(con, 20, ali, 5, DateTime.Now);
                Fis(con, 21, ali, 5, DateTime.Now);
                Assert.True(VT.PosFaturaKes(con, VT.ListPosFatura(con, DateTime.Today, DateTime.Today, 1, ali), ali, DateTime.Now, true));
                Assert.Empty(VT.ListPosFatura(con, DateTime.Today, DateTime.Today, 1, ali));
                Fis(con, 22, ali, 5, DateTime.Now);
                // The e-invoice variant: receipt 22 becomes an invoice of 5.9 in series "TB" with
                // number "EF1". The balance 67.9 matches 12 + 40 + 10 + 5.9.
                Assert.True(VT.PosFaturaKesEF(con, VT.ListPosFatura(con, DateTime.Today, DateTime.Today, 1, ali), ali, DateTime.Now, "EF1", "f.pdf"));
                var faturalar = con.Query<frFatura>("select * from frFatura order by Id").ToList();
                Assert.Equal(new[] { 40m, 10m, 5.9m }, faturalar.Select(f => f.ToplamTutar));
                Assert.Equal("TB EF1", faturalar[2].SeriNo + " " + faturalar[2].SiraNo);
                Assert.Equal(67.9m, Bakiye(con, ali));
                // with no receipts to invoice the frFis update trigger stays on: a receipt's change reaches the balance
                int fis23 = Fis(con, 23, ali, 5, DateTime.Now);
                // Each call is given an empty list and still returns true. After it, raising
                // receipt 23's price by 1 must raise the balance by 1.
                foreach (var kes in new Func<bool>[] { () => VT.PosFaturaKes(con, new List<frFis>(), ali, DateTime.Now, true), () => VT.PosFaturaKesEF(con, new List<frFis>(), ali, DateTime.Now, "EF2", "") })
                {
                    decimal once = Bakiye(con, ali);
                    Assert.True(kes());
                    con.Execute("update frFis set SatisFiyat = SatisFiyat + 1 where Id = @fis23", new { fis23 });
                    Assert.Equal(once + 1, Bakiye(con, ali));
                }

                // A receipt to the Tip 7 account is listed as a transfer from the master branch to
                // it.
                Fis(con, 30, sube, 5, DateTime.Now);
                var transfer = Assert.Single(VT.ListSubeTransfer(con, DateTime.Today, DateTime.Today.AddDays(1), 1, sube));
                Assert.Equal("Merkez > Şube 2", transfer.Kaynak + " > " + transfer.Hedef);
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void CariVeSubeFiyatlari()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali"), veli = Cari(con, "Veli", 4);
                int cf = DB.EkleCariFiyat(con, new frCariFiyat { CariId = ali, UrunId = urun, Fiyat = 4, KdvDahil = true });
                Assert.True(cf > 0, Loglar(con));
                // Passing the Id updates the price to 4.5. KdvDahil is left out, so it is stored
                // as false.
                Assert.Equal(cf, DB.EkleCariFiyat(con, new frCariFiyat { Id = cf, CariId = ali, UrunId = urun, Fiyat = 4.5m }));
                var fiyat = Assert.Single(VT.CariFiyatlari(con, urun, 0, true, true));
                Assert.Equal(new object[] { "Ali", 4.5m, false, "Fırın" }, new object[] { fiyat.Ad, fiyat.Fiyat, fiyat.KdvDahil, fiyat.Kategori });
                var hepsi = VT.CariFiyatlariGetir(con, new frUrun { Id = urun });
                // Veli has no price of his own and is listed with 0. Invariant culture keeps the
                // decimal point whatever the machine's culture.
                Assert.Equal(new[] { ali + " 4.5", veli + " 0" }, hepsi.Select(c => c.CariId + " " + c.Fiyat.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Equal(2, VT.CariFiyatlari(con, urun, 0, false, false).Count);

                // Passing the Id updates the branch-2 price in place. Branch 1 has no row of its
                // own, so the lookup gives null.
                int sf = Ekle.SubeFiyat(con, new frSubeFiyat { UrunId = urun, TezgahFiyat = 3, MasaFiyat = 4, SubeId = 2 });
                Assert.Equal(sf, Ekle.SubeFiyat(con, new frSubeFiyat { Id = sf, UrunId = urun, TezgahFiyat = 3.5m, MasaFiyat = 4, SubeId = 2 }));
                Assert.Equal(3.5m, Bilgi.SubeFiyat(con, urun, 2).TezgahFiyat);
                Assert.Null(Bilgi.SubeFiyat(con, urun, 1));
                // One code row per product, branch and type. The update changes the code to "870",
                // and the "Plu" type has none.
                int sk = Ekle.SubeKodsuz(con, new frSubeKodsuzList { UrunId = urun, Tip = "Barkod", Kod = "869", Ad = "Ekmek", SubeId = 2 }, false);
                Assert.Equal(sk, Ekle.SubeKodsuz(con, new frSubeKodsuzList { Id = sk, UrunId = urun, Tip = "Barkod", Kod = "870", SubeId = 2 }, false));
                Assert.Equal("870", Bilgi.SubeKodsuz(con, urun, 2, "Barkod").Kod);
                Assert.Null(Bilgi.SubeKodsuz(con, urun, 2, "Plu"));
                // With true, the call returns 1, and afterwards the branch's "Barkod" row is gone.
                Assert.Equal(1, Ekle.SubeKodsuz(con, new frSubeKodsuzList { UrunId = urun, SubeId = 2 }, true));
                Assert.Null(Bilgi.SubeKodsuz(con, urun, 2, "Barkod"));
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void GelenEfaturalar()
        {
            // No product is needed here, so a bare database is used instead of Kur.
            using (var con = sunucu.YeniVeritabani())
            {
                int id = DB.EkleGelenEfat(con, new frGelenEfat { GuidNo = "g-1", FatNo = "F1", Cari = "Tedarikçi", Tarih = Gun1, Tutar = 118, KaynakVN = "1", HedefVN = "2" });
                Assert.True(id > 0, Loglar(con));
                DB.EkleGelenEfat(con, new frGelenEfat { GuidNo = "g-2", FatNo = "F2", Tarih = Gun2, Tutar = 5 });
                Assert.Equal(new[] { "F1", "F2" }, VT.ListGelenEfat(con).Select(e => e.FatNo));
                var bilgi = VT.GelenFatBilgiForGuid(con, "g-1");
                // The date comes back as Gun1.Date, without the time of day.
                Assert.Equal(new object[] { id, 118m, "Tedarikçi", Gun1.Date }, new object[] { bilgi.Id, bilgi.Tutar, bilgi.Cari, bilgi.Tarih });
                Assert.Null(VT.GelenFatBilgiForGuid(con, "yok"));
                Assert.Equal("", Loglar(con));
            }
        }

        // The day's account and what stays open from earlier days; deleting invoice rows through
        // DB.SilEntity.
        [Fact]
        public void GunHesabiVeSilme()
        {
            using (var con = Kur())
            {
                // The first call stores 10 and 4 for Gun1 but returns 0 for both. A later call
                // with false returns the same row, now with 4 open.
                var gun = VT.GunHesabi(con, Gun1, 10, 4, true);
                Assert.Equal(new[] { 0m, 0m }, new[] { gun.Teslimat, gun.Acik });
                Assert.Equal(gun.Id, VT.GunHesabi(con, Gun1, 0, 0, false).Id);
                Assert.Equal(4m, VT.GunHesabi(con, Gun1, 0, 0, false).Acik);
                VT.GunHesabi(con, Gun2, 0, 6, true);
                // These are sums of what is open on days before the one given: none before Gun1, 4
                // before Gun2, and 4 + 6 = 10 after Gun2.
                Assert.Equal(0m, VT.YekunAcik(con, Gun1));
                Assert.Equal(4m, VT.YekunAcik(con, Gun2));
                Assert.Equal(10m, VT.YekunAcik(con, Gun2.AddDays(1)));

                int ali = Cari(con, "Ali");
                int f1 = Fatura(con, ali, 2, 10, Gun1);
                int ek = DB.EkleFaturaDetay(con, new frFaturaDetay { FaturaId = f1, UrunId = urun, BirimId = birim, Miktar = 1, Fiyat = 1 });
                int f2 = Fatura(con, ali, 2, 20, Gun1), f3 = Fatura(con, ali, 2, 30, Gun1);
                // The extra line of f1 gets the same Id number as invoice f2. That lets the next
                // step show that the delete removes the line, not the invoice.
                Assert.Equal(f2, ek);
                // a line that is not its invoice's last goes alone, whatever invoice has its Id
                Assert.True(DB.SilEntity(con, "frFaturaDetay", ek));
                Assert.NotNull(VT.FaturaBilgi(con, f2));
                Assert.Single(VT.TSFaturaDetaylar(con, f1));
                // Deleting f2's only line removes invoice f2 as well.
                Assert.True(DB.SilEntity(con, "frFaturaDetay", VT.TSFaturaDetaylar(con, f2)[0].Id));
                Assert.Null(VT.FaturaBilgi(con, f2));
                // branch 2 can't delete branch 1's invoice, nor its lines
                Ayar.SubeId = 2;
                Assert.False(DB.SilEntity(con, "frFatura", f1));
                Ayar.SubeId = 1;
                Assert.Single(VT.TSFaturaDetaylar(con, f1));
                // Deleting invoice f3 also removes its lines, leaving f1 as the only invoice.
                Assert.True(DB.SilEntity(con, "frFatura", f3));
                Assert.Empty(VT.TSFaturaDetaylar(con, f3));
                Assert.Equal(f1, Assert.Single(VT.TSFaturalar(con, 1)).Id);
                Assert.Equal("", Loglar(con));
            }
        }

        // An invoice's total: each line's discounts taken in turn on what is left, VAT added on the
        // rest when prices exclude it; a shipment's the same with its returns.
        [Fact]
        public void IskontoVeKdvToplamlari()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali");
                // First line: 4 × 25 = 100, minus 10% = 90, minus 5% (4.5) = 85.5, with 18% VAT of
                // 15.39. Second line: 10 at 8%.
                var satirlar = new List<frFaturaDetay>
                {
                    new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = 4, Fiyat = 25, KdvOran = 18, Isk1 = 10, Isk2 = 5 },
                    new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = 1, Fiyat = 10, KdvOran = 8 }
                };
                // The same lines are stored twice: once with prices excluding VAT and once
                // including it.
                int haric = DB.EkleFatura(con, new frFatura { CariId = ali, Tip = 2, Tarih = Gun1, VadeTarihi = Gun1, SubeId = 1 }, satirlar);
                int dahil = DB.EkleFatura(con, new frFatura { CariId = ali, Tip = 2, Tarih = Gun1, VadeTarihi = Gun1, SubeId = 1, KdvDahil = true }, satirlar);
                var detay = VT.FaturaDuzenle(con, haric).FaturaDetayList[0];
                Assert.Equal(new[] { 100m, 10m, 4.5m, 85.5m, 15.39m }, new[] { detay.Toplam, detay.Isk1Tutari, detay.Isk2Tutari, detay.Tutar, detay.KdvTutari });
                var toplamlar = VT.FaturaIskHesapla(con, new List<frFatura> { VT.FaturaBilgi(con, haric), VT.FaturaBilgi(con, dahil) });
                // Excluding VAT: 85.5 + 15.39 + 10 + 0.8 = 111.69. Including VAT: 85.5 + 10 =
                // 95.5. The statement shows the same totals.
                Assert.Equal(new[] { 111.69m, 95.5m }, toplamlar.Select(f => f.ToplamTutar));
                var ekstre = VT.ListCariFaturaliEkstre(con, Gun1, Gun1, ali, 1, false);
                Assert.Equal(new[] { 111.69m, 95.5m }, ekstre.Select(e => e.SatisTutari));

                // First row: 10 × 5 = 50 excluding VAT, plus 9 VAT = 59. Second row: prices
                // include VAT and 2 are returned, giving (10 − 2) × 5 = 40, with 10 returned.
                var sevk = VT.SevkDetayHesapla(con, new List<frSevkiyat>
                {
                    new frSevkiyat { Miktar = 10, Fiyat = 5, KdvOran = 18, KdvDurumu = false },
                    new frSevkiyat { Miktar = 10, Fiyat = 5, KdvOran = 18, KdvDurumu = true, Iade = 2 }
                });
                Assert.Equal(new[] { 59m, 9m, 50m, 50m }, new[] { sevk[0].SatisTutari, sevk[0].KdvTutari, sevk[0].Kdv18Toplam - sevk[0].Kdv18, sevk[0].SatisTutariKdvHaric });
                Assert.Equal(new[] { 40m, 7.63m, 10m }, new[] { sevk[1].SatisTutari, sevk[1].KdvTutari, sevk[1].IadeTutari });
                Assert.Equal("", Loglar(con));
            }
        }

        // Only invoices due in 1 to VadeHatirlatGunSayisi - 1 days are listed, earliest first, each
        // with its lines' total, VAT added where prices exclude it.
        [Fact]
        public void VadesiYaklasanGunler()
        {
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali");
                // Invoices are due in 6, 0, −2, 7 and 2 days, each with total 10 + days.
                foreach (int gun in new[] { 6, 0, -2, 7, 2 })
                    Fatura(con, ali, 2, 10 + gun, Gun1, "", DateTime.Today.AddDays(gun));
                // A due date far ahead, outside every window.
                Fatura(con, ali, 2, 5, Gun1, "", new DateTime(2100, 1, 2));
                // Due in 3 days with prices excluding VAT, so it is listed as 118.
                Fatura(con, ali, 2, 100, Gun1, "", DateTime.Today.AddDays(3), false);
                var liste = VT.ListVadesiYaklasanFaturalar(con, 1);
                // Only 2, 3 and 6 days fall in the window for 7, listed earliest first. The cases
                // 0, −2, 7 and the far date are left out.
                Assert.Equal(new[] { 2, 3, 6 }, liste.Select(v => v.KalanGun));
                Assert.Equal(new[] { 12m, 118m, 16m }, liste.Select(v => v.Tutar));
                Ayar.VadeHatirlatGunSayisi = 3;
                Assert.Equal(new[] { 2 }, VT.ListVadesiYaklasanFaturalar(con, 1).Select(v => v.KalanGun));
                Assert.Equal("", Loglar(con));
            }
        }

        // What makes a balance: movements up to the bound only, in the branch only; a receipt's
        // payments paying only as money taken from the account into the cash box (as OdemeAl does
        // for cash), so the balance is where the statement ends; a payment type of the branch owed
        // what was paid with it; money through the bank; returns against the invoice's side.
        [Fact]
        public void BakiyeKurallari()
        {
            using (var con = Kur())
            {
                // The card account's SubeKodu "M1" matches this branch's code. The second card
                // account's "M2" does not.
                int ali = Cari(con, "Ali"), kart = DB.EkleCari(con, new frCari { Ad = "Kart", Tip = 5, Aktif = true, SubeKodu = "M1" });
                int baskaKart = DB.EkleCari(con, new frCari { Ad = "Kart 2", Tip = 5, Aktif = true, SubeKodu = "M2" }), banka = Cari(con, "Banka", 5);
                EU.AcilisBakiye(con, 1, ali, 10, 0);
                Fis(con, 1, ali, 30, Gun1);
                Fis(con, 2, ali, 50, Gun2);
                // A receipt of 70 in branch 2, left out of every branch-1 balance below.
                Fis(con, 3, ali, 70, Gun2, 2);
                // 10 + 30 = 40 up to Gun1. Up to Gun2 it is 10 + 30 + 50 = 90, without branch 2's
                // 70.
                Assert.Equal(40m, Bakiye(con, ali, Gun1));
                Assert.Equal(90m, Bakiye(con, ali, Gun2));
                // From Gun2.Date only: the opening 10 and the 50 give 60, without the Gun1
                // receipt.
                Assert.Equal(60m, VT.CariBilgiBakiyeli(con, ali, Gun2.Date, Gun2).Bakiye);
                Assert.Equal(40m, VT.CariHareket(con, ali, Gun2.Date, Gun2, 1)[0].Bakiye);

                // Receipt payments of 30 (type 99), 20 (card) and 15 (other card) leave Ali at 90.
                // The card account is owed 20; the "M2" one is owed nothing.
                DB.EkleOdeme(con, new frOdeme { FisNo = 1, Tutar = 30, OdemeTipiId = 99, CariId = ali, Tarih = Gun1, SubeId = 1 });
                DB.EkleOdeme(con, new frOdeme { FisNo = 2, Tutar = 20, OdemeTipiId = kart, CariId = ali, Tarih = Gun2, SubeId = 1 });
                DB.EkleOdeme(con, new frOdeme { FisNo = 2, Tutar = 15, OdemeTipiId = baskaKart, CariId = ali, Tarih = Gun2, SubeId = 1 });
                Assert.Equal(90m, Bakiye(con, ali, Gun2));
                Assert.Equal(new[] { 20m, 0m }, new[] { Bakiye(con, kart, Gun2), Bakiye(con, baskaKart, Gun2) });

                // A collection of 5 paid by card moves Ali 90 → 85 and the card account 20 → 25.
                Tahsilat(con, ali, 5, Gun2, true, kart);
                Assert.Equal(new[] { 85m, 25m }, new[] { Bakiye(con, ali), Bakiye(con, kart) });
                // 8 through the bank lowers Ali... rather, moves Ali 85 → 93 and the bank account
                // to −8.
                DB.EkleBankaHareket(con, new frBankaHareket { Tutar = 8, KaynakId = banka, HedefId = ali, Tarih = Gun2, SubeId = 1 });
                Assert.Equal(new[] { 93m, -8m }, new[] { Bakiye(con, ali), Bakiye(con, banka) });
                // A purchase invoice of 6 and a sales return of 2, both with no lines, take Ali 93
                // → 85.
                DB.EkleFatura(con, new frFatura { CariId = ali, Tip = 1, Tarih = Gun2, VadeTarihi = Gun2, SubeId = 1, ToplamTutar = 6 }, new List<frFaturaDetay>());
                DB.EkleFatura(con, new frFatura { CariId = ali, Tip = 2, Iade = true, Tarih = Gun2, VadeTarihi = Gun2, SubeId = 1, ToplamTutar = 2 }, new List<frFaturaDetay>());
                Assert.Equal(85m, Bakiye(con, ali));
                // A full refresh gives the same balances, so the kept values match a
                // recomputation.
                Assert.True(VT.CariListYenile(con));
                Assert.Equal(new[] { 85m, 25m, -8m, 0m }, new[] { ali, kart, banka, baskaKart }.Select(c => Bakiye(con, c)));

                int burak = Cari(con, "Burak");
                Login.Kullanicim = new frKullanici { Id = 1 };
                Fis(con, 4, burak, 30, Gun2);
                // Receipt 4 for 30 is paid in cash through OdemeAl. Burak's rows go 30 then 0, and
                // his balance ends at 0.
                Assert.True(VT.OdemeAl(con, 4, 0, 0, 0, 30, burak, null, 1, 0));
                Assert.Equal(new[] { 30m, 0m }, VT.CariHareket(con, burak, Gun2.Date, DateTime.Today, 1).Select(h => h.Bakiye));
                Assert.Equal(0m, Bakiye(con, burak));
                Assert.Equal("", Loglar(con));
            }
        }
    }
}
