// Halls and tables, payments, discounts, cover charge, cancellations, deliveries, reservations and
// sending to head office (issue 7, jobs 3, 4, 5, 7, 8, 9), through the library's own calls.
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    [Collection("vt")]
    public class SalonOdemeTestleri
    {
        /// <summary>
        /// The server handed in by xUnit; each test asks it for its own connection through
        /// YeniVeritabani and disposes it, and the asserts assume that connection starts with empty
        /// tables.
        /// </summary>
        readonly SqlSunucu sunucu;

        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor resets the static Ayar
        /// and Login state that an earlier test may have changed; tests in one collection do not
        /// run in parallel, so these statics are not shared between running tests.
        /// </summary>
        public SalonOdemeTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            Ayar.KuverYuzde = 0;
            Ayar.MasaBolge = false;
            Ayar.Subem = null;
            Login.Kullanicim = null;
        }

        /// <summary>
        /// Adds a hall in branch 1 with SiraNo 1 and returns the Id EkleSalon gives back; ListSalon
        /// below describes tip 1 as Masa and tip 2 as Paket.
        /// </summary>
        static int Salon(SqlConnection con, string ad, int tip) =>
            DB.EkleSalon(con, new frSalon { Salon = ad, Tip = tip, SiraNo = 1, SubeId = 1 });

        /// <summary>
        /// Adds a table to the given hall in branch 1; the tests use the returned Id as MasaId.
        /// </summary>
        static int Masa(SqlConnection con, int salonId, string ad) =>
            DB.EkleMasa(con, new frMasa { Masa = ad, SalonId = salonId, SubeId = 1 });

        /// <summary>
        /// Writes one receipt line in branch 1 dated now; masaId 0 puts the line on no table, and
        /// iptal marks it cancelled, which the totals below leave out.
        /// </summary>
        static int Satir(SqlConnection con, int fisNo, int masaId, decimal fiyat, decimal miktar = 1, int urunId = 0, bool iptal = false, int kasiyerId = 0) =>
            DB.EkleFis(con, new frFis { FisNo = fisNo, MasaId = masaId, UrunId = urunId, SatisFiyat = fiyat, Miktar = miktar, Tarih = DateTime.Now, Iptal = iptal, KasiyerId = kasiyerId, SubeId = 1 });

        /// <summary>
        /// Joins every frLog row into one string; with no rows it is "", which is what most tests
        /// assert to show nothing was logged.
        /// </summary>
        static string Loglar(SqlConnection con) => string.Join("\n", con.Query<string>("select concat(Form, ' ', Islem, ' ', Detay, ' ', Exc) from frLog"));

        [Fact]
        public void SalonlarVeMasalar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int salon = Salon(con, "Bahçe", 1);
                Salon(con, "Paket", 2);
                int m1 = Masa(con, salon, "B1"), m2 = Masa(con, salon, "B2");
                // Two lines on receipt 501: 40 × 2 = 80 counted, and a cancelled 10 that the
                // totals skip.
                Satir(con, 501, m1, 40, 2);
                Satir(con, 501, m1, 10, 1, iptal: true);
                DB.EkleOdeme(con, new frOdeme { FisNo = 501, Tutar = 30, Tarih = DateTime.Now, SubeId = 1 });

                // Without a filter only the Tip 1 hall comes back; the anonymous object picks Tip
                // 2 instead.
                Assert.Equal(new[] { "Bahçe" }, VT.Salonlar(con).Select(s => s.Salon));
                Assert.Equal(new[] { "Paket" }, VT.Salonlar(con, new { Tip = 2, SubeId = 1 }).Select(s => s.Salon));
                Assert.Equal(new[] { "Masa", "Paket" }, VT.ListSalon(con, 1).Select(s => s.TipAciklama));
                Assert.Equal("Bahçe", VT.BulSalon(con, salon).Salon);
                Assert.Equal(1, Bilgi.Salon(con, salon).Tip);

                var masalar = VT.Masalar(con, 1, salon);
                Assert.Equal(new[] { "B1", "B2" }, masalar.Select(m => m.Masa));
                // B1 holds receipt 501 with FisTutar 80 (the cancelled line not counted) and
                // Odenen 30; the empty B2 shows FisNo 0.
                Assert.Equal(501, masalar[0].FisNo);
                Assert.Equal(80m, masalar[0].FisTutar);
                Assert.Equal(30m, masalar[0].Odenen);
                Assert.Equal(0, masalar[1].FisNo);
                // DoluMasalar reports what is still owed: 80 − 30 = 50.
                var dolu = VT.DoluMasalar(con, true, 0);
                Assert.Equal(m1, Assert.Single(dolu).Id);
                Assert.Equal(50m, dolu[0].FisTutar);

                Assert.Equal("B1", Assert.Single(VT.AcikMasalar(con, salon)).Masa);
                Assert.Equal("Bahçe", Assert.Single(VT.AcikSalonlar(con)).Salon);
                // Salon id 0 lists the tables of every hall; the Paket type has none here.
                Assert.Equal(2, VT.ListMasa(con, 0).Count);
                Assert.Equal(2, VT.ListMasa(con, SalonTipi.Masa, salon).Count);
                Assert.Empty(VT.ListMasa(con, SalonTipi.Paket, 0));
                var bilgi = VT.MasaBilgi(con, m2);
                Assert.Equal("B2 Bahçe", bilgi.Masa + " " + bilgi.Salon);
                Assert.Equal(salon, VT.MasaBilgiEnt(con, m2).SalonId);
                Assert.Equal("B2", VT.MasaBilgisi(con, m2).Masa);

                // Saving the loaded table back through EkleMasa with its Id updates that row,
                // returns the same Id, and the change shows in the next listing.
                var masa = Bilgi.Masa(con, m2);
                Assert.Equal("Bahçe", masa.Salon.Salon);
                masa.Kilitli = true;
                Assert.Equal(m2, DB.EkleMasa(con, masa));
                Assert.True(VT.Masalar(con, 1, salon)[1].Kilitli);
                Assert.Equal("", Loglar(con));

                // a second table of the same name goes with its own receipt; the first keeps its one
                Satir(con, 502, Masa(con, salon, "B1"), 5);
                // The hall still lists two tables, and of the receipt rows only the two of 501
                // remain.
                Assert.Equal(new[] { "B1 501", "B2 0" }, VT.Masalar(con, 1, salon).Select(m => m.Masa + " " + m.FisNo));
                Assert.Equal(new[] { 501, 501 }, con.Query<int>("select FisNo from frFis order by Id"));
            }
        }

        [Fact]
        public void OdemeKayitlariVeTipleri()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // Subem's Kod M1 is what limits OdemeTipleri to the card whose SubeKodu is M1; the
                // M2 card is left out.
                Ayar.Subem = new frCari { Id = 1, Kod = "M1" };
                int kart = DB.EkleCari(con, new frCari { Ad = "Kart", Tip = 5, Aktif = true, PosOdemeTipi = true, SubeKodu = "M1", SiraNo = 1 });
                DB.EkleCari(con, new frCari { Ad = "Başka şube kartı", Tip = 5, Aktif = true, PosOdemeTipi = true, SubeKodu = "M2" });
                // One payment of 25 through the card in zone 2; OdemeIdAl returns the new
                // payment's Id, which the listings below find again.
                var param = new { tutar = 25m, fisNo = 700, odemeYeri = kart, kasiyerId = 0, dovizTipi = 0, kuver = 0, subeId = 1, cariId = 0, bolge = 2 };
                int odemeId = VT.OdemeIdAl(con, param);
                Assert.True(odemeId > 0);
                DB.EkleOdeme(con, new frOdeme { FisNo = 700, Tutar = 15, Tarih = DateTime.Now, SubeId = 1 });

                // Zone 0 returns both payments in order; zone 2 only the one made with bolge 2.
                Assert.Equal(new[] { 25m, 15m }, VT.OdemeBilgi(con, 700, 1, 0).Select(o => o.Tutar));
                Assert.Equal(odemeId, Assert.Single(VT.OdemeBilgi(con, 700, 1, 2)).Id);
                // The payment written without a payment place is named Nakit.
                Assert.Equal(new[] { "Kart", "Nakit" }, VT.OdenenBilgi(con, 700, 1, 0).Select(o => o.OdemeTipi));
                Assert.Equal(odemeId, Assert.Single(VT.ListOdeme(con, DateTime.Today, DateTime.Today, 1, kart)).Id);
                Assert.Equal(new[] { "Kart" }, VT.OdemeTipleri(con).Select(c => c.Ad));
                Assert.Equal("Kart", VT.OdemeTipiBilgi(con, kart).Ad);
                // An Id with no frCari row still gets a name, Veresiye.
                Assert.Equal("Veresiye", VT.OdemeTipiBilgi(con, 99).Ad);
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void OdemeAlinir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                Login.Kullanicim = new frKullanici { Id = DB.EkleKullanici(con, new frKullanici { Ad = "Kasa", Aktif = true, SubeId = 1 }) };
                int salon = Salon(con, "S", 1);
                int masa = Masa(con, salon, "1");
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Köfte", MasaFiyat = 20 });
                int fisNo = VT.YeniFis(con);
                // Two lines on the new receipt: 60 × 1 and 20 × 2, 100 in all; the first line's Id
                // is kept to pay for it alone.
                int bir = VT.Sat(con, urun, 60, fisNo, masa, 0, false, 1, "", 0);
                VT.Sat(con, urun, 20, fisNo, masa, 0, false, 2, "", 0);

                // Pays 60 for the listed line only, which gets cover 3, the signed-in user's Id as
                // KasiyerId and the payment's Id; the other line stays unpaid with no OdemeId.
                Assert.True(VT.OdemeAl(con, fisNo, 0, 0, 3, 60, 0, new System.Collections.Generic.List<int> { bir }, 1, 0));
                var satirlar = VT.SatisBilgi(con, fisNo, 0, 1, false, 0);
                int odemeId = Assert.Single(VT.OdemeBilgi(con, fisNo, 1, 0)).Id;
                Assert.Equal(new[] { true, false }, satirlar.Select(f => f.Alindi));
                Assert.Equal(new[] { odemeId, 0 }, con.Query<int>("select isnull(OdemeId, 0) from frFis order by Id"));
                Assert.Equal(new[] { Login.KullaniciId, 3 }, new[] { satirlar[0].KasiyerId, satirlar[0].Kuver });
                var m = VT.Masalar(con, 1, salon).Single();
                // The table shows the receipt with 100 on it and 60 paid.
                Assert.Equal(new[] { fisNo, 100, 60 }, new[] { m.FisNo, (int)m.FisTutar, (int)m.Odenen });

                // Paying the remaining 40 with yesterday's date stores that date, and the fully
                // paid receipt leaves the table, which then shows FisNo 0.
                Assert.True(VT.OdemeAlWithTarih(con, fisNo, 0, 0, 0, 40, DateTime.Today.AddDays(-1), 0, 1));
                Assert.Equal(new[] { DateTime.Today.AddDays(-1) }, VT.OdemeBilgi(con, fisNo, 1, 0).Where(o => o.Tutar == 40).Select(o => o.Tarih));
                Assert.Equal(0, VT.Masalar(con, 1, salon).Single().FisNo);
                Assert.Empty(VT.DoluMasalar(con, false, salon));
                Assert.Equal("", Loglar(con));
            }
        }

        // FazlaParaKontrol accepts only what is still owed on the bill: lines less payments.
        [Fact]
        public void FazlaOdemeKabulEdilmez()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Köfte" });
                int fisNo = VT.YeniFis(con);
                // One line of 50 × 3, so 150 is owed and a cent more is refused.
                VT.Sat(con, urun, 50, fisNo, 0, 0, false, 3, "", 0);

                Assert.True(VT.FazlaParaKontrol(con, fisNo, 150, 0, 1, 0));
                Assert.False(VT.FazlaParaKontrol(con, fisNo, 150.01m, 0, 1, 0));
                DB.EkleOdeme(con, new frOdeme { FisNo = fisNo, Tutar = 30, Tarih = DateTime.Now, SubeId = 1 });
                // After 30 paid the limit is 150 − 30 = 120.
                Assert.True(VT.FazlaParaKontrol(con, fisNo, 120, 0, 1, 0));
                Assert.False(VT.FazlaParaKontrol(con, fisNo, 121, 0, 1, 0));
                // Receipt 0 takes no payment at all.
                Assert.False(VT.FazlaParaKontrol(con, 0, 1, 0, 1, 0));
            }
        }

        // The cover line: KuverYuzde (else the user's KuverFaiz) percent of the lines that are not
        // Kuversiz, one line a bill, rewritten when the bill grows; none on a Kuversiz table or in a
        // hall of Tip 2 or 3. An empty table loses its Kuversiz mark.
        [Fact]
        public void KuverKurali()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                Login.Kullanicim = new frKullanici { Id = DB.EkleKullanici(con, new frKullanici { Ad = "Kasa", Aktif = true, SubeId = 1 }) };
                // A KUVER product is added before any sale; the cover lines found below start with
                // KUVER, Yemek counts toward them and Su does not.
                DB.EkleUrun(con, new frUrun { UrunAdi = "KUVER" });
                int yemek = DB.EkleUrun(con, new frUrun { UrunAdi = "Yemek" });
                int su = DB.EkleUrun(con, new frUrun { UrunAdi = "Su", Kuversiz = true });
                int salon = Salon(con, "S", 1);
                // Each call opens a new receipt on the given table with a 40 Yemek line and a 5 Su
                // line, reads it, and if ikinci adds a second Yemek and reads again.
                Func<int, bool, int> satis = (masa, ikinci) =>
                {
                    int fisNo = VT.YeniFis(con);
                    VT.Sat(con, yemek, 40, fisNo, masa, 0, false, 1, "", 0);
                    VT.Sat(con, su, 5, fisNo, masa, 0, false, 1, "", 0);
                    VT.SatisBilgi(con, fisNo, 0, 1, false, 0);
                    if (ikinci) { VT.Sat(con, yemek, 40, fisNo, masa, 0, false, 1, "", 0); VT.SatisBilgi(con, fisNo, 0, 1, false, 0); }
                    return fisNo;
                };
                // Collects the prices of the lines on the given receipt whose Aciklama starts with
                // KUVER.
                Func<int, decimal[]> kuverler = fisNo => VT.SatisBilgi(con, fisNo, 0, 1, false, 0).Where(f => f.Aciklama.StartsWith("KUVER")).Select(f => f.SatisFiyat).ToArray();

                Ayar.KuverYuzde = 10;
                int f1 = satis(Masa(con, salon, "1"), true);
                // 10% of 80 (two Yemek lines; the 5 Su is Kuversiz) gives a single cover line of
                // 8.
                Assert.Equal(new[] { 8m }, kuverler(f1));
                Assert.Contains(VT.SatisBilgi(con, f1, 0, 1, false, 0), f => f.Aciklama.StartsWith("KUVER (%10) "));
                // the reading that writes or rewrites the cover line returns it
                int f5 = VT.YeniFis(con), m6 = Masa(con, salon, "6");
                // First 10% of 40 = 4, then after the second Yemek the same line reads 8.
                Assert.Equal(new[] { 4m, 8m }, new[] { 1, 2 }.Select(_ => { VT.Sat(con, yemek, 40, f5, m6, 0, false, 1, "", 0); return VT.SatisBilgi(con, f5, 0, 1, false, 0).Single(f => f.Aciklama.StartsWith("KUVER")).SatisFiyat; }));
                // after writing the cover line the frFis update trigger is back on: it refreshes the account's cached balance
                con.Execute("update frFis set CariId = 5 where FisNo = @f1", new { f1 });
                int kuversiz = DB.EkleMasa(con, new frMasa { Masa = "2", SalonId = salon, SubeId = 1, Kuversiz = true });
                // No cover line on a Kuversiz table, nor on tables in the Tip 2 and Tip 3 halls.
                Assert.Empty(kuverler(satis(kuversiz, false)));
                Assert.Empty(kuverler(satis(Masa(con, Salon(con, "Paket", 2), "P"), false)));
                Assert.Empty(kuverler(satis(Masa(con, Salon(con, "Bekle", 3), "B"), false)));

                Ayar.KuverYuzde = 0;
                // With KuverYuzde 0 and no KuverFaiz on the user there is no cover line.
                Assert.Empty(kuverler(satis(Masa(con, salon, "3"), false)));
                Login.Kullanicim.KuverFaiz = 5;
                int f4 = satis(Masa(con, salon, "4"), false);
                // KuverFaiz 5 applies instead: 5% of 40 = 2.
                Assert.Equal(new[] { 2m }, kuverler(f4));
                con.Execute("update frFis set CariId = 6 where FisNo = @f4", new { f4 });

                // After the hall's tables are read, this empty table's Kuversiz mark is gone,
                // while table 2, which holds a receipt, keeps its own.
                int bos = DB.EkleMasa(con, new frMasa { Masa = "5", SalonId = salon, SubeId = 1, Kuversiz = true });
                VT.Masalar(con, 1, salon);
                Assert.False(Bilgi.Masa(con, bos).Kuversiz);
                Assert.True(Bilgi.Masa(con, kuversiz).Kuversiz);
                // The two CariId updates above each left a frListCari row, 5 and 6.
                Assert.Equal(new[] { 5, 6 }, con.Query<int>("select CariId from frListCari order by CariId"));
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void IskontoKuverIptal()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 5 });
                int masa = Masa(con, Salon(con, "S", 1), "1");
                // Two Çay lines of 5 (10 counted) and one cancelled line whose Id is kept.
                Satir(con, 800, masa, 5, 2, urun);
                int iptal = Satir(con, 800, masa, 5, 1, urun, iptal: true);

                // No discount yet reads as 0.
                Assert.Equal(0m, VT.IskontoSor(con, 800, 1));
                int isk = DB.EkleFisIskonto(con, new frFisIskonto { FisNo = 800, Yuzde = true, Tutar = 1.234m, SubeId = 1 });
                // The percent discount of 1.234 comes back as 1.23, and none is found with Yuzde
                // false.
                Assert.Equal(1.23m, VT.FisIskontoBilgi(con, 800, true, 1).Tutar);
                Assert.Null(VT.FisIskontoBilgi(con, 800, false, 1));
                Assert.Equal(1.23m, VT.IskontoSor(con, 800, 1));
                // Saving with the same Id replaces the record with an amount discount of 2.
                DB.EkleFisIskonto(con, new frFisIskonto { Id = isk, FisNo = 800, Yuzde = false, Tutar = 2, SubeId = 1 });
                Assert.Equal(2m, VT.IskontoSor(con, 800, 1));
                // Table total: 10 − 2 = 8, the cancelled line left out.
                Assert.Equal(8m, VT.Masalar(con, 1, VT.MasaBilgiEnt(con, masa).SalonId)[0].FisTutar);

                Ekle.FisKuver(con, new frFisKuver { FisNo = 800, Kuver = 3, BolgeNo = 1, SubeId = 1 });
                // One cover count per zone on receipt 800; saving with kv's Id changes zone 2 from
                // 2 to 4, while zone 0 returns the 3 of zone 1.
                int kv = Ekle.FisKuver(con, new frFisKuver { FisNo = 800, Kuver = 2, BolgeNo = 2, SubeId = 1 });
                Assert.Equal(2, Bilgi.FisKuverByFisNo(con, 800, 2).Kuver);
                Ekle.FisKuver(con, new frFisKuver { Id = kv, FisNo = 800, Kuver = 4, BolgeNo = 2, SubeId = 1 });
                Assert.Equal(4, Bilgi.FisKuverByFisNo(con, 800, 2).Kuver);
                Assert.Equal(3, Bilgi.FisKuverByFisNo(con, 800, 0).Kuver);

                // Only the cancelled line is listed, its product name prefixed with İPTAL - .
                Assert.Equal(iptal, Assert.Single(VT.IptallerByFisNo(con, 800, 1)).Id);
                Assert.Equal("İPTAL - Çay", Assert.Single(VT.FisIptalleri(con, 800, 1)).UrunAdi);

                int sebep = Ekle.IptalSebep(con, new frIptalSebep { Ad = "Yanlış sipariş" });
                int eski = Ekle.IptalSebep(con, new frIptalSebep { Ad = "Eski" });
                // Saving Eski again with Aktif false drops it from ListIptalSebep, but
                // IptalSebepBilgi still finds it by Id.
                Ekle.IptalSebep(con, new frIptalSebep { Id = eski, Ad = "Eski", Aktif = false });
                Assert.Equal(new[] { "Yanlış sipariş" }, VT.ListIptalSebep(con).Select(i => i.Ad));
                Assert.False(VT.IptalSebepBilgi(con, eski).Aktif);
                Assert.Equal("Yanlış sipariş", VT.IptalSebepBilgi(con, sebep).Ad);
                Assert.Equal("", Loglar(con));
            }
        }

        // A line can be cancelled only within the user's IptalSuresi minutes; 0 means always.
        [Fact]
        public void IptalSuresiGecenSatirIptalEdilemez()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // IptalSuresi 10 on the signed-in user: a line dated now is inside it, one dated
                // 20 minutes back is not.
                int kul = DB.EkleKullanici(con, new frKullanici { Ad = "Kasa", Aktif = true, IptalSuresi = 10, SubeId = 1 });
                Login.Kullanicim = new frKullanici { Id = kul };
                int yeni = Satir(con, 900, 0, 5);
                int eski = DB.EkleFis(con, new frFis { FisNo = 900, SatisFiyat = 5, Miktar = 1, Tarih = DateTime.Now.AddMinutes(-20), SubeId = 1 });

                Assert.True(VT.FisIptalEdilebilir(con, yeni));
                Assert.False(VT.FisIptalEdilebilir(con, eski));
                // An Id with no frFis row cannot be cancelled.
                Assert.False(VT.FisIptalEdilebilir(con, 12345));
                con.Execute("update frKullanici set IptalSuresi = 0 where Id = @kul", new { kul });
                Assert.True(VT.FisIptalEdilebilir(con, eski));
            }
        }

        // Two receipts open on one table of a Tip 1 hall: the first stays, the other is deleted and logged.
        [Fact]
        public void MasadakiMukerrerFisSilinir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int salon = Salon(con, "S", 1);
                int masa = Masa(con, salon, "1");
                // Three receipts on one table; 1003 is paid in full, 30 of 30.
                Satir(con, 1001, masa, 10);
                Satir(con, 1002, masa, 20);
                Satir(con, 1003, masa, 30);
                DB.EkleOdeme(con, new frOdeme { FisNo = 1003, Tutar = 30, Tarih = DateTime.Now, SubeId = 1 });

                // Only 1001 is shown with its 10; 1002 is deleted and logged, and 1003 keeps its
                // row.
                var m = Assert.Single(VT.Masalar(con, 1, salon));
                Assert.Equal(1001, m.FisNo);
                Assert.Equal(10m, m.FisTutar);
                Assert.Equal(new[] { 1001, 1003 }, con.Query<int>("select FisNo from frFis order by FisNo"));
                Assert.Contains("1002 numaralı fiş mükerrer", Loglar(con));
            }
        }

        [Fact]
        public void PaketVeBekleyenFisler()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int paket = Salon(con, "Paket", 2);
                Salon(con, "Bekleyenler", 3);
                int pm = Masa(con, paket, "P1");
                // A delivery time slot; it reads back as saved and is Aktif without that being
                // set.
                int saat = Ekle.GonderimSaat(con, new frGonderimSaat { GonderimSaat = "12:00-13:00", SubeId = 1 });
                Assert.Equal("12:00-13:00", Bilgi.GonderimSaat(con, saat).GonderimSaat);
                Assert.True(Bilgi.GonderimSaat(con, saat).Aktif);

                int cari = DB.EkleCari(con, new frCari { Ad = "Ali", Tip = 1, Aktif = true });
                // The delivery record starts with no FisNo, so Bilgi.PaketFis with FisNo 0 finds
                // it; setting FisNo 1100 and saving updates the same row.
                int pf = DB.EklePaketFis(con, new frPaketFis { CariId = cari, SiparisNot = "zil bozuk", GonderimSaatId = saat, GonderimTarihi = DateTime.Today });
                Assert.True(pf > 0);
                // Receipt 1100 on the Paket table: 12 × 2 = 24, the Tutar the delivery list shows.
                Satir(con, 1100, pm, 12, 2);
                var kayit = Bilgi.PaketFis(con, 1, 0);
                Assert.Equal(new[] { pf, cari }, new[] { kayit.Id, kayit.CariId });
                kayit.FisNo = 1100;
                Assert.Equal(pf, DB.EklePaketFis(con, kayit));
                var bilgi = Bilgi.PaketFis(con, 1, 1100);
                Assert.Equal("zil bozuk", bilgi.SiparisNot);
                Assert.Equal("12:00-13:00", bilgi.GonderimSaat.GonderimSaat);

                Assert.Equal(pm, Assert.Single(VT.PaketMasalar(con, 1)).Id);
                Assert.Equal(pm, Assert.Single(VT.PaketciMasalar(con, paket, 1)).Id);
                Assert.Equal(pf, Assert.Single(DB.PaketFisDoldur(con, pm, 1, 0)).Id);
                var liste = Assert.Single(VT.ListelePaketFis(con, DateTime.Today, DateTime.Today, 1, cari));
                // A date range that ends before today finds no delivery.
                Assert.Empty(VT.ListelePaketFis(con, DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1), 1, cari));
                Assert.Equal(24m, liste.Tutar);
                Assert.Equal("Ali", liste.Cari);
                // Tip 2 in BekletPaketler returns the Paket table holding receipt 1100.
                Assert.Equal(pm, Assert.Single(VT.BekletPaketler(con, 2, 1)).Id);

                // A receipt on no table; ExecFisiBeklet with 0 and "" puts it in the Tip 3 list,
                // named by its receipt number and showing its total of 7.
                Satir(con, 1101, 0, 7);
                Assert.True(VT.ExecFisiBeklet(con, 1101, 0, ""));
                var bekleyen = Assert.Single(VT.BekletPaketler(con, 3, 1));
                Assert.Equal("1101", bekleyen.Masa);
                Assert.Equal(1101, bekleyen.FisNo);
                Assert.Equal(7m, bekleyen.FisTutar);
                // Once paid in full it leaves that list.
                DB.EkleOdeme(con, new frOdeme { FisNo = 1101, Tutar = 7, Tarih = DateTime.Now, SubeId = 1 });
                Assert.Empty(VT.BekletPaketler(con, 3, 1));
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void Rezervasyonlar()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int masa = Masa(con, Salon(con, "Teras", 1), "T4");
                // One reservation on table T4 for tomorrow at 20:00 and one with only a room, Oda
                // 101.
                int r = Ekle.Rezervasyon(con, new frRezervasyon { MasaId = masa, Tarih = DateTime.Today.AddDays(1).AddHours(20), AdSoyad = "Ayşe Kaya", Telefon = "555" });
                int oda = Ekle.Rezervasyon(con, new frRezervasyon { AdSoyad = "Otel Misafiri", Oda = "101" });
                Assert.Equal("Ayşe Kaya", Bilgi.Rezervasyon(con, r).AdSoyad);
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(20), Bilgi.Rezervasyon(con, r).Tarih);

                // false lists the table reservation, with table and hall names and Saat as hh:mm;
                // true lists the room one.
                var rez = Assert.Single(VT.ListRezervasyon(con, false));
                Assert.Equal("T4 Teras", rez.Masa + " " + rez.Salon);
                Assert.Matches(@"^\d\d:\d\d$", rez.Saat);
                Assert.Equal("101", Assert.Single(VT.ListRezervasyon(con, true)).Oda);

                var iptal = Bilgi.Rezervasyon(con, oda);
                // Saving the room reservation with Aktif false takes it off the list.
                iptal.Aktif = false;
                Ekle.Rezervasyon(con, iptal);
                Assert.Empty(VT.ListRezervasyon(con, true));
                Assert.Equal("", Loglar(con));
            }
        }

        [Fact]
        public void MerkezeGonderilecekler()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // Three lines: 1200 in branch 1 with KasiyerId 3, 1201 in branch 1 without one,
                // and 1202 from branch 2 on CariId 1.
                int satir = Satir(con, 1200, 0, 10, kasiyerId: 3);
                Satir(con, 1201, 0, 10);
                int gelen = DB.EkleFis(con, new frFis { FisNo = 1202, SatisFiyat = 4, Miktar = 1, Tarih = DateTime.Now, KasiyerId = 3, CariId = 1, SubeId = 2 });
                int isk = DB.EkleFisIskonto(con, new frFisIskonto { FisNo = 1200, Tutar = 1, SubeId = 1 });
                int odeme = DB.EkleOdeme(con, new frOdeme { FisNo = 1200, Tutar = 9, Tarih = DateTime.Now, SubeId = 1 });

                // TSFisler(1) returns only the branch 1 line with KasiyerId 3, and
                // TSGelenFisler(1) only the branch 2 line.
                Assert.Equal(satir, Assert.Single(VT.TSFisler(con, 1)).Id);
                Assert.Equal(gelen, Assert.Single(VT.TSGelenFisler(con, 1)).Id);
                Assert.Equal(isk, Assert.Single(VT.TSFisIskontolar(con, 1)).Id);
                Assert.Equal(odeme, Assert.Single(VT.TSOdeme(con, 1)).Id);
                // TSListFis has nothing before any TSGonUp call.
                Assert.Empty(VT.TSListFis(con, 1));

                // After TSGonUp each row is gone from its TS list, and the frFis line then appears
                // in TSListFis.
                Assert.True(VT.TSGonUp(con, "frFis", satir));
                Assert.True(VT.TSGonUp(con, "frFisIskonto", isk));
                Assert.True(VT.TSGonUp(con, "frOdeme", odeme));
                Assert.Empty(VT.TSFisler(con, 1));
                Assert.Empty(VT.TSFisIskontolar(con, 1));
                Assert.Empty(VT.TSOdeme(con, 1));
                Assert.Equal(satir, Assert.Single(VT.TSListFis(con, 1)).Id);
            }
        }

        // Every trigger the code switches off and on exists; switched on, one hands the accounts its
        // changed rows name to sp_ListCariYenileTek (a frListCari row each), switched off it does not.
        [Fact]
        public void TetikleyicilerHesapListesiniYeniler()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                // ALTER TABLE fails for a trigger that does not exist, so disabling and
                // re-enabling each one checks that it is there and leaves it on.
                foreach (var t in new[] { "frAcilisBakiye_Insert", "frAcilisBakiye_Update", "frBankaHareket_Delete", "frBankaHareket_Insert", "frBankaHareket_Update",
                    "frFatura_Delete", "frFatura_Insert", "frFatura_Update", "frFis_Insert", "frFis_Update", "frKasaHareket_Insert", "frKasaHareket_Update", "frOdeme_Update" })
                {
                    // The table name is the part before the underscore, as frFis from
                    // frFis_Insert.
                    string tablo = t.Substring(0, t.IndexOf('_'));
                    con.Execute($"ALTER TABLE {tablo} DISABLE TRIGGER trg_ListCari_{t}");
                    con.Execute($"ALTER TABLE {tablo} ENABLE TRIGGER trg_ListCari_{t}");
                }
                // The insert names CariId 7 and OdemeTipiId 8, giving two rows; the update to
                // CariId 9 adds a third while 7 and 8 stay.
                int odeme = DB.EkleOdeme(con, new frOdeme { FisNo = 1300, Tutar = 5, Tarih = DateTime.Now, SubeId = 1, CariId = 7, OdemeTipiId = 8 });
                DB.EkleOdeme(con, new frOdeme { Id = odeme, FisNo = 1300, Tutar = 6, Tarih = DateTime.Now, SubeId = 1, CariId = 9 });
                Assert.Equal(new[] { "1 7", "1 8", "1 9" }, con.Query<string>("select cast(SubeId as nvarchar(9)) + ' ' + cast(CariId as nvarchar(9)) from frListCari order by CariId"));
                // TSGonUp on the payment adds no frListCari row: the count stays 3.
                Assert.True(VT.TSGonUp(con, "frOdeme", odeme));
                Assert.Equal(3, VT.Say(con, "select count(Id) from frListCari"));
                Satir(con, 1301, 0, 5);
                // ExecFisiBeklet on receipt 1301 with 12 adds a row for 12.
                Assert.True(VT.ExecFisiBeklet(con, 1301, 12, ""));
                Assert.Equal(new[] { 7, 8, 9, 12 }, con.Query<int>("select CariId from frListCari order by CariId"));
                Assert.Equal("", Loglar(con));
            }
        }
    }
}
