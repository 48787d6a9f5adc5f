// Issue 7, jobs 1, 2, 6 and 10: receipts and sales to a table, reading the bill, print state and
// the query helpers; then the rules they rest on.
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which these tests need because each one
    /// rewrites the static Ayar settings and Login.Kullanicim, and a parallel test would see them
    /// change underneath it.
    /// </summary>
    [Collection("vt")]
    public class SatisTestleri
    {
        readonly SqlSunucu sunucu;
        public SatisTestleri(SqlSunucu sunucu) { this.sunucu = sunucu; }

        /// <summary>
        /// xUnit builds a new instance for every test, so these Ids are filled afresh by Kur in
        /// each test and must be read only after Kur has run.
        /// </summary>
        int salon, masa, garson, cay, kahve;

        // Salon 1 / Masa 1, a waiter, a unit, a printer, a category and two products (tea 2.5, coffee 4).
        SqlConnection Kur()
        {
            // The settings are static and earlier tests leave them changed (MasaBolge true,
            // BekletteMutfakFisi true, SubeId 2), so every test starts from branch 1 with these
            // flags off and KuverYuzde 0, which the expected totals below assume.
            Ayar.SubeId = 1;
            Ayar.MasaBolge = false;
            Ayar.BekletteMutfakFisi = false;
            Ayar.MutfakFisindeSalonGorunmesin = false;
            Ayar.KuverYuzde = 0;
            var con = sunucu.YeniVeritabani();
            // Inserting Teras first gives Salon 1 the hall Id 2 while Masa 1 gets table Id 1, so a
            // query that joined a table through the wrong Id would not yield "Salon 1 - Masa 1".
            DB.EkleSalon(con, new frSalon { Salon = "Teras", Tip = 1, SubeId = 1 }); // hall and table Ids differ
            salon = DB.EkleSalon(con, new frSalon { Salon = "Salon 1", Tip = 1, SubeId = 1 });
            masa = DB.EkleMasa(con, new frMasa { Masa = "Masa 1", SalonId = salon, SubeId = 1 });
            garson = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1", Aktif = true, SubeId = 1 });
            // Code that reads the current user sees the same waiter whose Id is written on the
            // sales lines.
            Login.Kullanicim = new frKullanici { Id = garson, Ad = "Ali" };
            int birim = DB.EkleBirim(con, new frBirim { Birim = "ədəd", Aktif = true });
            int yazici = DB.EkleYazici(con, new frYazici { YaziciAdi = "Mutfak" });
            int ktg = DB.EkleKategori(con, new frKategori { Kategori = "İçki", Aktif = true });
            cay = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 2.5m, KategoriId = ktg, BirimId = birim, YaziciId = yazici, Aktif = true });
            // Unlike tea, coffee has no printer, so only tea lines carry the "Mutfak" printer on
            // kitchen tickets.
            kahve = DB.EkleUrun(con, new frUrun { UrunAdi = "Kahve", MasaFiyat = 4, KategoriId = ktg, BirimId = birim, Aktif = true });
            // Kahve is the last insert, so a non-positive Id means setup failed, and the message
            // then shows the server log.
            Assert.True(kahve > 0, sunucu.Gunluk);
            return con;
        }

        /// <summary>
        /// C# builds this message on every assert call, success or not, joining each Exc logged in
        /// frLog with newlines and appending the server log.
        /// </summary>
        string Hatalar(SqlConnection con) => string.Join("\n", con.Query<string>("select Exc from frLog")) + sunucu.Gunluk;

        /// <summary>
        /// Covers opening receipts, selling to the table, changing the amount and note, the kitchen
        /// ticket, and deleting one branch's receipt while another branch's receipt of the same
        /// number survives.
        /// </summary>
        [Fact]
        public void FisAcilirMasayaSatilir()
        {
            using (var con = Kur())
            {
                int fisNo = VT.YeniFis(con);
                Assert.True(fisNo > 0, Hatalar(con));
                // Receipt numbers only grow, so two receipts opened in turn never share a number.
                Assert.True(VT.YeniFis(con) > fisNo);

                // The arguments as used here are product, price, receipt number, table, waiter,
                // add-onto flag, quantity, note and region, so this is a new line of 2 teas at
                // 2.5.
                int id = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 2, "", 0);
                Assert.True(id > 0, Hatalar(con));
                // The "+" operation adds to the quantity: 2 + 1 = 3, the Miktar checked below.
                Assert.True(VT.FisMiktar(con, id, "+", 1));
                Assert.True(VT.FiseNotEkle(con, id, "şekersiz"));
                var satir = VT.FisIdToFis(con, id);
                Assert.Equal(new object[] { fisNo, cay, 3m, masa, garson, "şekersiz" },
                    new object[] { satir.FisNo, satir.UrunId, satir.Miktar, satir.MasaId, satir.GarsonId, satir.Aciklama });

                // the waiters' kitchen ticket for the line, kept in frTabletMutfak
                var mutfak = VT.FisUrunEkle(con, id, 3, false).Single();
                // SalonMasa joins the hall and table names with " - ", Yazici is the tea's
                // printer, and Miktar carries the 3 passed above.
                Assert.Equal(new object[] { id, fisNo, "Çay", 3m, "ədəd", "Salon 1 - Masa 1", "Ali", "Mutfak", "şekersiz" },
                    new object[] { mutfak.FisId, mutfak.FisNo, mutfak.UrunAdi, mutfak.Miktar, mutfak.Birim, mutfak.SalonMasa, mutfak.Garson, mutfak.Yazici, mutfak.Aciklama });
                // Sepetle stores the ticket in frTabletMutfak, found below by receipt number.
                Assert.True(VT.Sepetle(con, mutfak));
                Assert.Equal("Çay", con.Query<string>("select UrunAdi from frTabletMutfak where FisNo = @fisNo", new { fisNo }).Single());

                // a line written directly, then the whole receipt deleted
                int fisNo2 = VT.YeniFis(con);
                // DB.EkleFis writes the line straight to frFis, without Sat, a table or a waiter.
                int id2 = DB.EkleFis(con, new frFis { FisNo = fisNo2, UrunId = kahve, SatisFiyat = 4, Miktar = 1, SubeId = 1, Tarih = DateTime.Now });
                Assert.Equal(fisNo2, VT.FisIdToFis(con, id2).FisNo);
                // branch 2's receipt of the same number keeps its line, tray, kitchen and ticket rows
                int diger = DB.EkleFis(con, new frFis { FisNo = fisNo2, UrunId = kahve, SatisFiyat = 4, Miktar = 1, SubeId = 2, Tarih = DateTime.Now });
                // The tray row points at branch 2's line, so it must survive the deletion of
                // branch 1's receipt.
                int tepsi = DB.EkleTepsi(con, new frTepsi { UrunId = kahve, FisId = diger, FisNo = fisNo2, SubeId = 2, Tarih = DateTime.Now, SKT = DateTime.Now });
                // These rows carry only the receipt number and line Id, with no branch, yet the
                // asserts below expect one of each to remain after SilFis.
                con.Execute("insert into frTabletMutfak (FisId, FisNo) values (@diger, @fisNo2) insert into frFisAdisyon (FisNo) values (@fisNo2)", new { diger, fisNo2 });
                // SilFis takes the receipt number and the branch, so only branch 1's receipt
                // fisNo2 goes.
                Assert.True(DB.SilFis(con, fisNo2, 1));
                // After the deletion FisIdToFis gives null for the removed line.
                Assert.Null(VT.FisIdToFis(con, id2));
                Assert.Equal(fisNo2, VT.FisIdToFis(con, diger).FisNo);
                Assert.Equal(fisNo2, Bilgi.Tepsi(con, tepsi).FisNo);
                Assert.Equal(diger, con.Query<int>("select FisId from frTabletMutfak where FisNo = @fisNo2", new { fisNo2 }).Single());
                Assert.Equal(1, VT.Say(con, "select count(Id) from frFisAdisyon where FisNo = " + fisNo2));
                // The first receipt is a different number and keeps its line.
                Assert.NotNull(VT.FisIdToFis(con, id));

                int temp = Ekle.FisTemps(con, new frFisTemps { FisId = id, FisNo = fisNo, UrunAdi = "Çay", Miktar = 1, Fiyat = 2.5m, SiparisTarihi = DateTime.Now });
                Assert.True(temp > 0, Hatalar(con));
                Assert.Equal("Çay", con.Query<string>("select UrunAdi from frFisTemps where Id = @temp", new { temp }).Single());
            }
        }

        /// <summary>
        /// Reads one receipt through the bill, detail, printed-bill and customer statement queries,
        /// with one unpaid tea line and one paid coffee line billed to a customer.
        /// </summary>
        [Fact]
        public void FisVeAdisyonOkunur()
        {
            using (var con = Kur())
            {
                int cari = DB.EkleCari(con, new frCari { Ad = "Vəli", Tip = 1, Aktif = true });
                int fisNo = VT.YeniFis(con);
                int id = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 2, "", 0);
                // a paid line of the customer's, with a cashier
                int id2 = DB.EkleFis(con, new frFis { FisNo = fisNo, UrunId = kahve, SatisFiyat = 4, Miktar = 3, MasaId = masa, SubeId = 1, Tarih = DateTime.Now, GarsonId = garson, KasiyerId = garson, CariId = cari, Alindi = true });

                // Tutar is price times quantity (2.5 × 2 = 5, 4 × 3 = 12), and Odenen is the whole
                // amount only for the line marked Alindi.
                var s = VT.SatisBilgi(con, fisNo, 0, 1, false, 0);
                Assert.Equal(new[] { "Çay", "Kahve" }, s.Select(u => u.UrunAdi));
                Assert.Equal(new[] { 5m, 12m }, s.Select(u => u.Tutar));
                Assert.Equal(new[] { 0m, 12m }, s.Select(u => u.Odenen));
                // The Masa, Garson, Birim and Kategori names come through joins on the line's Ids,
                // and Yazdirildi is false as nothing has been printed.
                Assert.Equal(new object[] { "Masa 1", "Ali", "ədəd", "İçki", fisNo, false }, new object[] { s[0].Masa, s[0].Garson, s[0].Birim, s[0].Kategori, s[0].FisNo, s[0].Yazdirildi });

                Assert.Equal(fisNo, VT.FisIdToFis(con, id).FisNo);
                // FisDetayBilgi returns the line by its Id, here the coffee line's quantity 3.
                Assert.Equal(3m, VT.FisDetayBilgi(con, id2).Miktar);

                // FisDetaylar lists only lines with a cashier
                var d = VT.FisDetaylar(con, DateTime.Today, DateTime.Today).Single();
                // The customer's name comes from CariId, the cashier is the same user Ali as the
                // waiter, and Tutar is 4 × 3.
                Assert.Equal(new object[] { id2, "Kahve", "Salon 1", "Masa 1", "Ali", "Vəli", 12m }, new object[] { d.Id, d.UrunAdi, d.Salon, d.Masa, d.Kasiyer, d.Cari, d.Tutar });

                // Lines come back in Id order, with Fiyat as the unit price and Tutar as price
                // times quantity.
                var a = VT.AdisyonModelle(con, fisNo, false, 1, 0);
                Assert.Equal(new[] { id, id2 }, a.Select(u => u.FisId));
                Assert.Equal(new[] { 5m, 12m }, a.Select(u => u.Tutar));
                Assert.Equal(new[] { 2.5m, 4m }, a.Select(u => u.Fiyat));

                // the customer's account statement: goods out, receipt totals, discounts
                DB.EkleFisIskonto(con, new frFisIskonto { FisNo = fisNo, SubeId = 1, Tutar = 2 });
                // Only the coffee line carries the customer, so the statement has one row, owed
                // 12. The Replace drops a ".000" decimal part so the text compares whatever way
                // the quantity is formatted.
                var hareket = VT.SatisFisler(con, cari, DateTime.Today, DateTime.Today.AddDays(1), 1, false).Single();
                Assert.Equal(new object[] { 12m, "3 ədəd Kahve çıkış" }, new object[] { hareket.Borc, hareket.Aciklama.Replace(".000", "") });
                // SatisTutari is 12, not 17, so only the customer's own lines count toward the
                // receipt's total, and the tea's 5 is left out.
                var ttf = VT.SatisFislerTTF(con, cari, DateTime.Today, DateTime.Today, 1).Single();
                Assert.Equal(new object[] { fisNo, 12m }, new object[] { ttf.FisNo, ttf.SatisTutari });
                // The receipt discount of 2 shows as the customer's credit, with movement type 17.
                var isk = VT.SatisFisIskontolar(con, cari, DateTime.Today, DateTime.Today.AddDays(1), 1).Single();
                Assert.Equal(new object[] { fisNo, 2m, 17 }, new object[] { isk.FisNo, isk.Alacak, isk.KasaHareketTipi });
            }
        }

        /// <summary>
        /// Checks the printed flags, the kitchen orders pulled by printer name, and the counter
        /// ticket.
        /// </summary>
        [Fact]
        public void MutfakVeAdisyonYazdirilir()
        {
            using (var con = Kur())
            {
                int fisNo = VT.YeniFis(con);
                int id = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 1, "", 0);
                // A fresh line and its receipt both read as not printed until the bill is printed.
                Assert.False(VT.YazdirildiMi(con, id));
                Assert.False(VT.YazdirildiMiFis(con, fisNo));
                // Printing the bill marks the receipt, and with it this line, as printed.
                Assert.True(VT.AdisyonYazdirildi(con, fisNo), Hatalar(con));
                Assert.True(VT.YazdirildiMi(con, id));
                Assert.True(VT.YazdirildiMiFis(con, fisNo));

                // kitchen orders reach the till once the waiter sends them (the web app's MutfakYaz), and only once
                foreach (var m in VT.FisUrunEkle(con, id, 1, false)) VT.Sepetle(con, m);
                // Tickets put in the tray are not handed out until they are confirmed (Onaylandi).
                Assert.Empty(VT.MutfakSiparisleriCek(con, "Mutfak"));
                VT.Exec(con, $"update frTabletMutfak set Onaylandi = 1 where FisNo = {fisNo}");
                // Orders are filtered by printer name, and tea goes to "Mutfak", not "Bar".
                Assert.Empty(VT.MutfakSiparisleriCek(con, "Bar"));
                var mutfak = Assert.Single(VT.MutfakSiparisleriCek(con, "Mutfak"));
                // The "0.#" format prints the quantity 1 without decimals.
                Assert.Equal($"{fisNo} Çay 1", $"{mutfak.FisNo} {mutfak.UrunAdi} {mutfak.Miktar:0.#}");
                // A second pull returns nothing, so pulled orders are not handed out again.
                Assert.Empty(VT.MutfakSiparisleriCek(con, "Mutfak"));

                // a counter sale's ticket (Ayar.BekletteMutfakFisi) is the counter's
                Ayar.BekletteMutfakFisi = true;
                // Table 0 marks a counter sale. BekletteMutfakFisi stays true until the next
                // test's Kur resets it.
                int tezgah = VT.Sat(con, cay, 2.5m, VT.YeniFis(con), 0, garson, false, 1, "", 0);
                Assert.Equal("TEZGAH", VT.FisUrunEkle(con, tezgah, 1, false).Single().SalonMasa);
            }
        }

        /// <summary>
        /// Pins the return values of the generic query and stored procedure helpers, including what
        /// they return when a query fails.
        /// </summary>
        [Fact]
        public void SorguYardimcilari()
        {
            using (var con = Kur())
            {
                // Exec returns true only when a row changed; Id 0 matches no product, so the
                // second call is false.
                Assert.True(VT.Exec(con, $"update frUrun set MasaFiyat = 3 where Id = {cay}"));
                Assert.False(VT.Exec(con, "update frUrun set MasaFiyat = 3 where Id = 0"));
                Assert.Equal(3m, VT.ExecDec(con, $"select MasaFiyat from frUrun where Id = {cay}"));
                Assert.Equal(kahve, VT.ExecInt(con, "select Id from frUrun where UrunAdi = 'Kahve'"));
                Assert.Equal(2, VT.Say(con, "select count(Id) from frUrun"));
                // Min gives the smallest Id, while Max gives the largest plus one. With product
                // Ids 1 and 2, for example, Max returns 3.
                Assert.Equal(new[] { cay, kahve + 1 }, new[] { VT.Min(con, "frUrun"), VT.Max(con, "frUrun", "Id") });
                Assert.Equal(kahve, VT.OgrenId(con, "frUrun", "UrunAdi", "Kahve"));
                Assert.Equal(new[] { true, false }, new[] { VT.MevcutMu(con, "frUrun", "UrunAdi", "Çay"), VT.MevcutMu(con, "frUrun", "UrunAdi", "Süd") });
                // failures: 0 from the numeric helpers, and MevcutMu says "there"
                Assert.Equal(new[] { 0, 0 }, new[] { VT.Say(con, "select count(Id) from yok"), VT.Min(con, "yok") });
                // Against a missing table MevcutMu returns true, so a failed lookup reads as
                // "already there".
                Assert.True(VT.MevcutMu(con, "yok", "Ad", "x"));

                // With null parameters the procedure is run without arguments and its integer
                // result is used as a new receipt number.
                int fisNo = VT.ExecProcInt(con, "SP_YeniFis", null);
                Assert.True(fisNo > 0);
                int id = VT.Sat(con, cay, 3, fisNo, masa, garson, false, 1, "", 0);
                // The "=" operation sets the quantity outright to 5. An unknown procedure makes
                // ExecProc return false rather than throw.
                Assert.True(VT.ExecProc(con, "SP_FisMiktar", new { fisid = id, tip = "=", gelenMiktar = 5, subeId = 1 }));
                Assert.False(VT.ExecProc(con, "SP_Yok", null));
                Assert.Equal(5m, VT.FisIdToFis(con, id).Miktar);

                // An odd time, two years back, shows FisMinTarih and IlkFisCek return the earliest
                // Tarih to the second, for this receipt in branch 1 and over all lines.
                var eski = new DateTime(DateTime.Today.Year - 2, 3, 4, 5, 6, 7);
                DB.EkleFis(con, new frFis { FisNo = fisNo, UrunId = kahve, SatisFiyat = 4, Miktar = 1, SubeId = 1, Tarih = eski });
                Assert.Equal(eski, VT.FisMinTarih(con, fisNo, 1));
                Assert.Equal(eski, VT.IlkFisCek(con));
            }
        }

        /// <summary>
        /// Shows when Sat with the add-onto flag adds to an open line and when it opens a new one.
        /// </summary>
        [Fact]
        public void UstuneEkleAcikSatiraEklerYoksaYeniSatir()
        {
            using (var con = Kur())
            {
                int fisNo = VT.YeniFis(con);
                // With no matching line yet, the add-onto flag still opens a new line of 1.
                int id = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, true, 1, "", 0);
                // Same product, price and note: the same Id comes back and 2 is added, 1 + 2 = 3.
                Assert.Equal(id, VT.Sat(con, cay, 2.5m, fisNo, masa, garson, true, 2, "", 0));
                Assert.Equal(3m, VT.FisIdToFis(con, id).Miktar);

                // without ustuneEkle, at another price or with another note: a line of its own
                var yeni = new[]
                {
                    VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 1, "", 0),
                    VT.Sat(con, cay, 3m, fisNo, masa, garson, true, 1, "", 0),
                    VT.Sat(con, cay, 2.5m, fisNo, masa, garson, true, 1, "limonlu", 0),
                };
                // All four Ids are positive and different, so each variant opened its own line.
                Assert.Equal(4, yeni.Append(id).Distinct().Count(u => u > 0));

                // a printed line is not added onto
                VT.AdisyonYazdirildi(con, fisNo);
                // Once the bill is printed, the matching line is no longer added onto, so a fifth
                // line opens and id keeps its 3.
                int sonra = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, true, 1, "", 0);
                Assert.DoesNotContain(sonra, yeni.Append(id));
                Assert.Equal(3m, VT.FisIdToFis(con, id).Miktar);
                // The lines at 2.5 add up to 3 + 1 + 1 + 1 = 6; the line at 3 is not counted.
                Assert.Equal(6m, VT.SatisBilgi(con, fisNo, 0, 1, false, 0).Where(u => u.SatisFiyat == 2.5m).Sum(u => u.Miktar));
            }
        }

        /// <summary>
        /// Shows how SatisBilgi drops cancelled lines, prices free lines at 0, groups by product,
        /// counts timed products and filters by region.
        /// </summary>
        [Fact]
        public void SatisBilgiGruplarIptalIkramVeBolge()
        {
            using (var con = Kur())
            {
                int fisNo = VT.YeniFis(con);
                VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 1, "", 0);
                VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 2, "", 0);
                int ikram = VT.Sat(con, kahve, 4, fisNo, masa, garson, false, 1, "", 0);
                int iptal = VT.Sat(con, kahve, 4, fisNo, masa, garson, false, 5, "", 0);
                VT.Exec(con, $"update frFis set Ikram = 1 where Id = {ikram}");
                VT.Exec(con, $"update frFis set Iptal = 1 where Id = {iptal}");

                // Three of the four lines come back: the cancelled 5 coffees are left out, and the
                // free coffee is priced at 0.
                var duz = VT.SatisBilgi(con, fisNo, 0, 1, false, 0);
                Assert.Equal(new[] { 2.5m, 5m, 0m }, duz.Select(u => u.Tutar));
                // Grouping by product sums the lines: tea 1 + 2 = 3 for 7.5, coffee 1 free for 0,
                // with the cancelled line still left out.
                var grup = VT.SatisBilgi(con, fisNo, 0, 1, true, 0);
                Assert.Equal(new[] { "Çay", "Kahve" }, grup.Select(u => u.UrunAdi));
                Assert.Equal(new[] { 3m, 1m }, grup.Select(u => u.Miktar));
                Assert.Equal(new[] { 7.5m, 0m }, grup.Select(u => u.Tutar));
                // reading the bill leaves the frFis update trigger on
                con.Execute("update frFis set CariId = 8 where Id = @ikram", new { ikram });
                // 8 can reach frListCari only if frFis updates still fire the trigger after the
                // bill has been read.
                Assert.Contains(8, con.Query<int>("select CariId from frListCari"));

                // a timed product's note is its start time, left as it is on the first reading
                int bilardo = DB.EkleUrun(con, new frUrun { UrunAdi = "Bilyard", MasaFiyat = 10, Sureli = true, Aktif = true });
                int fisNo2 = VT.YeniFis(con);
                int sureli = VT.Sat(con, bilardo, 10, fisNo2, masa, garson, false, 1, "", 0);
                // Sat writes the start time as the note, beginning with today's date in yyyy-MM-dd
                // form.
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), VT.FisIdToFis(con, sureli).Aciklama);
                // On the first reading the quantity stays at 1.
                Assert.Equal(new object[] { true, 1m }, new object[] { VT.SatisBilgi(con, fisNo2, 0, 1, false, 0).Single().Sureli, VT.FisIdToFis(con, sureli).Miktar });
                // read later, its quantity is the hours since it started, at a price of 0 too; the frFis update trigger stays on
                int sifir = DB.EkleFis(con, new frFis { FisNo = fisNo2, UrunId = bilardo, SatisFiyat = 0, Miktar = 1, MasaId = masa, SubeId = 1, Tarih = DateTime.Now.AddSeconds(-5430), Aciklama = "" });
                // The line at price 0 is listed as well.
                Assert.Equal(2, VT.SatisBilgi(con, fisNo2, 0, 1, false, 0).Count);
                // With an empty note, the hours are counted from Tarih: 5430 s is about 1.508 h,
                // and it is stored as 1.5.
                Assert.Equal(1.5m, VT.FisIdToFis(con, sifir).Miktar);
                con.Execute("update frFis set CariId = 7 where Id = @sifir", new { sifir });
                Assert.Contains(7, con.Query<int>("select CariId from frListCari"));

                // regions count only with Ayar.MasaBolge
                Ayar.MasaBolge = true;
                // This coffee line is put in region 2 while the setting is on.
                int bolge2 = VT.Sat(con, kahve, 4, fisNo, masa, garson, false, 1, "", 2);
                // With regions on, region 2 returns only the line sold in that region.
                Assert.Equal(bolge2, VT.SatisBilgi(con, fisNo, 0, 1, false, 2).Single().Id);
                Assert.Equal(bolge2, VT.AdisyonModelle(con, fisNo, false, 1, 2).Single().FisId);
                // With its second argument true, AdisyonModelle returns 4 of the receipt's five
                // lines, whatever the region.
                Assert.Equal(4, VT.AdisyonModelle(con, fisNo, true, 1, 2).Count);
                Ayar.MasaBolge = false;
                // With regions off, the region argument is ignored and the four lines that are not
                // cancelled come back.
                Assert.Equal(4, VT.SatisBilgi(con, fisNo, 0, 1, false, 2).Count);
            }
        }

        /// <summary>
        /// Shows how extras appear on the kitchen ticket, on the bill view and on the printed bill.
        /// </summary>
        [Fact]
        public void IlavelerMutfakFisindeVeHesapta()
        {
            using (var con = Kur())
            {
                int bar = DB.EkleYazici(con, new frYazici { YaziciAdi = "Bar" });
                // Limon has a price of 0.5 with Arti set; Bal has no price but its own printer,
                // Bar.
                int limon = DB.EkleUrunIlave(con, new frIlave { UrunId = cay, IlaveAdi = "Limon", Fiyat = 0.5m, Arti = true });
                int bal = DB.EkleUrunIlave(con, new frIlave { UrunId = cay, IlaveAdi = "Bal", YaziciId = bar });
                int fisNo = VT.YeniFis(con);
                int id = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 2, "", 0);
                foreach (int ilave in new[] { limon, bal })
                    DB.EkleFisIlave(con, new frFisIlave { FisId = id, FisNo = fisNo, UrunId = cay, IlaveId = ilave, SubeId = 1 });

                // an extra with its own printer is a ticket line of its own, first; the others join the name
                var mutfak = VT.FisUrunEkle(con, id, 2, false);
                // The extra with its own printer comes first as its own line, and Limon is joined
                // to the product name.
                Assert.Equal(new[] { "Bal", "Çay - Limon" }, mutfak.Select(u => u.UrunAdi));
                Assert.Equal(new[] { "Bar", "Mutfak" }, mutfak.Select(u => u.Yazici));
                // FarkliYazici marks the line that goes to a different printer.
                Assert.Equal(new[] { true, false }, mutfak.Select(u => u.FarkliYazici));

                // a priced extra counts per unit on the bill view, once on the printed bill
                var s = VT.SatisBilgi(con, fisNo, 0, 1, false, 0).Single();
                // The priced extra is counted per unit: (2.5 + 0.5) × 2 = 6.
                Assert.Equal(6m, s.Tutar);
                // The name joins the extras with dots, and Limon's price is shown with ₼ and with
                // or without decimals.
                Assert.Matches(@"^Çay\.Limon\(1([.,]00)? ₼\)\.Bal$", s.UrunAdi);
                var a = VT.AdisyonModelle(con, fisNo, false, 1, 0).Single();
                // On the printed bill the extra is counted once (2.5 × 2 + 0.5 = 5.5), Fiyat
                // includes it (3), and each extra is shown in parentheses.
                Assert.Equal(new object[] { 5.5m, 3m, "Çay - (Limon) - (Bal)" }, new object[] { a.Tutar, a.Fiyat, a.UrunAdi });
            }
        }

        /// <summary>
        /// Shows the printed flag set on a single line, and how FisMiktar's operations work and
        /// stay within their branch.
        /// </summary>
        [Fact]
        public void YazdirilanSatirVeMiktarDegisir()
        {
            using (var con = Kur())
            {
                int fisNo = VT.YeniFis(con);
                int a = VT.Sat(con, cay, 2.5m, fisNo, masa, garson, false, 4, "", 0);
                int b = VT.Sat(con, kahve, 4, fisNo, masa, garson, false, 1, "", 0);
                var satir = VT.FisIdToFis(con, a);
                satir.Yazdirildi = true;
                // Writing back the line it just read marks line a as printed without touching b,
                // as the next asserts show.
                DB.EkleFis(con, satir);
                Assert.Equal(new[] { true, false, true }, new[] { VT.YazdirildiMi(con, a), VT.YazdirildiMi(con, b), VT.YazdirildiMiFis(con, fisNo) });
                Assert.Equal(new[] { true, false }, VT.SatisBilgi(con, fisNo, 0, 1, false, 0).Select(u => u.Yazdirildi));
                // another branch's line is not this branch's
                Ayar.SubeId = 2;
                // Under branch 2, line a neither reads as printed nor has its quantity changed:
                // the 4 below is unchanged.
                Assert.False(VT.YazdirildiMi(con, a));
                VT.FisMiktar(con, a, "+", 1);
                Ayar.SubeId = 1;
                Assert.Equal(4m, VT.FisIdToFis(con, a).Miktar);

                // "-" subtracts (4 - 1 = 3), and "+" takes fractions (3 + 0.5 = 3.5).
                VT.FisMiktar(con, a, "-", 1);
                Assert.Equal(3m, VT.FisIdToFis(con, a).Miktar);
                VT.FisMiktar(con, a, "+", 0.5m);
                Assert.Equal(3.5m, VT.FisIdToFis(con, a).Miktar);
                // An empty operation sets the quantity outright: 3.5 becomes 2.
                VT.FisMiktar(con, a, "", 2);
                Assert.Equal(2m, VT.FisIdToFis(con, a).Miktar);
            }
        }
    }
}
