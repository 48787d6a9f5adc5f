// Issue 10, jobs 1-6: the catalogue (categories, products, barcodes, extras, units, VAT, shelves,
// depots, pictures, nutrition facts); then the rules they rest on: code generation, price by level.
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
    /// Tests in the same collection run one after another, because the constructor changes static
    /// settings that the library reads.
    /// </summary>
    [Collection("vt")]
    public class KatalogTestleri
    {
        readonly SqlSunucu sunucu;
        public KatalogTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            // Branch 1 is the branch that reads filter on, until a test changes it; cost
            // calculation is off and the cover percentage is 0.
            Ayar.SubeId = 1;
            Ayar.MaliyetHesapla = false;
            Ayar.KuverYuzde = 0;
            // A logged-in user with no YetkiTipi set; KategDoldur filters by this user (see the
            // YetkiTipi 4 case).
            Login.Kullanicim = new frKullanici { Ad = "Kasiyer" };
        }

        /// <summary>
        /// Ids filled by Kur; they are valid only for the database of the current test.
        /// </summary>
        int adet, kg, icki, sicak, cay, kek;

        // Two units, a category with a subcategory, tea (Tipi 1, code 101) and cake (by weight, Tipi 2).
        SqlConnection Kur()
        {
            var con = sunucu.YeniVeritabani();
            // Units Ad and Kg; Ad is the unit the tests' product lists show for tea.
            adet = DB.EkleBirim(con, new frBirim { Birim = "Ad" });
            kg = DB.EkleBirim(con, new frBirim { Birim = "Kg" });
            icki = DB.EkleKategori(con, new frKategori { Kategori = "İçki", Renk = "Mavi" });
            sicak = DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Sıcak", KategoriId = icki });
            // Tea has a counter price of 2, a table price of 2.5 and an extra price 2 of 3, code
            // 101 and SiraNo 2.
            cay = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", TezgahFiyat = 2, MasaFiyat = 2.5m, EkFiyat2 = 3, KategoriId = icki, AltKategoriId = sicak, BirimId = adet, Aktif = true, Pos = true, Tipi = 1, UrunKodu = "101", SiraNo = 2 });
            // Cake has only a counter price of 3, is sold by Kg, has PLU 123 for scale labels and
            // SiraNo 1, which places it before tea in KategUrunDoldur.
            kek = DB.EkleUrun(con, new frUrun { UrunAdi = "Kek", TezgahFiyat = 3, KategoriId = icki, BirimId = kg, Aktif = true, Pos = true, Tipi = 2, PluNo = 123, SiraNo = 1 });
            // Checks only the last insert; the message shows the logged error if it failed.
            Assert.True(kek > 0, Hatalar(con));
            return con;
        }

        /// <summary>
        /// The exceptions the library logged in frLog plus the server log, used as assert messages.
        /// </summary>
        string Hatalar(SqlConnection con) => string.Join("\n", con.Query<string>("select Exc from frLog")) + sunucu.Gunluk;

        // no call of the test swallowed an error into frLog
        void Temiz(SqlConnection con) => Assert.True(con.Query<int>("select count(*) from frLog").Single() == 0, Hatalar(con));

        /// <summary>
        /// Writes the bytes to a new temp file with a unique name and returns its path, from which
        /// the image calls read the picture.
        /// </summary>
        static string GeciciDosya(byte[] icerik)
        {
            string yol = Path.Combine(Path.GetTempPath(), "katalog-" + Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(yol, icerik);
            return yol;
        }

        [Fact]
        public void KategoriVeAltKategori()
        {
            using (var con = Kur())
            {
                // A category hidden from users with YetkiTipi 4, with an empty subcategory.
                int gizli = DB.EkleKategori(con, new frKategori { Kategori = "Personel", GarsonGormesin = true });
                DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Boş", KategoriId = gizli });
                // The Kasiyer user sees both categories.
                Assert.Equal(new[] { "İçki", "Personel" }, VT.KategDoldur(con).Select(k => k.Kategori));
                Login.Kullanicim = new frKullanici { YetkiTipi = 4 };
                // A user with YetkiTipi 4 does not see the category marked GarsonGormesin.
                Assert.Equal(new[] { icki }, VT.KategDoldur(con).Select(k => k.Id));
                // ListKateg does not depend on the user and lists both.
                Assert.Equal(2, VT.ListKateg(con).Count);

                Assert.Equal(new[] { "Sıcak" }, VT.AltKategDoldur(con, new { kategId = icki }).Select(a => a.AltKategori));
                Assert.Equal(new[] { sicak }, VT.ListAltKateg(con, icki).Select(a => a.Id));
                // With 0 as the category, the call lists every subcategory: 2.
                Assert.Equal(2, VT.ListAltKateg(con, 0).Count);

                Assert.Equal("Mavi", VT.KategoriBilgi(con, icki).Renk);
                Assert.Equal(gizli, VT.KategoriBilgi(con, "Personel").Id);
                // The second category added reads back with SiraNo 2.
                Assert.Equal(2, Bilgi.Kategori(con, gizli).SiraNo);
                Assert.Equal(icki, VT.AltKategoriBilgi(con, sicak).KategoriId);
                Assert.Equal("Sıcak", Bilgi.AltKategori(con, sicak).AltKategori);

                // only categories and subcategories holding active products count
                Assert.Equal(1, VT.ToplamKateg(con));
                // Sıcak holds tea, so İçki counts 1; Boş holds nothing, so Personel counts 0.
                Assert.Equal(1, VT.ToplamAltKateg(con, icki));
                Assert.Equal(0, VT.ToplamAltKateg(con, gizli));

                var resim = new byte[] { 1, 2, 3, 250 };
                // The bytes are stored in frKategoriResim, and the new picture's Id is written to
                // the category's ResimId.
                int resimId = VT.KategoriResimEkle(con, GeciciDosya(resim), icki);
                Assert.True(resimId > 0, Hatalar(con));
                Assert.Equal(resimId, con.Query<int>("select ResimId from frKategori where Id = @icki", new { icki }).Single());
                Assert.Equal(resim, con.Query<byte[]>("select Resim from frKategoriResim where KategoriId = @icki", new { icki }).Single());
                // a file the server cannot read keeps the image; a readable one replaces it
                Assert.Equal(0, VT.KategoriResimEkle(con, GeciciDosya(resim) + ".yok", icki));
                // Exactly one error was logged for the missing file; it is deleted so that Temiz
                // passes at the end.
                Assert.Equal(1, con.Execute("delete from frLog")); // the failure, logged
                Assert.Equal(resim, con.Query<byte[]>("select Resim from frKategoriResim where KategoriId = @icki", new { icki }).Single());
                // A readable file gives a larger Id, and the category still has exactly one
                // picture, the new bytes (Single would throw on two).
                Assert.True(VT.KategoriResimEkle(con, GeciciDosya(new byte[] { 9 }), icki) > resimId);
                Assert.Equal(new byte[] { 9 }, con.Query<byte[]>("select Resim from frKategoriResim where KategoriId = @icki", new { icki }).Single());

                // share of each category in the period's sales; a category without sales is listed at 0
                DB.EkleFis(con, new frFis { FisNo = 1, UrunId = cay, SatisFiyat = 2, Miktar = 3, KasiyerId = 1, SubeId = 1, Tarih = DateTime.Now });
                var oranlar = VT.ListKategorizeOranlar(con, DateTime.Today, DateTime.Today.AddDays(1), 1, false);
                // İçki holds all sales, so both of its shares are 100; Personel is listed with 0.
                Assert.Equal(new object[] { "İçki", 6m, 3m, 100m, 100m, "Personel", 0m },
                    new object[] { oranlar[0].Kategori, oranlar[0].Tutar, oranlar[0].Miktar, oranlar[0].TutarOran, oranlar[0].MiktarOran, oranlar[1].Kategori, oranlar[1].Tutar });
                Temiz(con);
            }
        }

        [Fact]
        public void UrunlerVeFiyatlari()
        {
            using (var con = Kur())
            {
                // A Tipi 2 product named KUVER with only a table price; KuverUrun finds it below.
                int kuver = DB.EkleUrun(con, new frUrun { UrunAdi = "KUVER", MasaFiyat = 1, BirimId = adet, Aktif = true, Tipi = 2 });
                // Aktif is not set, so this product is inactive, yet it is still POS and Tipi 1.
                int eski = DB.EkleUrun(con, new frUrun { UrunAdi = "Eski çay", TezgahFiyat = 1, KategoriId = icki, BirimId = adet, Pos = true, Tipi = 1 });
                // No category, but quick menu 7, which KategUrunDoldur reads when its flag is
                // true.
                int hizli = DB.EkleUrun(con, new frUrun { UrunAdi = "Su", TezgahFiyat = 1, BirimId = adet, Aktif = true, Pos = true, Tipi = 1, HizliMenuId = 7 });

                var u = VT.UrunBilgi(con, cay);
                // UrunBilgi joins the category and unit names to the product.
                Assert.Equal(new object[] { "Çay", 2.5m, "İçki", "Ad", "101" }, new object[] { u.UrunAdi, u.MasaFiyat, u.Kategori, u.Birim, u.UrunKodu });
                Assert.Equal(cay, VT.UrunBilgiWithKod(con, "101").Id);
                Assert.Equal(new object[] { kek, "Kg" }, new object[] { VT.UrunBilgi(con, "Kek").Id, VT.UrunBilgi(con, "Kek").Birim });
                Assert.Equal(kuver, Bilgi.KuverUrun(con).Id);

                // an update keeps the Id
                u.SiraNo = 5;
                Assert.Equal(cay, DB.EkleUrun(con, u));

                var urunler = DB.ListUrun(con);
                // ListUrun returns all five products, the inactive one included.
                Assert.Equal(5, urunler.Count);
                var liste = urunler.Single(x => x.Id == cay);
                Assert.Equal(new object[] { "Çay", 2.5m, "İçki", "Ad" }, new object[] { liste.UrunAdi, liste.MasaFiyat, liste.Kategori, liste.Birim });
                // With these products, the second argument keeps Tipi 1 and the third chooses
                // active (1), inactive (2) or both (0).
                Assert.Equal(new[] { cay, hizli }, VT.ListUrun(con, 1, 1).Select(x => x.Id));
                Assert.Equal(new[] { eski }, VT.ListUrun(con, 1, 2).Select(x => x.Id));
                Assert.Equal(new[] { cay, eski, hizli }, VT.ListUrun(con, 1, 0).Select(x => x.Id));
                // The inactive old tea in İçki is not listed; tea and cake are.
                Assert.Equal(new[] { cay, kek }, VT.ListUrunByKategId(con, icki).Select(x => x.Id));
                // Ordered by SiraNo: cake has 1, tea now 5.
                Assert.Equal(new[] { kek, cay }, VT.KategUrunDoldur(con, icki, false).Select(x => x.Id));
                Assert.Equal(new[] { hizli }, VT.KategUrunDoldur(con, 7, true).Select(x => x.Id));
                Assert.Equal(new[] { cay }, VT.AltKategUrunDoldur(con, sicak).Select(x => x.Id));
                // Here the active Tipi 1 products are listed, cake (Tipi 2) is not.
                Assert.Equal(new[] { cay, hizli }, VT.ListKgUrunler(con).Select(x => x.Id));

                // "ay" matches tea by name; the inactive "Eski çay" also contains it but is not
                // returned. The search also matches the product code.
                Assert.Equal(new[] { cay }, VT.UrunAra(con, "ay").Select(x => x.Id));
                Assert.Equal(new[] { cay }, VT.UrunAra(con, "101").Select(x => x.Id));
                // AramadaGizle hides cake from the search even though it is active.
                DB.EkleUrun(con, new frUrun { Id = kek, UrunAdi = "Kek", BirimId = kg, Aktif = true, Tipi = 2, AramadaGizle = true });
                Assert.Empty(VT.UrunAra(con, "Kek"));

                Assert.Equal(new[] { cay }, VT.TSUrun(con).Select(x => x.Id));
                Assert.Equal(4, VT.TSTumUrun(con).Count);

                // a product sold, even only in another branch, is made inactive; one never sold is deleted
                DB.EkleFis(con, new frFis { FisNo = 1, UrunId = kuver, Miktar = 1, SubeId = 2, Tarih = DateTime.Now });
                Assert.True(DB.SilEntity(con, "frUrun", kuver) && DB.SilEntity(con, "frUrun", hizli));
                // One row is left, inactive: kuver was kept and made inactive, hizli was deleted.
                Assert.Equal(new[] { false }, con.Query<bool>("select Aktif from frUrun where Id in @ids", new { ids = new[] { kuver, hizli } }));
                Temiz(con);
            }
        }

        [Fact]
        public void BarkodVeEtiket()
        {
            using (var con = Kur())
            {
                int b1 = DB.EkleBarkod(con, new frBarkod { UrunId = kek, Barkod = "8690001" });
                Assert.True(b1 > 0, Hatalar(con));
                // a barcode already held moves to the product given
                Assert.Equal(b1, DB.EkleBarkod(con, new frBarkod { UrunId = cay, Barkod = "8690001" }));
                // Adding a barcode the product already has still returns true and adds no second
                // row; the list below holds three.
                Assert.True(DB.BarkodEkle(con, cay, "8690002"));
                Assert.True(DB.BarkodEkle(con, cay, "8690002"));
                // The existing barcode is kept, the new one added and the empty string skipped.
                Assert.True(DB.BarkodlariCak(con, cay, new System.Collections.Generic.List<string> { "8690002", "8690003", "" }));
                Assert.Equal(new[] { "8690001", "8690002", "8690003" }, VT.ListBarkod(con, cay).Select(b => b.Barkod));
                Assert.Equal(3, VT.UrunBarkodlari(con, cay).Count);
                Assert.Equal(cay, VT.BarkodBilgi(con, "8690003").UrunId);

                var hepsi = VT.ListBarkodAll(con, 1, 1);
                // Three barcode rows; AramaMetni is the product name followed by the barcode.
                Assert.Equal(new object[] { 3, "Çay", "Ad", "İçki", 2m, "Çay 8690001" },
                    new object[] { hepsi.Count, hepsi[0].UrunAdi, hepsi[0].Birim, hepsi[0].Kategori, hepsi[0].TezgahFiyat, hepsi[0].AramaMetni });

                // Spaces around a scanned code are trimmed; an all-blank code gives null.
                Assert.Equal(new object[] { cay, "Ad" }, new object[] { VT.BarkodCek(con, " 8690002 ").Id, VT.BarkodCek(con, "8690002").Birim });
                Assert.Null(VT.BarkodCek(con, "  "));
                // a 13-digit code with a check digit typed after it
                DB.EkleBarkod(con, new frBarkod { UrunId = kek, Barkod = "869000000001" });
                Assert.Equal(kek, VT.BarkodCek(con, "8690000000015").Id);
                // a scale label: PLU 123, 1.250 kg (the comma read under the till's Turkish culture)
                var kultur = Thread.CurrentThread.CurrentCulture;
                // Set for the scale label only and restored in finally, so the thread's culture
                // does not change for what runs after it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
                try
                {
                    var tartili = VT.BarkodCek(con, "270012301250");
                    Assert.Equal(new object[] { kek, 1.25m }, new object[] { tartili.Id, tartili.trzMiktar });
                }
                finally { Thread.CurrentThread.CurrentCulture = kultur; }

                // Three export trays of cake; T3 differs from T2 only in Miktar (61 against 60),
                // and the list below leaves it out.
                DB.EkleTepsi(con, new frTepsi { UrunId = kek, BirimId = 2, Miktar = 12, Barkod = "T1", Ihracat = true, SKT = DateTime.Today, Tarih = DateTime.Today, SubeId = 1 });
                DB.EkleTepsi(con, new frTepsi { UrunId = kek, BirimId = 1, Miktar = 60, Barkod = "T2", Ihracat = true, SKT = DateTime.Today, Tarih = DateTime.Today, SubeId = 1 });
                DB.EkleTepsi(con, new frTepsi { UrunId = kek, BirimId = 1, Miktar = 61, Barkod = "T3", Ihracat = true, SKT = DateTime.Today, Tarih = DateTime.Today, SubeId = 1 });
                Assert.Equal(new[] { "T1", "T2" }, VT.ListIhracatBarkodlar(con));

                // The price is stored as the text given, "2,00", not as a number.
                int bas = Ekle.BarkodBas(con, new frBarkodBas { UrunAdi = "Çay", Fiyat = "2,00", Barkod = "8690001" });
                Assert.Equal("2,00", con.Query<string>("select Fiyat from frBarkodBas where Id = @bas", new { bas }).Single());

                // shelf labels: Tipi 1 products with a barcode, the first one by Id
                var etiket = VT.ListRafEtiketi(con).Single();
                // Only tea qualifies (cake is Tipi 2), and of its three barcodes the first by Id
                // is used.
                Assert.Equal(new object[] { cay, "8690001", 2m, "İçki", "Ad", 1 }, new object[] { etiket.UrunId, etiket.Barkod, etiket.Fiyat, etiket.Kategori, etiket.Birim, etiket.BarkodMiktar });
                Temiz(con);
            }
        }

        [Fact]
        public void UrunVeFisIlaveleri()
        {
            using (var con = Kur())
            {
                int yazici = DB.EkleYazici(con, new frYazici { YaziciAdi = "Bar" });
                // The lemon extra adds 0.5, goes to the Bar printer and is linked to cake as a
                // product.
                int limon = DB.EkleUrunIlave(con, new frIlave { UrunId = cay, IlaveAdi = "Limon", Fiyat = 0.5m, Arti = true, YaziciId = yazici, IlaveUrunId = kek });
                Assert.True(limon > 0, Hatalar(con));
                int seker = DB.EkleUrunIlave(con, new frIlave { UrunId = cay, IlaveAdi = "Şeker", Eksi = true });
                DB.EkleUrunIlave(con, new frIlave { UrunId = kek, IlaveAdi = "Krema" });
                // Updating an extra returns 1, not its Id; the row without UrunId stays listed
                // under tea below.
                Assert.Equal(1, DB.EkleUrunIlave(con, new frIlave { Id = seker, IlaveAdi = "Şekersiz", Eksi = true, Limit = 1 }));

                Assert.Equal(0.5m, Bilgi.Ilave(con, limon).Fiyat);
                Assert.Equal(new object[] { "Şekersiz", 1 }, new object[] { VT.IlaveBilgi(con, seker).IlaveAdi, VT.IlaveBilgi(con, seker).Limit });
                Assert.Equal(new[] { limon, seker }, VT.IlaveByUrunId(con, cay).Select(i => i.Id));
                // All three extras, of both products.
                Assert.Equal(3, VT.FisIlaveleriTumu(con).Count);
                var il = VT.FisIlaveleri(con, cay);
                // The printer and linked product names are joined in; both are null for sugar,
                // which has neither.
                Assert.Equal(new object[] { "Bar", "Kek", null, null }, new object[] { il[0].YaziciAdi, il[0].IlaveUrun, il[1].YaziciAdi, il[1].IlaveUrun });

                int fisId = DB.EkleFis(con, new frFis { FisNo = 4, UrunId = cay, SatisFiyat = 2, Miktar = 1, SubeId = 1, Tarih = DateTime.Now });
                int f1 = DB.EkleFisIlave(con, new frFisIlave { FisId = fisId, FisNo = 4, UrunId = cay, Fiyat = 0.5m, IlaveId = limon, IlaveUrunId = kek, SubeId = 1, Verilen = 1 });
                Assert.True(f1 > 0, Hatalar(con));
                // Ekle.FisIlave adds a receipt extra as DB.EkleFisIlave does; the next one is the
                // same extra in branch 2.
                int f2 = Ekle.FisIlave(con, new frFisIlave { FisId = fisId, FisNo = 4, UrunId = cay, IlaveId = seker, SubeId = 1 });
                Ekle.FisIlave(con, new frFisIlave { FisId = fisId, FisNo = 4, UrunId = cay, IlaveId = seker, SubeId = 2 });
                // The update marks f2 as sent (Gon) and returns its Id.
                Assert.Equal(f2, Ekle.FisIlave(con, new frFisIlave { Id = f2, FisId = fisId, FisNo = 4, UrunId = cay, IlaveId = seker, SubeId = 1, Gon = true }));
                Assert.Equal(f1, DB.EkleFisIlave(con, new frFisIlave { Id = f1, FisId = fisId, FisNo = 4, UrunId = cay, Fiyat = 0.75m, IlaveId = limon, IlaveUrunId = kek, SubeId = 1, Verilen = 2 }));

                var fi = Bilgi.FisIlave(con, f1);
                Assert.Equal(new object[] { 0.75m, kek, 2, false }, new object[] { fi.Fiyat, fi.IlaveUrunId, fi.Verilen, fi.Gon });
                // Only branch 1's extras of the receipt: f1 and f2, not the branch-2 one.
                Assert.Equal(new[] { f1, f2 }, VT.FisIlaveBilgi(con, fisId).Select(x => x.Id));
                // not yet sent (Gon) extras of a branch
                Assert.Equal(new[] { f1 }, VT.TSFisIlaveler(con, 1).Select(x => x.Id));
                Temiz(con);
            }
        }

        [Fact]
        public void BirimKdvRafDepoDaraKur()
        {
            using (var con = Kur())
            {
                // BirimEng is filled by the library: "Kg" for Kg and "Pcs" for Ad.
                Assert.Equal(new object[] { "Kg", "Kg" }, new object[] { VT.BirimBilgi(con, kg).Birim, VT.BirimBilgi(con, kg).BirimEng });
                Assert.Equal("Pcs", VT.BirimBilgi(con, adet).BirimEng);
                Assert.Equal(adet, VT.BirimBilgi(con, "Ad").Id);
                // Saving with Aktif false drops Kg from ListBirim.
                DB.EkleBirim(con, new frBirim { Id = kg, Birim = "Kg", Aktif = false });
                Assert.Equal(new[] { adet }, VT.ListBirim(con).Select(b => b.Id));
                int cevir = DB.EkleBirimCevirme(con, new frBirimCevirme { UrunId = kek, Birim1 = kg, Birim2 = adet, Katsayi = 0.125m });
                // The factor is read back exactly as 0.125.
                Assert.Equal(0.125m, con.Query<decimal>("select Katsayi from frBirimCevirme where Id = @cevir", new { cevir }).Single());

                int kdv = DB.EkleKdv(con, new frKdv { Oran = 18 });
                int kdv8 = DB.EkleKdv(con, new frKdv { Oran = 8 });
                Assert.Equal(18, VT.KdvBilgi(con, kdv).Oran);
                Assert.Equal(kdv8, VT.KdvBilgiWithOran(con, 8).Id);
                // No 20% rate exists, so the lookup gives null.
                Assert.Null(VT.KdvBilgiWithOran(con, 20));
                // A new VAT rate is listed without Aktif being set, but resaving it with Aktif
                // left false drops it from ListKdv; shelves and depots below behave the same way.
                DB.EkleKdv(con, new frKdv { Id = kdv8, Oran = 8 });
                Assert.Equal(new[] { kdv }, VT.ListKdv(con).Select(k => k.Id));

                int raf = DB.EkleRaf(con, new frRaf { RafAdi = "A'1", Aktif = true });
                int raf2 = DB.EkleRaf(con, new frRaf { RafAdi = "B", Aktif = true });
                // The apostrophe in the name is stored and read back unchanged.
                Assert.Equal("A'1", VT.RafBilgi(con, raf).RafAdi);
                DB.EkleRaf(con, new frRaf { Id = raf2, RafAdi = "B2" });
                Assert.Equal(new[] { raf }, VT.ListRaf(con).Select(r => r.Id));

                int depo = DB.EkleDepo(con, new frDepo { DepoAdi = "Ana" });
                int depo2 = DB.EkleDepo(con, new frDepo { DepoAdi = "Yan" });
                DB.EkleDepo(con, new frDepo { Id = depo2, DepoAdi = "Yan depo" });
                Assert.Equal("Yan depo", VT.DepoBilgi(con, depo2).DepoAdi);
                Assert.Equal(new[] { depo }, VT.ListDepo(con).Select(d => d.Id));

                // no library call adds tares or currencies: rows written directly
                int dara = con.Query<int>("insert into frDara default values select SCOPE_IDENTITY()").Single();
                Assert.Equal(dara, VT.DaraBilgi(con, dara).Id);
                // Three currencies: rate 30 with SiraNo 2, rate 1 with SiraNo 1, and rate 2
                // inactive.
                con.Execute("insert into frDoviz (Kur, Aktif, SiraNo) values (30, 1, 2), (1, 1, 1), (2, 0, 3)");
                var kur = VT.ListeleKur(con, 2, 300);
                // The inactive currency is left out, and the rest are in SiraNo order; the
                // expected values fit Tutar = 300 / Kur (300 / 1 = 300, 300 / 30 = 10).
                Assert.Equal(new[] { 300m, 10m }, kur.Select(k => k.Tutar));
                // And Toplam = Tutar - 2: 300 - 2 = 298 and 10 - 2 = 8.
                Assert.Equal(new[] { 298m, 8m }, kur.Select(k => k.Toplam));
                Temiz(con);
            }
        }

        [Fact]
        public void ResimBesinVeYazdirilanSatir()
        {
            using (var con = Kur())
            {
                var resim = new byte[] { 9, 8, 7 };
                int r1 = VT.UrunResimEkle(con, GeciciDosya(new byte[] { 1 }), cay);
                // The second picture replaces the first: r1 no longer reads back, and the
                // product's ResimId becomes r2.
                int r2 = VT.UrunResimEkle(con, GeciciDosya(resim), cay);
                Assert.True(r2 > r1 && r1 > 0, Hatalar(con));
                Assert.Null(VT.UrunResimCagir(con, r1));
                Assert.Equal(new object[] { cay, resim }, new object[] { VT.UrunResimCagir(con, r2).UrunId, VT.UrunResimCagir(con, r2).Resim });
                Assert.Equal(r2, con.Query<int>("select ResimId from frUrun where Id = @cay", new { cay }).Single());
                // Deleting with the wrong product returns false and keeps the picture; with the
                // right product it is removed.
                Assert.False(VT.UrunResimSil(con, kek, r2));
                Assert.True(VT.UrunResimSil(con, cay, r2));
                Assert.Null(VT.UrunResimCagir(con, r2));

                int enerji = DB.EkleBesinOgeTablosu(con, new frBesinOgeTablosu { UrunId = kek, Cinsi = "Enerji", Per100g = "400 kcal", Yuzde = "20" });
                Assert.True(enerji > 0, Hatalar(con));
                DB.EkleBesinOgeTablosu(con, new frBesinOgeTablosu { UrunId = kek, Cinsi = "Yağ", Per100g = "20 g", Yuzde = "28" });
                // Updating a nutrition row returns 1, not its Id.
                Assert.Equal(1, DB.EkleBesinOgeTablosu(con, new frBesinOgeTablosu { Id = enerji, UrunId = kek, Cinsi = "Enerji", Per100g = "410 kcal", Yuzde = "21" }));
                Assert.Equal(new[] { "410 kcal", "20 g" }, VT.BesinOgeleri(con, kek).Select(b => b.Per100g));

                // Marks cake as sold by weighing (Tartim), which FisUrunBilgi reports below.
                DB.EkleUrun(con, new frUrun { Id = kek, UrunAdi = "Kek", BirimId = kg, Aktif = true, Tartim = true });
                int yazilan = DB.EkleFis(con, new frFis { FisNo = 9, UrunId = kek, SatisFiyat = 3, Miktar = 1, SubeId = 1, Tarih = DateTime.Now, Yazdirildi = true });
                DB.EkleFis(con, new frFis { FisNo = 9, UrunId = kek, SatisFiyat = 3, Miktar = 2, SubeId = 1, Tarih = DateTime.Now, Yazdirildi = true });
                DB.EkleFis(con, new frFis { FisNo = 9, UrunId = cay, SatisFiyat = 2, Miktar = 1, SubeId = 1, Tarih = DateTime.Now });
                var satir = VT.FisUrunBilgi(con, yazilan);
                Assert.Equal(new object[] { 9, kek, true }, new object[] { satir.FisNo, satir.UrunId, satir.Tartim });
                // Two printed cake lines give "Kek" once; the tea line was not printed.
                Assert.Equal(new[] { "Kek" }, VT.YazdirilmisUrunleri(con, 9));
                // both belong to branch 1
                Ayar.SubeId = 2;
                // Reads filter on Ayar.SubeId, so with branch 2 both calls find nothing; the
                // constructor resets it for the next test.
                Assert.Null(VT.FisUrunBilgi(con, yazilan));
                Assert.Empty(VT.YazdirilmisUrunleri(con, 9));
                Temiz(con);
            }
        }

        // Codes: UrunKodla numbers active Tipi 1 products from 100 and Tipi 2 from 500, in list
        // order; UrunYeniKod gives the next code of a type, "" when the type has none.
        [Fact]
        public void UrunKodlariUretilir()
        {
            using (var con = Kur())
            {
                // A Tipi 1 product with no code, and an inactive one with the code "7".
                int su = DB.EkleUrun(con, new frUrun { UrunAdi = "Su", BirimId = adet, Aktif = true, Tipi = 1 });
                int pasif = DB.EkleUrun(con, new frUrun { UrunAdi = "Eski", BirimId = adet, Tipi = 1, UrunKodu = "7" });
                // No product has Tipi 3, so the next code is "".
                Assert.Equal("", Bilgi.UrunYeniKod(con, 3));
                Assert.True(VT.UrunKodla(con));
                // Active products get codes from 100 (Tipi 1) and 500 (Tipi 2); the inactive one
                // keeps "7".
                Assert.Equal(new[] { "100", "500", "101", "7" },
                    new[] { cay, kek, su, pasif }.Select(id => VT.UrunBilgi(con, id).UrunKodu));
                // After 100 and 101 the next Tipi 1 code is 102; after 500 the next Tipi 2 code is
                // 501.
                Assert.Equal("102", Bilgi.UrunYeniKod(con, 1));
                Assert.Equal("501", Bilgi.UrunYeniKod(con, 2));
                Temiz(con);
            }
        }

        // Price by level: FiyatOgren takes the table price, else the counter price; FiyatSec moves a
        // receipt's lines to the counter price or to an extra price (2-4) where the product has one,
        // and keeps the level on the table.
        [Fact]
        public void FiyatSeviyeyeGoreSecilir()
        {
            using (var con = Kur())
            {
                // Tea has a table price, 2.5; cake has none, so its counter price of 3 is used; an
                // unknown product gives 0.
                Assert.Equal(2.5m, VT.FiyatOgren(con, cay));
                Assert.Equal(3m, VT.FiyatOgren(con, kek));
                Assert.Equal(0m, VT.FiyatOgren(con, 999));

                int salon = DB.EkleSalon(con, new frSalon { Salon = "Salon", Tip = 1, SubeId = 1 });
                int masa = DB.EkleMasa(con, new frMasa { Masa = "Masa", SalonId = salon, SubeId = 1 });
                int l1 = DB.EkleFis(con, new frFis { FisNo = 5, UrunId = cay, SatisFiyat = 2.5m, Miktar = 1, MasaId = masa, SubeId = 1, Tarih = DateTime.Now });
                int l2 = DB.EkleFis(con, new frFis { FisNo = 5, UrunId = kek, SatisFiyat = 3.5m, Miktar = 1, MasaId = masa, SubeId = 1, Tarih = DateTime.Now });
                // The same receipt number in branch 2; FiyatSec for branch 1 must leave it at 2.5.
                int baska = DB.EkleFis(con, new frFis { FisNo = 5, UrunId = cay, SatisFiyat = 2.5m, Miktar = 1, SubeId = 2, Tarih = DateTime.Now });
                // Reads the price of the three lines in a fixed order, so each check compares tea,
                // cake, then the branch-2 line.
                Func<decimal[]> fiyatlar = () => new[] { l1, l2, baska }.Select(id => con.Query<decimal>("select SatisFiyat from frFis where Id = @id", new { id }).Single()).ToArray();

                // Level 2 moves tea to its extra price 2, 3; cake has none and keeps 3.5; the
                // branch-2 line is untouched, and the table keeps level 2 in Yukseklik.
                Assert.True(VT.FiyatSec(con, 5, 1, 2, masa));
                Assert.Equal(new[] { 3m, 3.5m, 2.5m }, fiyatlar());
                Assert.Equal(2, con.Query<int>("select Yukseklik from frMasa where Id = @masa", new { masa }).Single());

                // Level 1 moves both lines to counter prices (tea 2, cake 3); with table 0, the
                // table's level stays 2.
                Assert.True(VT.FiyatSec(con, 5, 1, 1, 0));
                Assert.Equal(new[] { 2m, 3m, 2.5m }, fiyatlar());
                Assert.Equal(2, con.Query<int>("select Yukseklik from frMasa where Id = @masa", new { masa }).Single());
                Temiz(con);
            }
        }
    }
}
