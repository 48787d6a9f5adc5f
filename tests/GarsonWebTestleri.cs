/*
 * Tests drive the waiters' web app over HTTP against data the library writes straight into the
 * app's database. The first construction seeds a waiter, a hall, a category with a subcategory,
 * two products and one extra, then starts the app; later instances reuse the static ids. Each test
 * that sells adds its own named table, so its lines and receipts stay apart from other tests'.
 * Giris signs in a new client that keeps its session cookie, and Sat posts SepeteEkle the way the
 * page does, returning the ids that assertions then check in the database. Tests that change a
 * setting call the root page so the app reads it, and restore it in finally.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The waiters' web app over HTTP (FastCGI behind nginx), on data made with the library's calls.
    /// </summary>
    [Collection("vt")]
    public class GarsonWebTestleri
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the flag and ids are static: seeding and
        /// starting the app happen only on the first construction, and every later test uses the
        /// same rows.
        /// </summary>
        static bool hazir;
        static int garsonId, salonId, kategoriId, altKategoriId, cayId, kofteId, limonId;
        readonly GarsonWebSunucu web;
        readonly SqlConnection con;

        public GarsonWebTestleri(SqlSunucu sql, GarsonWebSunucu web)
        {
            this.web = web;
            // Opens the database named by the web fixture, so rows written here are the ones the
            // app reads.
            con = sql.Baglanti(web.Veritabani);
            // Matches SubeId = 1 given to every seeded row below.
            Ayar.SubeId = 1;
            if (!hazir)
            {
                garsonId = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1234", YetkiTipi = 4, Aktif = true, SubeId = 1 });
                salonId = DB.EkleSalon(con, new frSalon { Salon = "Bahçe", Tip = 1, SubeId = 1 });
                kategoriId = DB.EkleKategori(con, new frKategori { Kategori = "İçecekler", Aktif = true });
                altKategoriId = DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Sıcak", KategoriId = kategoriId, Aktif = true });
                // Çay sits under the subcategory Sıcak at 5, while Köfte below has only the
                // category; that is why Köfte shows on the category page but not on the
                // subcategory page.
                cayId = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 5, KategoriId = kategoriId, AltKategoriId = altKategoriId, Aktif = true, Pos = true });
                kofteId = DB.EkleUrun(con, new frUrun { UrunAdi = "Köfte", MasaFiyat = 60, KategoriId = kategoriId, Aktif = true, Pos = true });
                // Limon is an extra of Çay priced 1, used by the extra and subcategory tests.
                limonId = DB.EkleUrunIlave(con, new frIlave { UrunId = cayId, IlaveAdi = "Limon", Fiyat = 1 });
                // Started after seeding, on the same database; Baslat returns at once if the app
                // is already running.
                web.Baslat(sql);
                hazir = true;
            }
        }

        /// <summary>
        /// Each call adds a table in the seeded hall and returns its Id; table names differ per
        /// test.
        /// </summary>
        int Masa(string ad) => DB.EkleMasa(con, new frMasa { Masa = ad, SalonId = salonId, SubeId = 1 });

        System.Net.Http.HttpClient Giris()
        {
            var c = web.Istemci();
            // The login reply must carry the seeded waiter's id; the client's cookie container
            // then keeps that session for the posts that follow.
            Assert.Contains("data-garsonid=\"" + garsonId + "\"", c.Post("GarsonLogin", ("parola", "1234")));
            return c;
        }

        // Sells qty of the product to the table as the page does; returns the new line's Id and FisNo.
        (int id, int fisNo) Sat(System.Net.Http.HttpClient c, int masaId, int urunId, decimal mik, int fisNo = 0, bool mutfak = true)
        {
            // The default fisNo 0 is used for a table's first line; passing back the returned
            // FisNo adds to the same receipt. The note "az şekerli" is what the kitchen check
            // later expects.
            var satir = Newtonsoft.Json.Linq.JObject.Parse(c.Post("SepeteEkle", ("fisNo", fisNo), ("garsonId", garsonId), ("urunId", urunId),
                ("masaId", masaId), ("mik", mik), ("aciklama", "az şekerli"), ("tabletMutfakEkle", mutfak)));
            return ((int)satir["Id"], (int)satir["FisNo"]);
        }

        [Fact]
        public void GirisParolaIleListedenVeCikis()
        {
            var c = web.Istemci();
            // A wrong password answers "geribas" and leaves no waiter in the session, as the next
            // line confirms.
            Assert.Equal("\"geribas\"", c.Post("GarsonLogin", ("parola", "yanlis")));
            Assert.Equal("\"geribas\"", c.Post("GarsonSeciliMi"));
            Assert.Contains(">Ali<", c.Post("GarsonList"));
            Assert.Contains("Bahçe", c.Post("GarsonLogin", ("parola", "1234")));
            Assert.Equal(garsonId.ToString(), c.Post("GarsonSeciliMi"));
            Assert.Equal("\"Ali\"", c.Post("GarsonAdiBul", ("garsonId", garsonId)));
            Assert.Contains("data-garsonadi=\"Ali\"", c.Post("LoginControl", ("garsonId", garsonId)));
            c.Post("GarsonLogout");
            Assert.Equal("\"geribas\"", c.Post("GarsonSeciliMi"));
            // from the list a waiter signs in with the password only, and the session then restores
            Assert.Equal("\"geribas\"", c.Post("LoginControl", ("garsonId", garsonId)));
            Assert.Equal("\"geribas\"", c.Post("LoginControl", ("garsonId", garsonId + 1000), ("parola", "1234")));
            Assert.Contains("data-garsonadi=\"Ali\"", c.Post("LoginControl", ("garsonId", garsonId), ("parola", "1234")));
            Assert.Equal(garsonId.ToString(), c.Post("GarsonSeciliMi"));
        }

        [Fact]
        public void SalonlarVeMasalarTutarlariyla()
        {
            int masaId = Masa("S1");
            var c = Giris();
            Assert.Equal(salonId.ToString(), c.Post("SalonTekMi"));
            Assert.Equal(garsonId.ToString(), c.Post("GarsonTekMi"));
            Sat(c, masaId, kofteId, 2);
            string masalar = c.Post("SalonSec", ("salonId", salonId), ("garsonAdi", "Ali"), ("garsonId", garsonId));
            // Two Köfte at 60 give the table's amount 120.00 under its name.
            Assert.Contains("S1<br />120.00", masalar);
        }

        [Fact]
        public void MasaninSiparisi()
        {
            int masaId = Masa("S2");
            var c = Giris();
            var (_, fisNo) = Sat(c, masaId, kofteId, 1);
            Sat(c, masaId, cayId, 3, fisNo);
            Assert.Equal("\"ok\"", c.Post("MasaSecKontrol", ("fisNo", fisNo), ("garsonId", garsonId)));
            // _fisNo is sent as 0, yet the page must answer with the table's existing receipt
            // number.
            string satis = c.Post("MasaSec", ("_fisNo", 0), ("garsonAdi", "Ali"), ("salonAdi", "Bahçe"), ("salonId", salonId),
                ("masaAdi", "S2"), ("garsonId", garsonId), ("masaId", masaId));
            Assert.Contains("data-fisno=\"" + fisNo + "\"", satis);
            Assert.Contains("Köfte", satis);
            // Three Çay at 5 make 15, plus one Köfte at 60 gives 75.00.
            Assert.Contains("<td class=\"sag\">3</td>", satis);
            Assert.Contains("75.00", satis);
        }

        [Fact]
        public void KategorilerAltKategorilerVeUrunler()
        {
            var c = Giris();
            Assert.Contains("İçecekler", c.Post("KategSec", ("_fisNo", 0), ("masaId", 0), ("garsonAdi", "Ali"), ("salonAdi", "Bahçe"),
                ("masaAdi", ""), ("garsonId", garsonId), ("salonId", salonId)));
            string kategori = c.Post("UrunSec", ("_fisNo", 0), ("masaId", 0), ("kategId", kategoriId), ("salonAdi", "Bahçe"), ("salonId", salonId),
                ("garsonId", garsonId), ("masaAdi", ""), ("kategoriAdi", "İçecekler"), ("garsonAdi", "Ali"));
            Assert.Contains("Sıcak", kategori);
            Assert.Contains("Köfte", kategori);
            string alt = c.Post("UrunSecAltKateg", ("_fisNo", 0), ("masaId", 0), ("kategId", altKategoriId), ("salonAdi", "Bahçe"), ("salonId", salonId),
                ("garsonId", garsonId), ("masaAdi", ""), ("kategoriAdi", "Sıcak"), ("garsonAdi", "Ali"));
            Assert.Contains("Çay", alt);
            Assert.Contains("Limon", alt);
            Assert.DoesNotContain("Köfte", alt);
        }

        [Fact]
        public void UrunEklenirMutfakSatiriYazilir()
        {
            int masaId = Masa("S3");
            var c = Giris();
            var (id, fisNo) = Sat(c, masaId, kofteId, 2);
            var satir = VT.FisIdToFis(con, id);
            // The sale price comes from MasaFiyat: 60 for Köfte, quantity 2.
            Assert.Equal((fisNo, masaId, 2m, 60m), (satir.FisNo, satir.MasaId, satir.Miktar, satir.SatisFiyat));
            var mutfak = con.Query("select UrunAdi, Miktar, Aciklama, FisNo from frTabletMutfak where FisId = @id", new { id }).Single();
            Assert.Equal(("Köfte", 2m, "az şekerli", fisNo), ((string)mutfak.UrunAdi, (decimal)mutfak.Miktar, (string)mutfak.Aciklama, (int)mutfak.FisNo));
        }

        [Fact]
        public void IlavelerSatiraVeMutfagaEklenir()
        {
            int masaId = Masa("S4");
            var c = Giris();
            // mutfak false, so no kitchen row is written with the sale, as the next line checks.
            var (id, _) = Sat(c, masaId, cayId, 1, mutfak: false);
            Assert.Equal(0, VT.Say(con, "select count(Id) from frTabletMutfak where FisId = " + id));
            // Extras go as "ilaveId_urunId," with a trailing comma, for the line given by fisId.
            Assert.Equal("true", c.Post("FiseIlaveEkle", ("receiptIds", limonId + "_" + cayId + ","), ("fisId", id)));
            Assert.Equal(limonId, VT.FisIlaveBilgi(con, id).Single().IlaveId);
            // Adding the extra writes a kitchen row for the line, named product plus extra, even
            // though the sale itself wrote none.
            Assert.Equal("Çay - Limon", con.Query<string>("select UrunAdi from frTabletMutfak where FisId = @id", new { id }).Single());
        }

        [Fact]
        public void MutfagaGonderilir()
        {
            int masaId = Masa("S5");
            var c = Giris();
            var (id, fisNo) = Sat(c, masaId, kofteId, 1);
            // The kitchen row exists but is not approved until MutfakYaz; afterwards it counts
            // once.
            Assert.Equal(0, VT.Say(con, "select count(Id) from frTabletMutfak where Onaylandi = 1 and FisNo = " + fisNo));
            Assert.Equal("1", c.Post("MutfakYaz"));
            Assert.Equal(1, VT.Say(con, "select count(Id) from frTabletMutfak where Onaylandi = 1 and FisNo = " + fisNo));
        }

        [Fact]
        public void AdisyonYazdirilirMasaKilitlenir()
        {
            int masaId = Masa("S6");
            VT.ParamYaz(con, "AdisyondaMasaKilitle", "1");
            try
            {
                var c = Giris();
                c.GetAsync("").Wait(); // the page reads the settings again
                var (_, fisNo) = Sat(c, masaId, kofteId, 1);
                Assert.Equal("\"Adisyon Yazdırıldı, Masa Kilitlendi\"", c.Post("AdisyonYaz"));
                // The bill is queued as a frTabletAdisyon row still marked unprinted.
                Assert.Equal(1, VT.Say(con, "select count(Id) from frTabletAdisyon where Yazdirildi = 0 and FisNo = " + fisNo));
                Assert.True(Bilgi.Masa(con, masaId).Kilitli);
            }
            finally
            {
                VT.ParamYaz(con, "AdisyondaMasaKilitle", "0");
                // A fresh client's request makes the shared app read the restored setting for the
                // tests after this one.
                web.Istemci().GetAsync("").Wait();
            }
        }

        [Fact]
        public void GarsonunMasasinaKuverEklenir()
        {
            int masaId = Masa("S11");
            // A product named KUVER, with no price, is what the cover line is written under.
            DB.EkleUrun(con, new frUrun { UrunAdi = "KUVER", KategoriId = kategoriId, Aktif = true });
            VT.ParamYaz(con, "KuverYuzde", "10");
            try
            {
                var c = Giris();
                c.GetAsync("").Wait();
                var (_, fisNo) = Sat(c, masaId, kofteId, 2);
                var kuver = con.Query<frFis>("select * from frFis where Aciklama like 'KUVER%' and FisNo = @fisNo", new { fisNo }).Single();
                // 10 percent of 2 × 60 = 120 gives 12, and the cover line carries the waiter who
                // sold.
                Assert.Equal((12m, garsonId), (kuver.SatisFiyat, kuver.GarsonId));
            }
            finally
            {
                VT.ParamYaz(con, "KuverYuzde", "0");
                web.Istemci().GetAsync("").Wait();
            }
        }

        [Fact]
        public void YazdirilmamisSatirSilinirYazdirilmisSilinmez()
        {
            int masaId = Masa("S7");
            var c = Giris();
            var (id, fisNo) = Sat(c, masaId, kofteId, 1);
            var (yazdirilan, _) = Sat(c, masaId, cayId, 1, fisNo);
            // Marks the Çay line printed directly in the database.
            VT.Exec(con, "update frFis set Yazdirildi = 1 where Id = " + yazdirilan);
            // The unprinted Köfte line is deleted together with its kitchen row.
            Assert.Equal("\"OK\"", c.Post("SilSiparis", ("fisId", id)));
            Assert.Null(VT.FisIdToFis(con, id));
            Assert.Equal(0, VT.Say(con, "select count(Id) from frTabletMutfak where FisId = " + id));
            // The printed line is refused with a message containing "silinemez" and stays in
            // place.
            Assert.Contains("silinemez", c.Post("SilSiparis", ("fisId", yazdirilan)));
            Assert.NotNull(VT.FisIdToFis(con, yazdirilan));
        }

        [Fact]
        public void MasaTasinirOdenmisFisTasinmaz()
        {
            int eski = Masa("S8"), yeni = Masa("S9"), ucuncu = Masa("S10");
            var c = Giris();
            var (id, fisNo) = Sat(c, eski, kofteId, 1);
            // The move targets list the hall's other tables and leaves out the current one.
            var hedefler = Newtonsoft.Json.Linq.JArray.Parse(c.Post("MasalariCek", ("salonId", salonId), ("suankiMasaId", eski)));
            Assert.Contains(hedefler, m => (int)m["Id"] == yeni);
            Assert.DoesNotContain(hedefler, m => (int)m["Id"] == eski);
            // The target table reads empty before the move and occupied after it.
            Assert.Equal("false", c.Post("MasaDoluMu", ("eskiSalon", salonId), ("yeniSalon", salonId), ("ym", yeni)));
            Assert.Equal("true", c.Post("MasaTasi", ("eskiSalon", salonId), ("yeniSalon", salonId), ("em", eski), ("ym", yeni)));
            var tasinan = VT.FisIdToFis(con, id);
            Assert.Equal(yeni, tasinan.MasaId);
            Assert.Equal("true", c.Post("MasaDoluMu", ("eskiSalon", salonId), ("yeniSalon", salonId), ("ym", yeni)));

            // A payment of 10 against 60 leaves the receipt open, yet moving it to the third table
            // is refused and the line stays on the second table.
            DB.EkleOdeme(con, new frOdeme { FisNo = tasinan.FisNo, Tutar = 10, Tarih = DateTime.Now, SubeId = 1 }); // part paid, still open
            Assert.Equal("false", c.Post("MasaTasi", ("eskiSalon", salonId), ("yeniSalon", salonId), ("em", yeni), ("ym", ucuncu)));
            Assert.Equal(yeni, VT.FisIdToFis(con, id).MasaId);
        }
    }
}
