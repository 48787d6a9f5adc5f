// Issue 12: cash, bank, cheques, expenses, the till count and staff pay, through the library's own
// calls (jobs 1-6), then the rules the till count rests on: what counts as cash and card, and the
// carry-over kept once per branch and day.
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
    /// Tests in the "vt" collection run one after another, which matters because the constructor
    /// and Dispose set static settings (Ayar, Modul) that every library call here reads; the
    /// SqlSunucu passed to the constructor is the collection's shared fixture.
    /// </summary>
    [Collection("vt")]
    public class KasaTestleri : IDisposable
    {
        /// <summary>
        /// Gives each test its own database through YeniVeritabani, and its Gunluk text is appended
        /// to failure messages by Hatalar.
        /// </summary>
        readonly SqlSunucu sunucu;
        /// <summary>
        /// Read once when the class is first used, and every date in these tests is an offset from
        /// it: hours place a line inside the day, AddDays(-1) moves it to the day before.
        /// </summary>
        static readonly DateTime Gun = DateTime.Today;

        /// <summary>
        /// xUnit builds a new instance for each test, so this resets branch 1 as the current branch
        /// and turns the POS, branch and cheque modules off before every test; a test turns on only
        /// the modules it needs.
        /// </summary>
        public KasaTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            Ayar.SubeId = 1;
            Modul.Pos = false;
            Modul.Sube = false;
            Modul.CekSenet = false;
        }

        /// <summary>
        /// Turns the modules off again and clears Ayar.Subem, which Kur fills, so the next test
        /// does not start with this test's branch record.
        /// </summary>
        public void Dispose()
        {
            Modul.Pos = Modul.Sube = Modul.CekSenet = false;
            Ayar.Subem = null;
        }

        // A new database whose main branch (account 1, SubeId 1) gets the code M1 that its banks carry.
        SqlConnection Kur()
        {
            // Each call gives a database of its own, so Ids in one test never depend on rows
            // written by another.
            var con = sunucu.YeniVeritabani();
            // Reads account 1, gives it the code M1 and saves it back; because the object still
            // carries Id 1, EkleCari updates that row and returns 1 instead of adding one. Banks
            // and card accounts created with SubeKodu "M1" then belong to this branch.
            var sube = VT.CariBilgi(con, 1);
            sube.Kod = "M1";
            Assert.Equal(1, DB.EkleCari(con, sube));
            // Read again after the update so that Ayar.Subem holds the code M1 as stored.
            Ayar.Subem = VT.CariBilgi(con, 1);
            return con;
        }

        /// <summary>
        /// In these tests, Tip 5 is used for banks and card accounts, 8 for staff, and 7 for the
        /// second branch and for "Araç"; subeKodu ties a bank to a branch, and maas marks the bank
        /// that pays salaries.
        /// </summary>
        static int Cari(SqlConnection con, string ad, int tip, string subeKodu = "", bool maas = false) =>
            DB.EkleCari(con, new frCari { Ad = ad, Tip = tip, Aktif = true, SubeKodu = subeKodu, MaasHesabi = maas });

        /// <summary>
        /// A cash-book line. KaynakId is an account, or an expense type when FisTipiId is 1;
        /// OdemeTipiId 0 prints as "Nakit", and the Id of a card account prints that account's name
        /// as target with type "Kart".
        /// </summary>
        static int Kasa(SqlConnection con, DateTime tarih, decimal tutar, bool giris, int fisTipi, int kaynak, int odemeTipi = 0, int sube = 1) =>
            DB.EkleKasaHareket(con, new frKasaHareket { Tarih = tarih, Tutar = tutar, IsGiris = giris, FisTipiId = fisTipi, KaynakId = kaynak, OdemeTipiId = odemeTipi, SubeId = sube, Aciklama = "" });

        /// <summary>
        /// A bank line from KaynakId to HedefId; with masraf set, HedefId is an expense type. The
        /// description "h" + amount, for example "h15", is how the bank fee is recognised in the
        /// expense statement.
        /// </summary>
        static int Banka(SqlConnection con, DateTime tarih, decimal tutar, int kaynak, int hedef, bool masraf = false, int sube = 1) =>
            DB.EkleBankaHareket(con, new frBankaHareket { Tarih = tarih, Tutar = tutar, KaynakId = kaynak, HedefId = hedef, Masraf = masraf, SubeId = sube, Aciklama = "h" + tutar });

        /// <summary>
        /// A sale payment on receipt fisNo. odemeTipi 0 is cash and a card account's Id is card;
        /// the default time of 13:00 keeps the payment inside today.
        /// </summary>
        static int Odeme(SqlConnection con, int fisNo, decimal tutar, int odemeTipi = 0, int cari = 0, int sube = 1, DateTime? tarih = null) =>
            DB.EkleOdeme(con, new frOdeme { FisNo = fisNo, Tutar = tutar, OdemeTipiId = odemeTipi, CariId = cari, SubeId = sube, Tarih = tarih ?? Gun.AddHours(13) });

        /// <summary>
        /// TipId 1 is used for received cheques and 2 for given ones. The due date is always 10
        /// days after Gun, which ListCek reports as KalanGun 10. alinan and ciro set the received
        /// or endorsement date to Gun; otherwise they stay DateTime.MinValue and fall outside every
        /// date range used here.
        /// </summary>
        static int Cek(SqlConnection con, int tip, int durum, int numara, decimal tutar, int cari = 0, int ciroCari = 0, int banka = 0, bool alinan = false, bool ciro = false) =>
            DB.EkleCek(con, new frCek { TipId = tip, DurumId = durum, Numara = numara, Tutar = tutar, CariId = cari, CiroCariId = ciroCari, BankaId = banka, SubeId = 1,
                AlinanTarih = alinan ? Gun : DateTime.MinValue, CiroTarih = ciro ? Gun : DateTime.MinValue, VadeTarih = Gun.AddDays(10), Keside = "Ali", AlinanBanka = "X", AlinanSube = "Y" });

        /// <summary>
        /// Used as the message of an assert that checks an insert's Id, so a failed call shows the
        /// exception the library logged in frLog, followed by the server log.
        /// </summary>
        string Hatalar(SqlConnection con) => string.Join("\n", con.Query<string>("select Exc from frLog")) + sunucu.Gunluk;

        /// <summary>
        /// One row as "source&gt;target type income/expense amount"; the 0.## format drops trailing
        /// zeros, so 260.00 prints as 260 and a missing name prints as an empty string.
        /// </summary>
        static string Satir(KasaModel k) => $"{k.Cari}>{k.Hedef} {k.Tip} {k.GelirGider} {k.Tutar:0.##}";

        [Fact]
        public void KasaHareketleri()
        {
            using (var con = Kur())
            {
                // The card account carries the code M1, so it belongs to this branch.
                int ali = Cari(con, "Ali", 1), kart = Cari(con, "Kart", 5, "M1");
                int kira = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Kira" });
                // A cash expense (FisTipiId 1) whose KaynakId is the expense type Kira. IsGiris is
                // left false, and the lowercase "ocak" is read back as "OCAK" below.
                int masraf = DB.EkleKasaHareket(con, new frKasaHareket { Tarih = Gun.AddHours(9), Tutar = 100, FisTipiId = 1, KaynakId = kira, SubeId = 1, Aciklama = "ocak" });
                int tahsilat = Kasa(con, Gun.AddHours(10), 250, true, 2, ali);
                Kasa(con, Gun.AddHours(11), 40, true, 2, ali, kart);
                // A branch-2 line of 9 that must not appear in any branch-1 list below.
                Kasa(con, Gun.AddHours(12), 9, true, 6, 0, sube: 2);
                // A type-5 line from yesterday at 22:00; it shows up in today's list as "> Nakit
                // Gelir 70" with the description "Dünden Tezgah Devir".
                Kasa(con, Gun.AddDays(-1).AddHours(22), 70, true, 5, 0);
                // Ids grow in insert order, so this one check proves that both inserts succeeded.
                Assert.True(masraf > 0 && tahsilat > masraf, Hatalar(con));

                // Saving with Id set updates the row and returns the same Id; the amount goes from
                // 250 to 260.
                Assert.Equal(tahsilat, DB.EkleKasaHareket(con, new frKasaHareket { Id = tahsilat, Tarih = Gun.AddHours(10), Tutar = 260, IsGiris = true, FisTipiId = 2, KaynakId = ali, SubeId = 1, Aciklama = "" }));
                var h = VT.KasaHareketBilgi(con, tahsilat);
                Assert.Equal((260m, ali, true), (h.Tutar, h.KaynakId, h.IsGiris));
                Assert.Equal("OCAK", VT.KasaHareketBilgi(con, masraf).Aciklama);

                // yesterday's counter carry-over (type 5) becomes today's first income line
                var gun = VT.KasaHareketleri(con, Gun, Tarih.GunSonu(Gun), 0, 1);
                // Branch 1 only, so the branch-2 line of 9 is left out. The card collection names
                // the card account as target and "Kart" as type, and the type-5 line comes last.
                Assert.Equal(new[] { "KASA>Kira Nakit Gider 100", "Ali>KASA Nakit Gelir 260", "Ali>Kart Kart Gelir 40", "> Nakit Gelir 70" }, gun.Select(Satir));
                Assert.Equal("Dünden Tezgah Devir", gun[3].Aciklama);
                // With account ali as filter, only its two collections remain: the updated 260 and
                // the card 40.
                Assert.Equal(new[] { 260m, 40m }, VT.KasaHareketleri(con, Gun, Tarih.GunSonu(Gun), ali, 1).Select(k => k.Tutar));
                // Branch 1 holds four stored lines: the expense, the two collections and the
                // type-5 line.
                Assert.Equal(4, VT.TSKasaHareket(con, 1).Count);

                // lines whose account is gone keep their place; a sales rep's money (type 7) is cash
                Kasa(con, Gun.AddHours(13), 15, false, 3, 999);
                // An unknown payment type 999 leaves the type column empty ("Ali>KASA  Gelir 5")
                // and does not drop the line.
                Kasa(con, Gun.AddHours(14), 5, true, 2, ali, 999);
                Kasa(con, Gun.AddHours(15), 12, true, 7, 0, Cari(con, "Araç", 7));
                // The new lines are listed in time order between the earlier ones, and the type-5
                // line stays last.
                Assert.Equal(new[] { "KASA>Kira Nakit Gider 100", "Ali>KASA Nakit Gelir 260", "Ali>Kart Kart Gelir 40", "KASA> Nakit Gider 15", "Ali>KASA  Gelir 5", "> Nakit Gelir 12", "> Nakit Gelir 70" },
                    VT.KasaHareketleri(con, Gun, Tarih.GunSonu(Gun), 0, 1).Select(Satir));
            }
        }

        [Fact]
        public void BankaHareketleriVeVirmanlar()
        {
            Modul.Sube = true;
            using (var con = Kur())
            {
                // The second branch as an account with the code S2; its Id s2 is the SubeId of the
                // bank line recorded in that branch.
                int s2 = DB.EkleCari(con, new frCari { Ad = "Şube 2", Kod = "S2", Tip = 7, Aktif = true });
                // Bank A belongs to M1 and pays salaries, bank B belongs to S2, and Veli (Tip 8)
                // is staff.
                int a = Cari(con, "Banka A", 5, "M1", maas: true), b = Cari(con, "Banka B", 5, "S2"), ali = Cari(con, "Ali", 1), veli = Cari(con, "Veli", 8);
                int kira = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Kira" });
                // A transfer of 450 from A to B, changed to 500 by the update on the next line.
                int virman = Banka(con, Gun.AddHours(9), 450, a, b);
                Assert.True(virman > 0, Hatalar(con));
                Assert.Equal(virman, DB.EkleBankaHareket(con, new frBankaHareket { Id = virman, Tarih = Gun.AddHours(9), Tutar = 500, KaynakId = a, HedefId = b, SubeId = 1, Aciklama = "" }));
                // A bank fee of 15 from A, booked against the expense type Kira.
                int masraf = Banka(con, Gun.AddHours(10), 15, a, kira, masraf: true);
                // B to A, recorded in branch s2 rather than branch 1.
                int gelen = Banka(con, Gun.AddHours(11), 80, b, a, sube: s2);
                Banka(con, Gun.AddHours(12), 90, a, ali);
                // Yesterday, so every call below that covers only today leaves it out.
                Banka(con, Gun.AddDays(-1), 7, a, ali);
                // An opening balance of 1000 for bank A, read back below as AB 1000 and AA 0.
                EU.AcilisBakiye(con, 1, a, 1000, 0);
                // A salary of 700 paid from bank A. No bank line is stored for it, yet it appears
                // among A's transfers and in VirmanHareketleri.
                DB.EklePersonelHakedis(con, new frPersonelHakedis { Tarih = Gun, AyId = Gun.Month, CariId = veli, Tahakkuk = 900, BankaId = a, BankaOdeme = 700 });

                var bh = VT.BankaHareketBilgi(con, virman);
                Assert.Equal((500m, a, b), (bh.Tutar, bh.KaynakId, bh.HedefId));
                // Only the fee line comes back for A: transfers and payments are not fees.
                Assert.Equal(masraf, Assert.Single(VT.BankaMasrafHareketler(con, Gun, Gun, a, 1)).Id);
                // the bank's own transfers of this branch, then the salary it paid (not stored)
                Assert.Equal(new[] { 500m, 90m, 700m }, VT.CariVirmanHareketleri(con, Gun, Gun, a, 1).Select(h => h.Tutar));
                // B sees the A-to-B transfer, where it is the target.
                Assert.Equal(new[] { virman }, VT.CariVirmanHareketleri(con, Gun, Gun, b, 1).Select(h => h.Id)); // as the target
                // The B-to-A line reaches A as incoming even though it was recorded in branch s2.
                Assert.Equal(gelen, Assert.Single(VT.CariVirmanHareketleriGelen(con, Gun, Gun, a, 1)).Id);
                // With the flag true, the call for A and s2 finds the line recorded in s2 that
                // comes into A.
                Assert.Equal(gelen, Assert.Single(VT.CariVirmanHareketleriGG(con, Gun, Gun, a, s2, true)).Id);
                // With the flag false, the call for branch 1 and s2 finds the transfer that branch
                // 1 sent to s2's bank.
                Assert.Equal(virman, Assert.Single(VT.CariVirmanHareketleriGG(con, Gun, Gun, 1, s2, false)).Id);

                var bm = Assert.Single(VT.BankaMasraflari(con, Gun, Tarih.GunSonu(Gun), 1));
                // The fee row carries the bank's name as Cari and the expense type's name as
                // Hedef.
                Assert.Equal(("Banka A", "Kira", 98, 15m), (bm.Cari, bm.Hedef, bm.FisTipiId, bm.Tutar));
                var vh = VT.VirmanHareketleri(con, Gun, Tarih.GunSonu(Gun), 1);
                // Each side shows its bank's branch: A is in 1, B in s2, and non-bank accounts in
                // 0. The salary row is 0>0, and yesterday's 7 and the fee are absent.
                Assert.Equal(new[] { $"Banka A>Banka B 500 1>{s2}", "Banka A>Ali 90 1>0", $"Banka B>Banka A 80 {s2}>1", "Banka A>Veli 700 0>0" },
                    vh.Select(k => $"{k.Cari}>{k.Hedef} {k.Tutar:0} {k.KaynakBankaSubeId}>{k.HedefBankaSubeId}"));
                // Four stored bank lines belong to branch 1: the transfer, the fee, the 90 to Ali
                // and yesterday's 7; the line recorded in s2 is not counted.
                Assert.Equal(4, VT.TSBankaHareket(con, 1).Count);
                // Only bank A carries the code M1, so one opening row comes back.
                var acilis = Assert.Single(VT.BankaAcilisBakiyeTpl(con, 1, "M1"));
                Assert.Equal((1000m, 0m), (acilis.AB, acilis.AA));
                Assert.Equal(a, VT.MaasBanka(con, "M1").Id);
                // Branch S2 has bank B, but B is not marked as a salary bank.
                Assert.Null(VT.MaasBanka(con, "S2"));
                Assert.Equal(b, Bilgi.Banka(con, "Banka B").Id);
            }
        }

        [Fact]
        public void CeklerVeSenetler()
        {
            // The cheque module is on for this test only.
            Modul.CekSenet = true;
            using (var con = Kur())
            {
                int ali = Cari(con, "Ali", 1), veli = Cari(con, "Veli", 1), banka = Cari(con, "Banka A", 5, "M1");
                // A received cheque in portfolio (DurumId 1), received today.
                int portfoy = Cek(con, 1, 1, 11, 300, cari: ali, alinan: true);
                // Status 2, endorsed to Veli today; it is listed for both Ali and Veli below.
                int ciroEdilen = Cek(con, 1, 2, 12, 200, cari: ali, ciroCari: veli, ciro: true);
                // Status 2 but with no endorsee and only a received date; for Ali it is listed as
                // AlinanCiro.
                int ciro = Cek(con, 1, 2, 13, 50, cari: ali, alinan: true);
                // A given cheque (TipId 2, DurumId 4) drawn on Banka A and endorsed to Veli.
                int verilen = Cek(con, 2, 4, 14, 400, ciroCari: veli, banka: banka, ciro: true);
                // A payment of 100, changed to 150 on the next line; then a second instalment of
                // 250.
                int odeme = DB.EkleCekOdeme(con, new frCekOdeme { CekId = verilen, Tutar = 100, Tarih = Gun });
                Assert.True(odeme > 0 && verilen > 0, Hatalar(con));
                Assert.Equal(odeme, DB.EkleCekOdeme(con, new frCekOdeme { Id = odeme, CekId = verilen, Tutar = 150, Tarih = Gun }));
                DB.EkleCekOdeme(con, new frCekOdeme { CekId = verilen, Tutar = 250, Tarih = Gun, Taksit = 2 });

                var c = VT.CekBilgi(con, portfoy);
                Assert.Equal((11, 300m, ali, "X"), (c.Numara, c.Tutar, c.CariId, c.AlinanBanka));
                // Returns the payment saved as odeme, now 150, not the instalment of 250.
                Assert.Equal(150m, Bilgi.CekOdemeByCekId(con, verilen).Tutar);

                // These arguments bring back only the portfolio cheque; KalanGun is 10, the days
                // to the due date.
                var portfoydekiler = VT.ListCek(con, 1, 0, ali, 0, 1);
                Assert.Equal(("Ali", "Portföy", 10), (Assert.Single(portfoydekiler).CariAdi, portfoydekiler[0].Durum, portfoydekiler[0].KalanGun));
                var verilenler = VT.ListCek(con, 0, 2, 0, 0, 1);
                // Odenen is the sum of both payments, 150 + 250 = 400, and the status text reads
                // "Tahsil".
                Assert.Equal(("Veli", "Banka A", "Tahsil", 400m), (Assert.Single(verilenler).CiroEdilen, verilenler[0].Banka, verilenler[0].Durum, verilenler[0].Odenen));
                // With all filters 0, the call lists all four cheques of branch 1.
                Assert.Equal(4, VT.ListCek(con, 0, 0, 0, 0, 1).Count);

                // Ids expected for Ali under each kind. AlinanCiroEdilen is empty for Ali because
                // that cheque is listed under Veli, the account it was endorsed to.
                var tipler = new Dictionary<CekEkstreTip, int[]>
                {
                    [CekEkstreTip.AlinanPortfoy] = new[] { portfoy },
                    [CekEkstreTip.AlinanCiro] = new[] { ciro },
                    [CekEkstreTip.AlinanCiroEdilenForAlinan] = new[] { ciroEdilen },
                    [CekEkstreTip.AlinanCiroEdilen] = new int[0],
                };
                foreach (var t in tipler)
                    Assert.Equal(t.Value, VT.ListCekForTip(con, ali, Gun, Gun, t.Key, 1).Select(k => k.Id));
                Assert.Equal(new[] { ciroEdilen }, VT.ListCekForTip(con, veli, Gun, Gun, CekEkstreTip.AlinanCiroEdilen, 1).Select(k => k.Id));
                Assert.Equal(new[] { verilen }, VT.ListCekForTip(con, veli, Gun, Gun, CekEkstreTip.VerilenCiroEdilen, 1).Select(k => k.Id));
                Assert.Equal(new[] { verilen }, VT.ListCekForTip(con, banka, Gun, Gun, CekEkstreTip.VerilenOdenenCekForBanka, 1).Select(k => k.Id));

                // received cheques are credit to the account they came from, given ones debit to the one endorsed to
                Assert.Equal(new[] { "11 0 300", "12 0 200", "13 0 50" }, VT.ListCekForEkstre(con, ali, Gun, Gun, 1).Select(e => $"{e.Aciklama.Split(' ')[0]} {e.Borc:0} {e.Alacak:0}"));
                // Veli is debited with the received cheque endorsed to him (200) and with the
                // given one (400).
                Assert.Equal(new[] { "12 200 0", "14 400 0" }, VT.ListCekForEkstre(con, veli, Gun, Gun, 1).Select(e => $"{e.Aciklama.Split(' ')[0]} {e.Borc:0} {e.Alacak:0}"));
                // The payments of the given cheque endorsed to Veli, one row per payment.
                Assert.Equal(new[] { 150m, 250m }, VT.ListCekForOdeme(con, veli, Gun, Gun, 1).Select(o => o.Tutar));
                Assert.Equal(new[] { "14 150", "14 250" }, VT.VerilenCekForBankaOdeme(con, banka, Gun, Gun).Select(o => $"{o.Numara} {o.Tutar:0}"));
                // each payment of a given cheque leaves the bank with its own amount
                Assert.Equal(new[] { "Banka A>14 ÇEK 150", "Banka A>14 ÇEK 250" }, VT.CekOdemelerForKasa(con, Gun, Gun).Select(k => $"{k.Cari}>{k.Hedef} {k.Tutar:0}"));
            }
        }

        [Fact]
        public void MasrafTipleriVeEkstre()
        {
            using (var con = Kur())
            {
                int banka = Cari(con, "Banka A", 5, "M1");
                int kira = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Kira" });
                int elektrik = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Elektrik" });
                // Kira first, then Elektrik, so the Ids grow in that order.
                Assert.True(elektrik > kira && kira > 0, Hatalar(con));
                // Saving with Id updates the row and returns the same Id; Aktif false drops
                // Elektrik from ListMasrafTipi.
                Assert.Equal(elektrik, DB.EkleMasrafTipi(con, new frMasrafTipi { Id = elektrik, MasrafTipi = "Elektrik", Aktif = false }));
                Assert.Equal(new[] { "Kira" }, VT.ListMasrafTipi(con).Select(m => m.MasrafTipi));
                Assert.False(VT.MasrafTipiBilgi(con, elektrik).Aktif);

                // Two identical expense lines are both kept and both listed; nothing merges them.
                for (int i = 0; i < 2; i++)
                    DB.EkleKasaHareket(con, new frKasaHareket { Tarih = Gun.AddHours(11), Tutar = 100, FisTipiId = 1, KaynakId = kira, SubeId = 1, Aciklama = "ocak" });
                // A bank fee on Kira; in the statement its type is "Banka" and its description is
                // the helper's "h15".
                Banka(con, Gun.AddHours(9), 15, banka, kira, masraf: true);
                // An Elektrik expense, left out of Kira's statement.
                Kasa(con, Gun.AddHours(10), 30, false, 1, elektrik);
                // Three days ago, outside today's range.
                Kasa(con, Gun.AddDays(-3), 60, false, 1, kira);
                // Branch 2, left out of branch 1's statement.
                Kasa(con, Gun.AddHours(12), 45, false, 1, kira, sube: 2);
                Assert.Equal(new[] { "Banka 15 h15", "Nakit 100 OCAK", "Nakit 100 OCAK" },
                    VT.ListMasrafEkstre(con, Gun, Gun, kira, 1).Select(m => $"{m.Tip} {m.Tutar:0} {m.Aciklama}"));
            }
        }

        [Fact]
        public void KasaSayimiVeDevir()
        {
            // With the POS module on, sales payments count in the till.
            Modul.Pos = true;
            using (var con = Kur())
            {
                int kart = Cari(con, "Kart", 5, "M1");
                // A cash sale of 120 on receipt 1 and a card sale of 45 on receipt 2.
                Odeme(con, 1, 120);
                Odeme(con, 2, 45, kart);
                // A counter expense of 30 (type 6, not income).
                Kasa(con, Gun.AddHours(9), 30, false, 6, 0);

                // An empty detail for today and branch 1. The two Hesapla calls below return their
                // totals and also append lines to its KasaHareketleri.
                var pos = new KasaDetay { Tarih = Gun, SubeId = 1, KasaHareketleri = new List<KasaModel>() };
                // Only the cash sale counts: 120.
                Assert.Equal(120m, VT.PosNakitHesapla(con, pos).posNakit);
                // The card sale gives one card total, whose OdemeTipi is the card account's name.
                var kk = Assert.Single(VT.kkCirolarHesapla(con, pos).kkCirolar);
                Assert.Equal((kart, "Kart", 45m), (kk.CariId, kk.OdemeTipi, kk.Tutar));
                // Both appended lines name "POS KASASI" as source; the card total is typed
                // "Banka", not "Kart".
                Assert.Equal(new[] { "POS KASASI>KASA Nakit Gelir 120", "POS KASASI>Kart Banka Gelir 45" }, pos.KasaHareketleri.Select(Satir));

                // Counting the day at 18:00 also stores the day's carry-over row, which
                // ListKasaDevir reads below.
                var kd = VT.KasaDetayCek(con, Gun.AddHours(18), 1);
                Assert.True(kd != null, Hatalar(con));
                // Cash income is the 120 sale, cash expense the 30 counter line, and bank income
                // the 45 card sale.
                Assert.Equal((120m, 30m, 45m, 0m), (kd.gunGelir, kd.gunGider, kd.bankaGiris, kd.bankaCikis));
                // gunBakiye = 120 - 30 = 90 and bankaBakiye = 45 - 0 = 45.
                Assert.Equal((90m, 45m), (kd.gunBakiye, kd.bankaBakiye));

                // The row kept by today's count opens tomorrow, so the list for Gun is empty and
                // the list for Gun + 1 has it.
                Assert.Empty(VT.ListKasaDevir(con, Gun, 1));
                var devir = Assert.Single(VT.ListKasaDevir(con, Gun.AddDays(1), 1));
                Assert.Equal((120m, 30m, 45m, 0m), (devir.NakitGelir, devir.NakitGider, devir.BankaGelir, devir.BankaGider));
                var ertesi = VT.KasaDetayCek(con, Gun.AddDays(1), 1);
                // Tomorrow opens with cash 90 and bank 45; with no movements of its own, its
                // gunBakiye equals the carry-over, 90.
                Assert.Equal((90m, 45m, 90m), (ertesi.devir, ertesi.bankaDevir, ertesi.gunBakiye));

                // The row for Gun exists, so KasaDevir updates it and returns its Id; tomorrow's
                // opening becomes 200 - 30 = 170.
                Assert.Equal(devir.Id, EU.KasaDevir(con, new frKasaDevir { Tarih = Gun, NakitGelir = 200, NakitGider = 30, SubeId = 1 }, Gun));
                Assert.Equal(170m, VT.KasaDetayCek(con, Gun.AddDays(1), 1).devir);
            }
        }

        [Fact]
        public void PersonelHakedis()
        {
            using (var con = Kur())
            {
                int veli = Cari(con, "Veli", 8), ayse = Cari(con, "Ayşe", 8);
                // An accrual of 1000 with 200 paid in cash; the update on the next line keeps the
                // Id and raises the payment to 300.
                int id = DB.EklePersonelHakedis(con, new frPersonelHakedis { Tarih = Gun, AyId = Gun.Month, CariId = veli, Tahakkuk = 1000, Odeme = 200 });
                Assert.True(id > 0, Hatalar(con));
                Assert.Equal(id, DB.EklePersonelHakedis(con, new frPersonelHakedis { Id = id, Tarih = Gun, AyId = Gun.Month, CariId = veli, Tahakkuk = 1000, Odeme = 300 }));
                var h = VT.PersonelHakedisBul(con, veli, Gun);
                Assert.Equal((id, 1000m, 300m), (h.Id, h.Tahakkuk, h.Odeme));

                // a day without a row gets a zero row of its month
                var onceki = Gun.AddDays(-40);
                // Ayşe has no row 40 days back. The call creates one of that month with zero
                // accrual, and the second call returns the same Id, so the row was stored.
                var yeni = VT.PersonelHakedisBul(con, ayse, onceki);
                Assert.Equal((ayse, onceki.Month, 0m), (yeni.CariId, yeni.AyId, yeni.Tahakkuk));
                Assert.Equal(yeni.Id, VT.PersonelHakedisBul(con, ayse, onceki).Id);

                Assert.Equal(new[] { id }, VT.ListPersonelHakedis(con, Gun.AddDays(-7), Gun, veli).Select(p => p.Id));
                // Ayşe's only row is 40 days old, outside the last week.
                Assert.Empty(VT.ListPersonelHakedis(con, Gun.AddDays(-7), Gun, ayse));
                // With 0 as the account, rows of all staff from 40 days back to today: Veli's and
                // Ayşe's.
                Assert.Equal(2, VT.ListPersonelHakedis(con, onceki, Gun, 0).Count);
                // the cash paid out is a cash-book expense to the staff account
                Assert.Equal("KASA>Veli Nakit Gider 300", Satir(Assert.Single(VT.KasaHareketleri(con, Gun, Tarih.GunSonu(Gun), 0, 1))));
            }
        }

        // Cash is the cash sales and the cash book's cash lines; card sales, card collections and money
        // put into a bank count as bank income; bank fees, salaries paid by bank, paid cheques and money
        // sent to another branch's bank as bank expense. Payments on account and of other branches or
        // days count nowhere, and with the POS module off the sales are left out.
        [Fact]
        public void KasaSayimindaNakitVeKart()
        {
            // Both the POS and the cheque modules are on, so sales and cheque payments take part
            // in the count.
            Modul.Pos = true;
            Modul.CekSenet = true;
            using (var con = Kur())
            {
                int s2 = DB.EkleCari(con, new frCari { Ad = "Şube 2", Kod = "S2", Tip = 7, Aktif = true });
                int kart = Cari(con, "Kart", 5, "M1"), a = Cari(con, "Banka A", 5, "M1", maas: true), b = Cari(con, "Banka B", 5, "S2");
                int ali = Cari(con, "Ali", 1), veli = Cari(con, "Veli", 8);
                int kira = DB.EkleMasrafTipi(con, new frMasrafTipi { MasrafTipi = "Kira" });
                Odeme(con, 1, 100);
                Odeme(con, 2, 60, kart);
                // Payment type 99 matches no account; this 50 counts neither as cash nor as card.
                Odeme(con, 3, 50, 99);
                // A payment on account to Ali; counted nowhere.
                Odeme(con, 4, 20, cari: ali);
                // Branch 2 and yesterday: both left out of today's count for branch 1.
                Odeme(con, 5, 1000, sube: 2);
                Odeme(con, 6, 500, tarih: Gun.AddDays(-1));
                Kasa(con, Gun.AddHours(9), 40, true, 2, ali, kart);
                // Type 8 to bank A, not income: 25 leaves the cash and enters the bank, so it is a
                // cash expense and bank income.
                Kasa(con, Gun.AddHours(10), 25, false, 8, a);
                // Type 8, income: 15 comes out of bank A into the cash, so it is cash income and
                // bank expense.
                Kasa(con, Gun.AddHours(11), 15, true, 8, a);
                Banka(con, Gun.AddHours(12), 5, a, kira, masraf: true);
                Banka(con, Gun.AddHours(12), 300, a, b);
                // A salary paid 30 in cash and 200 through bank A.
                DB.EklePersonelHakedis(con, new frPersonelHakedis { Tarih = Gun, AyId = Gun.Month, CariId = veli, Tahakkuk = 230, Odeme = 30, BankaId = a, BankaOdeme = 200 });
                int cek = Cek(con, 2, 4, 14, 400, ciroCari: ali, banka: a, ciro: true);
                // A payment of 70 on a given cheque drawn on bank A.
                DB.EkleCekOdeme(con, new frCekOdeme { CekId = cek, Tutar = 70, Tarih = Gun });

                var kd = VT.KasaDetayCek(con, Gun, 1);
                Assert.True(kd != null, Hatalar(con));
                // Only the cash sale of receipt 1 counts, so posNakit is 100.
                Assert.Equal(100m, kd.posNakit);
                // The card collection (type 2) is in the income list but does not count as cash,
                // so the filter leaves the POS cash line of 100 and the 15 from the bank.
                Assert.Equal(new[] { 100m, 15m }, kd.gunGelirHareketler.Where(k => k.FisTipiId != 2).Select(k => k.Tutar));
                // Cash in: 100 + 15 = 115. Cash out: 25 to the bank + 30 cash salary = 55.
                Assert.Equal((115m, 55m), (kd.gunGelir, kd.gunGider));
                // Bank in: 60 card sale + 40 card collection + 25 deposited = 125. Bank out: 5 fee
                // + 300 to branch S2's bank + 200 salary + 70 cheque + 15 withdrawn = 590.
                Assert.Equal((125m, 590m), (kd.bankaGiris, kd.bankaCikis));

                Modul.Pos = false;
                kd = VT.KasaDetayCek(con, Gun, 1);
                // With POS off, the 100 cash sale and the 60 card sale drop out: cash in 115 - 100
                // = 15 and bank in 125 - 60 = 65; the rest is unchanged.
                Assert.Equal((15m, 55m, 65m, 590m), (kd.gunGelir, kd.gunGider, kd.bankaGiris, kd.bankaCikis));
            }
        }

        // KasaDetayCek keeps the day's totals as one carry-over row per branch and day, however often
        // and at whatever hour the day is counted; the next day's opening sums only this branch's rows.
        [Fact]
        public void DevirSubeVeGunBasinaBirKez()
        {
            using (var con = Kur())
            {
                var dun = Gun.AddDays(-1);
                // Yesterday: a counter income of 100, counted at 10:00; then an expense of 20 and
                // two more counts.
                Kasa(con, dun.AddHours(9), 100, true, 6, 0);
                VT.KasaDetayCek(con, dun.AddHours(10), 1);
                Kasa(con, dun.AddHours(12), 20, false, 6, 0);
                VT.KasaDetayCek(con, dun.AddHours(17), 1);
                VT.KasaDetayCek(con, dun.AddHours(19), 1);
                // A carry-over of 999 for branch 2 on the same day; it must stay apart from branch
                // 1's row.
                EU.KasaDevir(con, new frKasaDevir { Tarih = dun, NakitGelir = 999, SubeId = 2 }, dun);

                var devir = Assert.Single(VT.ListKasaDevir(con, Gun, 1));
                // One row for branch 1, holding the totals of the last count: 100 in and 20 out.
                Assert.Equal((100m, 20m), (devir.NakitGelir, devir.NakitGider));
                Assert.Equal(999m, Assert.Single(VT.ListKasaDevir(con, Gun, 2)).NakitGelir);
                var kd = VT.KasaDetayCek(con, Gun.AddHours(8), 1);
                // Today opens with 100 - 20 = 80; with no movements yet, gunBakiye is the same 80.
                Assert.Equal((80m, 80m), (kd.devir, kd.gunBakiye));
            }
        }
    }
}
