// Users, permissions, settings, language, printers, logs, maintenance and formatting (issue 15), through
// the library's own calls; the tables the library never writes (frDil, frLisansKullanici, Kullanici,
// FmPersonel) get their rows by plain SQL.
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another and passes the shared
    /// SqlSunucu into the constructor. These tests change static state (Ayar.SubeId,
    /// Login.Kullanicim, the Yetki flags, the thread culture), so they must not run side by side.
    /// </summary>
    [Collection("vt")]
    public class KullaniciTestleri
    {
        /// <summary>
        /// Each test asks this server for a fresh database through YeniVeritabani, so rows from one
        /// test never reach another.
        /// </summary>
        readonly SqlSunucu sunucu;

        /// <summary>
        /// xUnit builds a new instance for each test, so the statics are reset before every test:
        /// branch 1 and no logged-in user. Without this, a test that sets SubeId to 3 would leak
        /// that branch into the next test.
        /// </summary>
        public KullaniciTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            Login.Kullanicim = null;
        }

        /// <summary>
        /// Adds a branch-1 user and returns the id from DB.EkleKullanici. The role number decides
        /// the role name: 4 reads back as "Garson" and 7 as "Aspirci" in AktifKullanicilar.
        /// </summary>
        static int Kullanici(SqlConnection con, string ad, string parola, int yetkiTipi, bool aktif = true, string kartNo = "") =>
            DB.EkleKullanici(con, new frKullanici { Ad = ad, Parola = parola, YetkiTipi = yetkiTipi, Aktif = aktif, KartNo = kartNo, SubeId = 1 });

        /// <summary>
        /// Adds one receipt line priced 10 with quantity 1, dated now. Lines sharing a FisNo make
        /// up one receipt, so several calls with the same number build a receipt line by line.
        /// </summary>
        static int Satir(SqlConnection con, int fisNo, int garsonId, int cariId = 0, int subeId = 1, bool iptal = false) =>
            DB.EkleFis(con, new frFis { FisNo = fisNo, GarsonId = garsonId, CariId = cariId, SatisFiyat = 10, Miktar = 1, Tarih = DateTime.Now, Iptal = iptal, SubeId = subeId });

        /// <summary>
        /// The table name is joined into the SQL text as it is, so pass only fixed names written in
        /// the test.
        /// </summary>
        static int Say(SqlConnection con, string tablo) => con.Query<int>("select count(*) from " + tablo).First();

        // Runs a check under another culture and puts the thread's own back.
        static void Kulturde(Action is_)
        {
            // Both cultures are saved before the action runs, so the finally block restores them
            // even when an assertion throws. Ayar.DilAyarla changes both cultures.
            var kultur = Thread.CurrentThread.CurrentCulture;
            var arayuz = Thread.CurrentThread.CurrentUICulture;
            try { is_(); }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
                Thread.CurrentThread.CurrentUICulture = arayuz;
            }
        }

        [Fact]
        public void KullanicilarVeGarsonlar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int ali = Kullanici(con, "Ali", "1234", 4, kartNo: "K9");
                int veli = Kullanici(con, "Veli", "55", 7);
                // This user has a leaving date 30 days back. ListKullanici(1) returns only Ali and
                // Veli, (2) returns only Eski, and (0) returns all three.
                int eski = DB.EkleKullanici(con, new frKullanici { Ad = "Eski", Parola = "77", YetkiTipi = 4, SubeId = 1, CikisTarihi = DateTime.Today.AddDays(-30) });

                Assert.Equal("Ali", VT.KullaniciBilgi(con, ali).Ad);
                // A user with no leaving date reads back as DateTime.MinValue, not null.
                Assert.Equal(DateTime.MinValue, VT.KullaniciBilgi(con, ali).CikisTarihi);
                Assert.Equal(DateTime.Today.AddDays(-30), VT.KullaniciBilgi(con, eski).CikisTarihi);
                Assert.Equal(new[] { "Ali", "Veli" }, VT.ListKullanici(con, 1).Select(k => k.Ad));
                Assert.Equal(new[] { "Eski" }, VT.ListKullanici(con, 2).Select(k => k.Ad));
                Assert.Equal(3, VT.ListKullanici(con, 0).Count);
                Assert.Equal(new[] { "Ali Garson", "Veli Aspirci" }, VT.AktifKullanicilar(con).Select(k => k.Ad + " " + k.Yetki));
                // Among the current users, ListGarson(true) returns the role-4 user Ali and
                // ListGarson(false) returns the rest, here Veli.
                Assert.Equal(new[] { "Ali" }, VT.ListGarson(con, true).Select(k => k.Ad));
                Assert.Equal(new[] { "Veli" }, VT.ListGarson(con, false).Select(k => k.Ad));
                Assert.Equal(new[] { "Ali" }, VT.Garsonlar(con).Select(k => k.Ad));

                // The password must match in full: "12345" finds nobody. "77" belongs to Eski, who
                // has left, so that lookup also returns null.
                Assert.Equal(ali, VT.ParoladanKullanici(con, "1234").Id);
                Assert.Null(VT.ParoladanKullanici(con, "12345"));
                Assert.Null(VT.ParoladanKullanici(con, "77"));
                // The scanned text "xşK9-1" finds Ali, whose card number is K9, while plain "K9"
                // finds nobody; the test expects exactly this.
                Assert.Equal(ali, VT.KartNodanKullanici(con, "xşK9-1").Id);
                Assert.Null(VT.KartNodanKullanici(con, "K9"));
                // KullaniciGetir takes no id; it reads the user from Login.Kullanicim.
                Login.Kullanicim = new frKullanici { Id = veli };
                Assert.Equal("Veli", VT.KullaniciGetir(con).Ad);

                // the picture is read from a file on the server's machine
                string resim = Path.GetTempFileName();
                // The file is written before the call and deleted after it. The bytes still come
                // back from the Resim column, so the picture is stored in the row itself.
                File.WriteAllBytes(resim, new byte[] { 1, 2, 3 });
                Assert.Equal(0, VT.KullaniciResimEkle(con, resim, ali));
                File.Delete(resim);
                Assert.Equal(new byte[] { 1, 2, 3 }, con.Query<byte[]>("select Resim from frKullanici where Id = " + ali).First());
                // Removing the picture sets Resim to NULL rather than to an empty byte array.
                Assert.True(VT.KullaniciResimSil(con, ali));
                Assert.Null(con.Query<byte[]>("select Resim from frKullanici where Id = " + ali).First());

                // the waiters of a receipt's lines that are not cancelled, each once
                Satir(con, 5, ali);
                // Ali's second line on receipt 5 does not repeat his name, and Veli's cancelled
                // line is left out, so the result is just "Ali".
                Satir(con, 5, ali);
                Satir(con, 5, veli, iptal: true);
                Assert.Equal(new[] { "Ali" }, VT.FisGarsonlari(con, 5, 1));
            }
        }

        [Fact]
        public void YetkilerOkunur()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int k = Kullanici(con, "Ali", "1", 4);
                // Names written directly must match the standard names exactly, as "Masa Tasima"
                // and "Z Raporu" do.
                DB.EkleYetki(con, new frKullaniciYetki { KullaniciId = k, YetkiAdi = "Masa Tasima", Okuma = true, Yazma = true });
                DB.EkleYetki(con, new frKullaniciYetki { KullaniciId = k, YetkiAdi = "Z Raporu", Okuma = true });

                // the standard names missing are added denied, the ones there are kept
                var yetkiler = VT.ListYetki(con, k);
                // The two rows given plus nine added rows make 11 distinct names. The second call
                // also returns 11 rows, so the missing names are added once, not again on every
                // read.
                Assert.Equal(11, yetkiler.Select(y => y.YetkiAdi).Distinct().Count());
                Assert.Equal(new[] { "Masa Tasima" }, yetkiler.Where(y => y.Yazma).Select(y => y.YetkiAdi));
                Assert.Equal(11, VT.ListYetki(con, k).Count);

                // YetkiCek fills the static Yetki flags. Across these tests a flag follows Yazma:
                // Z Raporu with only Okuma stays false.
                Assert.True(Yetki.YetkiCek(con, k));
                Assert.True(Yetki.MasaTasima);
                Assert.False(Yetki.ZRaporu);
                Assert.False(Yetki.SatisEkranindaUrunSil);
            }
        }

        [Fact]
        public void AyarDilVeYazicilar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // A new database already holds TekGarson as "0". An unknown key reads as an empty
                // string rather than null.
                Assert.Equal("0", VT.ParamCek(con, "TekGarson"));
                Assert.True(VT.ParamYaz(con, "TekGarson", "1"));
                Assert.Equal("1", VT.ParamCek(con, "TekGarson"));
                Assert.Equal("", VT.ParamCek(con, "Yok"));

                // frDil gets its rows by plain SQL, and SCOPE_IDENTITY returns the new row's id.
                // The broken row inserted next is read below as id dil + 1, which assumes the
                // identity steps by one.
                int dil = con.Query<int>("insert into frDil (CultureCode) values ('en-US') select SCOPE_IDENTITY()").First();
                con.Execute("insert into frDil (CultureCode) values ('xx-bozuk')");
                Kulturde(() =>
                {
                    Assert.True(Ayar.DilAyarla(con, dil));
                    Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
                    Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
                    Assert.Equal("en-US", VT.DilSec(con, dil).CultureCode);
                    // a language with no row is Turkish; an unknown culture code leaves the culture as it was
                    Assert.True(Ayar.DilAyarla(con, 99));
                    Assert.Equal("tr-TR", Thread.CurrentThread.CurrentCulture.Name);
                    Assert.False(Ayar.DilAyarla(con, dil + 1));
                    Assert.Equal("tr-TR", Thread.CurrentThread.CurrentCulture.Name);
                });

                int mutfak = DB.EkleYazici(con, new frYazici { YaziciAdi = "Mutfak" });
                int bar = DB.EkleYazici(con, new frYazici { YaziciAdi = "Bar" });
                Assert.Equal("Bar", Bilgi.Yazici(con, bar).YaziciAdi);
                // YazicilarCek lists only printers with Aktif set, so Bar drops out even though
                // Bilgi.Yazici found it by id just before.
                VT.Exec(con, "update frYazici set Aktif = 0 where Id = " + bar);
                Assert.Equal(new[] { mutfak }, VT.YazicilarCek(con).Select(y => y.Id));
            }
        }

        [Fact]
        public void Kayitlar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int k = Kullanici(con, "Ali", "1", 4);
                // These login machine fields and branch 3 are what the logging calls stamp into
                // their rows: the user id and branch go into frLog, and the PC name and branch go
                // into frKullaniciLog.
                Login.Kullanicim = new frKullanici { Id = k, LocalIp = "10.0.0.5", PcAdi = "KASA1", PcKullanici = "ali" };
                Ayar.SubeId = 3;
                Log.Yzdb(con, new InvalidOperationException("bozuldu"), "Sinif", "Metod", "ayrinti");
                int mobil = Ekle.LogMobil(con, new frLog { Detay = "rapor", Form = "Mobil", Islem = "Z", Tarih = DateTime.Now, FirmaId = 7 });
                // ListLog puts the later row first, so the mobile entry added second is at index 0
                // and the Yzdb entry is at index 1.
                var loglar = VT.ListLog(con);
                Assert.Equal(mobil, loglar[0].Id);
                Assert.Equal(7, loglar[0].FirmaId);
                Assert.Equal(new object[] { "Sinif", "Metod", "ayrinti", k, 3 }, new object[] { loglar[1].Form, loglar[1].Islem, loglar[1].Detay, loglar[1].Kullanici, loglar[1].SubeId });
                Assert.Contains("bozuldu", loglar[1].Exc);

                // The Guid makes the text unique, so Contains cannot match an older line in
                // Log.txt under the application's base directory.
                string yazi = "deneme " + Guid.NewGuid();
                Log.YazTxt(yazi);
                Assert.Contains(yazi, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt")));

                Assert.Equal(1, Ekle.KullaniciLog(con, Islem.Kaydet, "frCari", 42));
                Assert.Equal("Kaydet frCari 42 KASA1 3", con.Query<string>("select concat(Islem, ' ', Tablo, ' ', TabloId, ' ', PcAdi, ' ', SubeId) from frKullaniciLog").Single());
                // With a login that carries only an Id, KullaniciLog returns 0 instead of 1.
                Login.Kullanicim = new frKullanici { Id = k };
                Assert.Equal(0, Ekle.KullaniciLog(con, Islem.Sil, "frCari", 42));

                Assert.True(Ekle.SayfaLog(con, 7, "Raporlar") > 0);
                int tasi = Ekle.MasaTasiLog(con, new frMasaTasiLog { EskiMasaId = 1, YeniMasaId = 2, EskiFisNo = 10, YeniFisNo = 11, Aciklama = "taşındı" });
                // The move is found by its new receipt and new table (11, 2); looking it up by the
                // old pair (10, 1) returns null.
                Assert.Equal(tasi, Bilgi.MasaTasiLog(con, 11, 2).Id);
                Assert.Null(Bilgi.MasaTasiLog(con, 10, 1));
                int gorev = Ekle.Gorev(con, new frGorev { Tip = "Yedek", Aciklama = "gece", Tarih = DateTime.Today, FirmaId = 7 });
                // Passing an existing Id updates that task and returns the same id instead of
                // adding a second row.
                Assert.Equal(gorev, Ekle.Gorev(con, new frGorev { Id = gorev, Tip = "Yedek", Yapildi = true, Tarih = DateTime.Today, YapilisTarihi = DateTime.Now }));
                Assert.True(con.Query<bool>("select Yapildi from frGorev where Id = " + gorev).Single());

                Assert.True(Ekle.Lisans(con, new frLisans { KullaniciId = k, GelenLic = "istek", VerilenLic = "cevap", SKT = DateTime.Today.AddYears(1) }) > 0);
                con.Execute("insert into frLisansKullanici (Kullanici, Parola, Aktif) values (N'bayi', N'p1', 1), (N'eski', N'p2', 0)");
                Assert.Equal("bayi", Bilgi.LisansKullanici(con, "p1").Kullanici);
                // The row for "p2" has Aktif 0, so it is not returned.
                Assert.Null(Bilgi.LisansKullanici(con, "p2"));

                // In a fresh database the Kullanici row gets id 1, which both linked tables point
                // to. Of its two linked databases, only one has Dashboard set.
                con.Execute(@"insert into Kullanici (KullaniciAdi, Sifre, AdSoyad) values (N'tesis', N's1', N'Tesis A')
                              insert into KullaniciIliskiliVeritabani (KullaniciID, Dashboard) values (1, 1), (1, 0)
                              insert into FmPersonel (KullaniciId, KullaniciAdi, Parola, Raporlar, KendisineAtanan, PersonelAdi) values (1, N'per', N's2', 0, 1, N'Per Son')");
                // The padded name " tesis " still matches. The facility user counts one project,
                // the linked row with Dashboard 1. The staff user reports its own PersonelAdi as
                // AdSoyad and its owner's name as KullaniciAdi.
                var tesis = Bilgi.SpsKullanici(con, " tesis ", "s1");
                Assert.Equal(new object[] { "Tesis", 1, true }, new object[] { tesis.Tipi, tesis.ProjeSayisi, tesis.Raporlar });
                var personel = Bilgi.SpsKullanici(con, "per", "s2");
                Assert.Equal(new object[] { "Personel", "Per Son", "tesis", true }, new object[] { personel.Tipi, personel.AdSoyad, personel.KullaniciAdi, personel.KendisineAtanan });
                // "s1" is the facility's password, so it does not open the staff login "per".
                Assert.Null(Bilgi.SpsKullanici(con, "per", "s1"));

                Assert.Equal(1, Bilgi.BaglantiTest(con));
                // BosPort's port gets no listener, so opening fails and BaglantiTest returns 0;
                // the two-second Connect Timeout keeps the failure short.
                Assert.Equal(0, Bilgi.BaglantiTest(new SqlConnection($"Data Source=127.0.0.1,{SqlSunucu.BosPort()};User ID=sa;Password=x;Connect Timeout=2")));
            }
        }

        [Fact]
        public void BakimVeSifirlama()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int k = Kullanici(con, "Ali", "1", 4);
                Login.Kullanicim = new frKullanici { Id = k, LocalIp = "1", PcAdi = "pc", PcKullanici = "u" };
                Ekle.KullaniciLog(con, Islem.Kaydet, "frFis", 1);
                // Sepetle adds a kitchen row to frTabletMutfak, which Bakim is expected to clear
                // along with the user log.
                VT.Sepetle(con, new MutfakFisModel { FisNo = 1, UrunAdi = "Çay", Miktar = 1 });

                // Afterwards frLog is empty, so none of Bakim's own statements logged an error.
                Assert.True(VT.Bakim(con));
                Assert.Equal(0, Say(con, "frKullaniciLog") + Say(con, "frTabletMutfak"));
                Assert.Empty(VT.ListLog(con));
                // an index or a table that does not exist fails as on SQL Server
                VT.Exec(con, "ALTER INDEX [PK_frYok] ON [dbo].[frFis] REBUILD");
                VT.Exec(con, "ALTER INDEX [PK_frFis] ON [dbo].[frYok] REORGANIZE");
                var log = VT.ListLog(con);
                Assert.Equal(2, log.Count);
                Assert.Contains("Cannot find the object \"frYok\"", log[0].Exc);
                Assert.Contains("Cannot find index 'PK_frYok'.", log[1].Exc);

                // only walk-in receipts of the branch in the window go, with their payments
                Satir(con, 1, k);
                // Receipt 2 has a customer (CariId 5) and receipt 3 belongs to branch 2, so both
                // fall outside the deletion.
                Satir(con, 2, k, cariId: 5);
                Satir(con, 3, k, subeId: 2);
                DB.EkleOdeme(con, new frOdeme { FisNo = 1, Tutar = 10, Tarih = DateTime.Now, SubeId = 1 });
                DB.EkleOdeme(con, new frOdeme { FisNo = 2, Tutar = 10, Tarih = DateTime.Now, SubeId = 1 });
                // The window runs from today's midnight to one minute from now, so it covers lines
                // dated now. Receipt 1's payment goes with the receipt, while receipt 2's payment
                // stays.
                Assert.True(VT.FisleriSil(con, DateTime.Today, DateTime.Now.AddMinutes(1), 1));
                Assert.Equal(new[] { 2, 3 }, con.Query<int>("select FisNo from frFis order by FisNo"));
                Assert.Equal(new[] { 2 }, con.Query<int>("select FisNo from frOdeme"));

                // A null exception is accepted. The row it adds makes the frLog count after
                // Sifirla prove that the log table is emptied too.
                Log.Yzdb(con, null, "A", "B", "c");
                Assert.True(VT.Sifirla(con));
                Assert.Equal(0, Say(con, "frFis") + Say(con, "frOdeme") + Say(con, "frLog"));
                // The first line added after Sifirla gets id 1, so the receipt identity starts
                // again, while users are kept.
                Assert.Equal(1, Satir(con, 9, k));
                Assert.Equal("Ali", VT.KullaniciBilgi(con, k).Ad);
            }
        }

        [Fact]
        public void DegerlerBicimlenir()
        {
            Kulturde(() =>
            {
                // Under tr-TR the comma is the decimal separator, yet every result below uses a
                // dot. Fyt rounds to three places (12.3456 → 12.346), Dec to five, Dec2 to two,
                // Dec3 to three, and zero prints as "0".
                Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                Assert.Equal("12.346", Format.Fyt(12.3456m));
                Assert.Equal("1.23457", Format.Dec(1.234567m));
                Assert.Equal("1.23", Format.Dec2(1.234m));
                Assert.Equal("1.235", Format.Dec3(1.2345m));
                Assert.Equal("0", Format.Dec(0m));
                Assert.Equal("1", Format.Bit(true));
                Assert.Equal("0", Format.Bit(false));
                Assert.Equal("OBrien", Format.Yazi("O'Brien"));
                // Str trims, drops apostrophes and wraps the text as N'...'; null gives N''.
                // StrDil capitalises the first letter of each word and lowers the rest.
                Assert.Equal("N'OBrien'", Format.Str(" O'Brien "));
                Assert.Equal("N''", Format.Str(null));
                Assert.Equal("N'Ahmet Yılmaz'", Format.StrDil(" aHMET yılmaz"));
                Assert.Equal("'2026-01-02 03:04:05'", Format.Trh(new DateTime(2026, 1, 2, 3, 4, 5)));
                Assert.Equal("'2026-01-02'", Format.Trh(new DateTime(2026, 1, 2, 3, 4, 5), false));
                // The minimum date becomes an unquoted NULL. Passing false keeps only the date
                // part.
                Assert.Equal("NULL", Format.Trh(DateTime.MinValue));
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Format.Bugun());
                Assert.Equal("Id = 5", "Id = {0}".Frmt(5));
            });
        }

        [Fact]
        public void SayilarGecerliKulturdeOkunur()
        {
            Kulturde(() =>
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                // Numbers are read in the current culture after trimming: "1,5" is 1.5 under tr-TR
                // and "1.5" is 1.5 under en-US.
                Assert.Equal(1.5m, Format.StringToDecimal(" 1,5 "));
                Assert.Equal(42, Format.StringToInt(" 42 "));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(1.5m, Format.StringToDecimal("1.5"));
                // bad, empty, missing and too large all read as 0
                Assert.Equal(0m, Format.StringToDecimal("abc"));
                Assert.Equal(0m, Format.StringToDecimal(""));
                Assert.Equal(0m, Format.StringToDecimal(null));
                Assert.Equal(0, Format.StringToInt("1.5"));
                // "1.5" is not a whole number, and 99999999999 is larger than int.MaxValue, so
                // both read as 0.
                Assert.Equal(0, Format.StringToInt("99999999999"));
            });
        }

        [Fact]
        public void YetkisiOlmayanAdYasakli()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int k = Kullanici(con, "Ali", "1", 4);
                // flags left from another user do not carry over: a name with no row is added denied
                Yetki.MasaTasima = Yetki.ZRaporu = Yetki.KullaniciYonetimi = true;
                Assert.True(Yetki.YetkiCek(con, k));
                Assert.False(Yetki.MasaTasima || Yetki.ZRaporu || Yetki.KullaniciYonetimi);
                Assert.Equal(11, VT.ListYetki(con, k).Count(y => !y.Okuma && !y.Yazma));

                // a granted row, changed in place, is read as changed
                var zRaporu = VT.ListYetki(con, k).Single(y => y.YetkiAdi == "Z Raporu");
                zRaporu.Yazma = true;
                // Saving a row with its existing Id updates it in place and returns the same id.
                // Yazma alone, with Okuma still false, is enough to make ZRaporu true.
                Assert.Equal(zRaporu.Id, DB.EkleYetki(con, zRaporu));
                Assert.True(Yetki.YetkiCek(con, k));
                Assert.True(Yetki.ZRaporu);
                Assert.False(Yetki.MasaTasima);
            }
        }
    }
}
