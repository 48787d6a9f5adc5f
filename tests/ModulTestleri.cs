// Issue 19, jobs 1-8: fitness members, hotel bonus, caller ID, SMS log, salesmen, QR and Omni orders,
// the online menu, the mobile app's firms; then the rules they rest on (sessions used up, a route's order).
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test here runs against the shared SqlSunucu fixture of the "vt" collection, but each
    /// one calls YeniVeritabani for a database of its own, so no rows pass from one test to
    /// another. Tests in one collection run one after another, and that matters because the
    /// constructor sets static Ayar and Login values.
    /// </summary>
    [Collection("vt")]
    public class ModulTestleri
    {
        /// <summary>
        /// The shared server fixture: it hands out a new database per test, and Hatalar reads its
        /// Gunluk text.
        /// </summary>
        readonly SqlSunucu sunucu;
        /// <summary>
        /// xUnit builds a new instance for each test, so the static branch and current user are set
        /// again before each one; the library calls below read them.
        /// </summary>
        public ModulTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            Login.Kullanicim = new frKullanici { Id = 1, Ad = "Ali" };
        }

        // this database's error rows and the stand-in's log lines about it (the log is shared by the run)
        string Hatalar(SqlConnection con) => string.Join("\n", con.Query<string>("select Exc from frLog")
            .Concat(con.Query<string>("select [Log] from azLog")).Concat(sunucu.Gunluk.Split('\n').Where(l => l.Contains(con.Database))));

        /// <summary>
        /// Tutar is ten per session, so a package of ten is charged 100. IslemTipiId 1 adds
        /// sessions and 2 uses them, as the sums in the fitness tests show. It returns the new
        /// row's Id.
        /// </summary>
        int Hareket(SqlConnection con, int uye, int miktar, int islemTipi) =>
            Ekle.FitnessHareket(con, new frFitnessHareket { FitnessCariId = uye, Miktar = miktar, Tutar = 10 * miktar, IslemTipiId = islemTipi, KasiyerId = 1, OdemeTipiId = 1 });

        [Fact]
        public void FitnessUyesiVeSeanslari()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // A positive Id means the row was written; if not, the assertion message carries
                // whatever Hatalar collected.
                int uye = Ekle.FitnessCari(con, new frFitnessCari { Ad = "Ayşe", Barkod = "F100" });
                Assert.True(uye > 0, Hatalar(con));
                Assert.True(Hareket(con, uye, 10, 1) > 0, Hatalar(con)); // a package of ten sessions
                Assert.True(Hareket(con, uye, 1, 2) > 0);                // one session used

                var kart = Bilgi.FitnessCari(con, uye);
                // Aktif and KayitTarihi were not set on the new object, yet they come back as true
                // and today.
                Assert.Equal(new object[] { "Ayşe", "F100", true, DateTime.Today }, new object[] { kart.Ad, kart.Barkod, kart.Aktif, kart.KayitTarihi.Date });
                Assert.Equal(uye, Bilgi.FitnessCariByBarkod(con, "F100").Id);
                // Remaining sessions are loaded minus used: 10 - 1 = 9.
                Assert.Equal(9, Bilgi.FitnessCariKalanHak(con, uye));
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void OtelBonusuYazilirVeOnaylanir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // A new record, with no Id on the object.
                int id = Ekle.OtelBonus(con, new frOtelBonus { SubeId = 1, KonakTarih = DateTime.Today, Miktar = 2, OdaId = 101, UrunId = 5, MasaId = 3, FisNo = 7 });
                Assert.True(id > 0, Hatalar(con));
                var b = con.Query<frOtelBonus>("select * from frOtelBonus where Id = @id", new { id }).Single();
                // Aktif comes back true and Onaylandi false although neither was set.
                Assert.Equal(new object[] { true, DateTime.Today, 2, 101, 5, false, 3, 7 }, new object[] { b.Aktif, b.KonakTarih, b.Miktar, b.OdaId, b.UrunId, b.Onaylandi, b.MasaId, b.FisNo });

                // The object read back keeps its Id, so saving it again updates that row and
                // returns the same Id instead of adding one.
                b.Onaylandi = true; b.OnayTarih = DateTime.Now; b.GarsonId = 4;
                Assert.Equal(id, Ekle.OtelBonus(con, b));
                b = con.Query<frOtelBonus>("select * from frOtelBonus where Id = @id", new { id }).Single();
                Assert.Equal(new object[] { true, 4, DateTime.Today }, new object[] { b.Onaylandi, b.GarsonId, b.OnayTarih.Date });
            }
        }

        [Fact]
        public void ArayanNumaralarListelenir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // Gsm1 is the same number as the first call below, and that is how the call is
                // tied to this account.
                int cari = DB.EkleCari(con, new frCari { Ad = "Veli", Gsm1 = "5551112233", Aktif = true });
                int tanidik = DB.EkleCallerLog(con, new frCallerLog { Tarih = DateTime.Now, Telefon = "5551112233" });
                int yabanci = DB.EkleCallerLog(con, new frCallerLog { Tarih = DateTime.Now, Telefon = "5559990000" });
                // Two days back at noon: outside today's list but inside the three-day range used
                // below.
                DB.EkleCallerLog(con, new frCallerLog { Tarih = DateTime.Today.AddDays(-2).AddHours(12), Telefon = "5559990000" });
                Assert.True(cari > 0 && yabanci > tanidik && tanidik > 0, Hatalar(con));

                // Sorted by Id so that the known caller, written first, comes first.
                var bugun = VT.ListCallerLog(con, DateTime.Today).OrderBy(c => c.Id).ToList();
                // The matched call carries the account's Id and name; the unknown number gets
                // CariId 0 and the name TANIMSIZ.
                Assert.Equal(new[] { $"{tanidik} {cari} Veli 5551112233", $"{yabanci} 0 TANIMSIZ 5559990000" },
                    bugun.Select(c => $"{c.Id} {c.CariId} {c.MusteriAdi} {c.Telefon}"));
                // 3 = the two calls of today plus the one from two days back.
                Assert.Equal(3, VT.ListCagriListesi(con, DateTime.Today.AddDays(-3), DateTime.Today).Count);
                // 2 counts only today's calls; the call from two days back is left out.
                Assert.Equal(2, VT.CagriSorServis(con));
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void SmsKayitlariListelenir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int cari = DB.EkleCari(con, new frCari { Ad = "Veli", Gsm1 = "5551112233", Aktif = true });
                // The message holds single quotes, and the list reads it back without them.
                int id = EU.SmsLog(con, new frSmsLog { Tarih = DateTime.Now, CariId = cari, Telefon = "5551112233", Mesaj = "Borcunuz: 'yok'", Iletildi = true, KullaniciId = 1, SmsKimlik = "k1", Tipi = "Bakiye" });
                // Five days old: still in the account's full log, but outside today's sent list.
                EU.SmsLog(con, new frSmsLog { Tarih = DateTime.Today.AddDays(-5), CariId = cari, Telefon = "5551112233", Mesaj = "Eski" });
                Assert.True(id > 0, Hatalar(con));

                var sms = VT.ListSmsLog(con, cari);
                Assert.Equal(new[] { "Eski", "Borcunuz: yok" }, sms.Select(s => s.Mesaj)); // newest Id first, quotes dropped
                // sms[1] is the first row written, because the list runs from the newest Id.
                Assert.Equal(new object[] { true, "k1", "Bakiye" }, new object[] { sms[1].Iletildi, sms[1].SmsKimlik, sms[1].Tipi });
                // Bounds of today to today leave out the five-day-old message, so Single holds.
                var giden = VT.ListGonderilenSms(con, DateTime.Today, DateTime.Today).Single();
                Assert.Equal(new object[] { "Veli", "5551112233", "Borcunuz: yok" }, new object[] { giden.Cari, giden.Telefon, giden.Mesaj });

                // VatanSmsAyarCek takes no connection: it returns the four Ayar values set here.
                Ayar.SmsVatanKullaniciAdi = "kul"; Ayar.SmsVatanMusteriNo = "42"; Ayar.SmsVatanOrjinator = "BASLIK"; Ayar.SmsVatanSifre = "s";
                var v = VT.VatanSmsAyarCek();
                Assert.Equal(new[] { "kul", "42", "BASLIK", "s" }, new[] { v.KullaniciAdi, v.MusteriNo, v.Orjinator, v.Sifre });
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void PlasiyerServisleriVeSiralari()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int servis = DB.EklePlasiyerServis(con, new frPlasiyerServis { Servis = "Kuzey" });
                Assert.True(servis > 0, Hatalar(con));
                // Aktif was not set, yet the service reads back as active.
                Assert.Equal(new object[] { "Kuzey", true }, new object[] { VT.PlasiyerServisBilgi(con, servis).Servis, VT.PlasiyerServisBilgi(con, servis).Aktif });
                Assert.Equal(new[] { servis }, VT.ListPlasiyerServis(con).Select(s => s.Id));
                // ListServis and ListPlasiyerServis both show the one active service here.
                Assert.Equal(new[] { servis }, VT.ListServis(con).Select(s => s.Id));

                int cari = DB.EkleCari(con, new frCari { Ad = "Market", Aktif = true });
                // A user with YetkiTipi 6 is listed as a salesman by PlasiyerSiralar, as the
                // PlasiyerSirasi test shows.
                int plasiyer = DB.EkleKullanici(con, new frKullanici { Ad = "Plasiyer", Parola = "1", Aktif = true, SubeId = 1, YetkiTipi = 6 });
                Assert.Equal(1, DB.EklePlasiyerSira(con, plasiyer, cari, 0, false, false));
                // The same salesman and account again: it also returns 1, and it changes the
                // existing row to order 3 and chosen instead of adding one.
                Assert.Equal(1, DB.EklePlasiyerSira(con, plasiyer, cari, 3, true, true));
                // Single proves that the pair has only one row after both calls.
                var sira = VT.PlasiyerSiralar(con, cari).Single();
                Assert.Equal(new object[] { plasiyer, "Plasiyer", 3, true }, new object[] { sira.PlasiyerId, sira.PlasiyerAdi, sira.SiraNo, sira.Secili });
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void DisaridanGelenSiparisler()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int qr = Ekle.QRSiparis(con, new frQRSiparis { MasaId = 3, UrunId = 5, Miktar = 2, Aciklama = "acı", Tarih = DateTime.Now });
                Assert.True(qr > 0, Hatalar(con));
                var s = con.Query<frQRSiparis>("select * from frQrSiparis where Id = @qr", new { qr }).Single();
                // A new QR order starts neither approved nor withdrawn.
                Assert.Equal(new object[] { 3, 5, 2, "acı", false, false }, new object[] { s.MasaId, s.UrunId, s.Miktar, s.Aciklama, s.Onaylandi, s.Vazgecildi });

                int omni = Ekle.OmniSatis(con, new frOmniSatis { FisNo = 70, document_number = 12, long_id = "uzun-1", shift_document_number = 4, short_id = "k1" });
                Assert.True(omni > 0, Hatalar(con));
                // Bilgi.OmniSatis looks up by receipt number (70), not by the row's Id.
                var o = Bilgi.OmniSatis(con, 70);
                Assert.Equal(new object[] { omni, 12, "uzun-1", 4, "k1" }, new object[] { o.Id, o.document_number, o.long_id, o.shift_document_number, o.short_id });
                o.document_number = 13;
                // Saving the read object updates by its Id and returns that Id.
                Assert.Equal(omni, Ekle.OmniSatis(con, o));
                Assert.Equal(13, Bilgi.OmniSatis(con, 70).document_number);
                // A receipt number with no row gives null.
                Assert.Null(Bilgi.OmniSatis(con, 71));

                // Takes loose fields instead of an object and returns the new row's Id.
                int talep = Ekle.MobilDemoTalep(con, "Ayşe Kaya", "Kafe", "a@k.az", "5550001122");
                Assert.True(talep > 0);
                Assert.Equal("Kafe", con.Query<string>("select FirmaAdi from wbDemoTalebi where Id = @talep", new { talep }).Single());
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void OnlineMenu()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // the online menu's firms have no writer in the library: the row is made here
                int firma = con.Query<int>("insert into azFirma (FirmaAdi, Kullanici, Parola, Subdomain, Aktif, Modul) values ('Kafe', 'k', 'p', 'kafe', 1, 2) select SCOPE_IDENTITY()").Single();
                Assert.Equal("kafe", Bilgi.AzFirma(con, firma).Subdomain);

                // The EpId values set here are the keys that the Bilgi lookups below search by.
                int azMasa = Ekle.AzMasa(con, new azMasa { FirmaId = firma, Masa = "Masa 1", Salon = "Bahçe", EpId = 4 });
                int azKtg = Ekle.AzKategori(con, new azKategori { Kategori = "Tatlılar", FirmaId = firma, SiraNo = 1, EpId = 9 });
                int azUrun = Ekle.AzUrun(con, new azUrun { UrunAdi = "Baklava", Fiyat = "5", KategoriId = azKtg, FirmaId = firma, EpId = 11 });
                Assert.True(azMasa > 0 && azKtg > 0 && azUrun > 0, Hatalar(con));
                // the menu service's categories (mnKategori) have no writer in the library either
                int mnKtg = con.Query<int>("insert into mnKategori (Kategori, FirmaId, SiraNo, EpId) values ('Tatlılar', @firma, 1, 9) select SCOPE_IDENTITY()", new { firma }).Single();
                // The category is found by EpId 9 within the firm, not by its own Id.
                var ktg = Bilgi.MnKategori(con, 9, firma);
                Assert.Equal(new object[] { mnKtg, "Tatlılar" }, new object[] { ktg.Id, ktg.Kategori });
                var u = Bilgi.AzUrun(con, 11, firma);
                Assert.Equal(new object[] { azUrun, "Baklava", "5", azKtg }, new object[] { u.Id, u.UrunAdi, u.Fiyat, u.KategoriId });
                // The same EpId under another firm finds nothing, so the lookup is bound to the
                // firm.
                Assert.Null(Bilgi.AzUrun(con, 11, firma + 1));

                // what the menu is made from: the branch's tables and its POS products
                int salon = DB.EkleSalon(con, new frSalon { Salon = "Salon 1", Tip = 1, SubeId = 1 });
                int masa = DB.EkleMasa(con, new frMasa { Masa = "Masa 1", SalonId = salon, SubeId = 1, Aktif = true });
                // Each table is listed with its salon's name.
                Assert.Equal(new[] { $"{masa} Salon 1" }, VT.ListMasaForAz(con).Select(m => $"{m.Id} {m.SalonAdi}"));
                Assert.Equal(new[] { masa }, VT.ListMasaForMn(con).Select(m => m.Id));
                // The product below has HizliMenuId 1, which is this row, the first in a fresh
                // table.
                con.Execute("insert into frHizliMenu (HizliMenu, SiraNo, Aktif) values ('Sıcak', 1, 1)"); // no writer in the library either
                int kategori = DB.EkleKategori(con, new frKategori { Kategori = "İçki", Aktif = true });
                int cay = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 2.5m, TezgahFiyat = 2, KategoriId = kategori, Aktif = true, Pos = true, HizliMenuId = 1 });
                DB.EkleBarkod(con, new frBarkod { UrunId = cay, Barkod = "869001" });
                // Products are listed by their POS category.
                Assert.Equal(new[] { "Çay" }, VT.ListAzUrunByKategId(con, kategori).Select(x => x.UrunAdi));
                Assert.Equal(new[] { "Sıcak" }, VT.HizliMenuKategDoldur(con).Select(h => h.HizliMenu));
                var barkod = VT.ListMobilBarkod(con).Single();
                // AramaMetni is the product name, a space and the barcode; the price given is the
                // counter price 2, not the table price 2.5.
                Assert.Equal(new object[] { "869001", 2m, "Çay 869001" }, new object[] { barkod.Barkod, barkod.TezgahFiyat, barkod.AramaMetni });

                // the menu entries a user may open
                Assert.True(VT.MenuTamamla(con, "Raporlar", 1));
                // The same entry for the same user again still returns true, but the Single below
                // shows that no second row was added.
                Assert.True(VT.MenuTamamla(con, "Raporlar", 1));
                Assert.True(VT.MenuTamamla(con, "Stok", 2));
                var menu = VT.ListMenu(con, 1).Single();
                Assert.Equal(new object[] { "Raporlar", 1, true }, new object[] { menu.Menu, menu.UserId, menu.Durum });
                menu.Durum = false;
                // An existing Id makes EkleMenu update that row and return its Id.
                Assert.Equal(menu.Id, DB.EkleMenu(con, menu));
                Assert.False(VT.ListMenu(con, 1).Single().Durum);
                // User 2 sees only their own entry.
                Assert.Equal(new[] { "Stok" }, VT.ListMenu(con, 2).Select(m => m.Menu));
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void MobilFirmalarVeBildirimleri()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                var yeni = new frApiFirma { FirmaAdi = "Kafe", SqlData = "kafe_db", Gsm = "5550001122", Email = "a@k.az", Parola = "p1", SubeId = 1 };
                int firma = Ekle.ApiFirma(con, yeni);
                Assert.True(firma > 0, Hatalar(con));
                Assert.Equal(0, Ekle.ApiFirma(con, yeni)); // one firm per database

                // Looked up by the firm's database name.
                Assert.Equal(firma, Bilgi.ApiFirma(con, "kafe_db").Id);
                // Looked up by phone and password, and on the next line by e-mail and password.
                Assert.Equal(firma, Bilgi.ApiFirma(con, "5550001122", "p1").Id);
                var f = Bilgi.ApiFirma(con, "a@k.az", "p1");
                // VeriAl and GecmisGunSayisi were not set, yet they come back as true and 3;
                // strSonGuncelleme begins with today's date as dd.MM.yyyy.
                Assert.Equal(new object[] { firma, true, 3, DateTime.Now.ToString("dd.MM.yyyy") }, new object[] { f.Id, f.VeriAl, f.GecmisGunSayisi, f.strSonGuncelleme.Substring(0, 10) });
                // A wrong password gives null, not an error.
                Assert.Null(Bilgi.ApiFirma(con, "a@k.az", "yanlış"));
                Assert.Equal("Kafe", Bilgi.ApiFirma(con, firma).FirmaAdi);

                // The push token is stored against the firm's Id.
                Assert.True(Ekle.ApiPushBildirim(con, new frApiPushBildirim { FirmaId = firma, ExpoId = "ExponentPushToken[x]" }) > 0, Hatalar(con));
                Assert.Equal("ExponentPushToken[x]", con.Query<string>("select ExpoId from frApiPushBildirim where FirmaId = @firma", new { firma }).Single());
                Assert.Equal("", Hatalar(con));
            }
        }

        // The rules: sessions used up, a route's order, and records switched off.

        [Fact]
        public void FitnessHaklariTukenir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int uye = Ekle.FitnessCari(con, new frFitnessCari { Ad = "Can", Barkod = "F200" });
                // Two packages, 2 + 3 sessions.
                Hareket(con, uye, 2, 1);
                Hareket(con, uye, 3, 1);
                Assert.Equal(5, Bilgi.FitnessCariKalanHak(con, uye)); // packages add up before any use
                Hareket(con, uye, 1, 2);
                // 5 - 1 - 4 = 0 sessions left.
                int son = Hareket(con, uye, 4, 2);
                Assert.Equal(0, Bilgi.FitnessCariKalanHak(con, uye));
                // Passing the last use's Id updates that row and returns the same Id; Miktar 6
                // replaces 4, so 5 - 1 - 6 = -2.
                Assert.Equal(son, Ekle.FitnessHareket(con, new frFitnessHareket { Id = son, FitnessCariId = uye, Miktar = 6, IslemTipiId = 2, Tarih = DateTime.Now }));
                Assert.Equal(-2, Bilgi.FitnessCariKalanHak(con, uye)); // overdrawn, not clipped
                // A member with no movements gets 0, not null or an error.
                Assert.Equal(0, Bilgi.FitnessCariKalanHak(con, uye + 1));

                // a member switched off keeps his card but is no longer found by barcode
                Assert.Equal(uye, Ekle.FitnessCari(con, new frFitnessCari { Id = uye, Ad = "Can", Barkod = "F200", Aktif = false }));
                Assert.Null(Bilgi.FitnessCariByBarkod(con, "F200"));
                Assert.False(Bilgi.FitnessCari(con, uye).Aktif);
            }
        }

        [Fact]
        public void PlasiyerSirasi()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int cari = DB.EkleCari(con, new frCari { Ad = "Market", Aktif = true });
                int ali = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1", Aktif = true, SubeId = 1, YetkiTipi = 6 });
                int veli = DB.EkleKullanici(con, new frKullanici { Ad = "Veli", Parola = "1", Aktif = true, SubeId = 1, YetkiTipi = 6 });
                DB.EkleKullanici(con, new frKullanici { Ad = "Kasiyer", Parola = "1", Aktif = true, SubeId = 1, YetkiTipi = 2 });
                DB.EkleKullanici(con, new frKullanici { Ad = "Eski", Parola = "1", Aktif = false, SubeId = 1, YetkiTipi = 6 });
                // Sorted by PlasiyerId so the string keeps a fixed order; each salesman shows as
                // name:order:chosen.
                string Siralar() => string.Join(",", VT.PlasiyerSiralar(con, cari).OrderBy(s => s.PlasiyerId).Select(s => $"{s.PlasiyerAdi}:{s.SiraNo}:{s.Secili}"));

                Assert.Equal("Ali:0:False,Veli:0:False", Siralar()); // active salesmen only, none chosen yet
                DB.EklePlasiyerSira(con, ali, cari, 0, false, false);
                DB.EklePlasiyerSira(con, ali, cari, 0, false, false); // added once
                // The second salesman is added at order 2, passing true for both flags.
                DB.EklePlasiyerSira(con, veli, cari, 2, true, true);
                // A stored row makes a salesman show as chosen even when it was added with both
                // flags false.
                Assert.Equal("Ali:0:True,Veli:2:True", Siralar());
                // Same pair again: the order changes to 5 in place.
                DB.EklePlasiyerSira(con, ali, cari, 5, true, true);
                Assert.Equal(1, con.Query<int>("select count(*) from frPlasiyerSira where PlasiyerId = @ali", new { ali }).Single());
                DB.EklePlasiyerSira(con, veli, cari, 0, false, true); // unchosen: taken off the route
                Assert.Equal("Ali:5:True,Veli:0:False", Siralar());

                // a service switched off leaves the lists but can still be read
                int servis = DB.EklePlasiyerServis(con, new frPlasiyerServis { Servis = "Kuzey" });
                // With the Id, the service is renamed and switched off, and the same Id is
                // returned.
                Assert.Equal(servis, DB.EklePlasiyerServis(con, new frPlasiyerServis { Id = servis, Servis = "Güney", Aktif = false }));
                Assert.Empty(VT.ListServis(con));
                Assert.Empty(VT.ListPlasiyerServis(con));
                // Unlike the lists, the single read also finds a service that is switched off.
                Assert.Equal("Güney", VT.PlasiyerServisBilgi(con, servis).Servis);
                Assert.Equal("", Hatalar(con));
            }
        }

        [Fact]
        public void KapatilanCagriListedenCikar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // An account with an empty name but an address, reached by the caller's number.
                int cari = DB.EkleCari(con, new frCari { Ad = "", Adres = "Nizami 5", Gsm1 = "5551112233", Aktif = true });
                int arama = DB.EkleCallerLog(con, new frCallerLog { Tarih = DateTime.Now, Telefon = "5551112233" });
                Assert.Equal("Nizami 5", VT.ListCallerLog(con, DateTime.Today).Single().MusteriAdi); // a nameless account by its address
                // The range list gives the empty name itself, not the address.
                Assert.Equal("", VT.ListCagriListesi(con, DateTime.Today, DateTime.Today).Single().MusteriAdi);

                // Given an existing Id with Aktif false, the call switches the call off and
                // returns 1 here, not a new Id.
                Assert.Equal(1, DB.EkleCallerLog(con, new frCallerLog { Id = arama, Aktif = false }));
                Assert.Empty(VT.ListCallerLog(con, DateTime.Today));
                Assert.Empty(VT.ListCagriListesi(con, DateTime.Today, DateTime.Today));
                Assert.Equal(1, VT.CagriSorServis(con)); // the day's count keeps it
                Assert.Equal("", Hatalar(con));
            }
        }
    }
}
