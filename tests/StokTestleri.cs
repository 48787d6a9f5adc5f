// Issue 13: stock movements and stock on hand, counts and the yearly carry-over, production,
// recipes, crates and trays, depot transfers and van sales, serial numbers; then the rules they
// rest on (cost from the recipe, a count that replaces stock, the barcodes of crates and trays).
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
    /// Same collection as the other database tests: run one at a time, since Ayar and Login are
    /// static.
    /// </summary>
    [Collection("vt")]
    public class StokTestleri
    {
        readonly SqlSunucu sunucu;

        public StokTestleri(SqlSunucu sunucu)
        {
            this.sunucu = sunucu;
            // The static settings are reset here, because MaliyetHesapla and
            // StokDegeriSatisFiyatindan are switched on in some tests and never switched back.
            Ayar.SubeId = 1;
            Ayar.MaliyetHesapla = false;
            Ayar.StokDegeriSatisFiyatindan = false;
        }

        int birim, tedarikci, ekmek, un;
        static readonly DateTime Bugun = DateTime.Today, Dun = DateTime.Today.AddDays(-1);

        // A signed-in user, a unit, a supplier, bread (a produced product, Tipi 1, sold at 2) and flour
        // (Tipi 2); with recete, a loaf takes half a unit of flour.
        SqlConnection Kur(bool recete = true)
        {
            var con = sunucu.YeniVeritabani();
            int k = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1", Aktif = true, SubeId = 1 });
            Login.Kullanicim = new frKullanici { Id = k, Ad = "Ali", Parola = "1" };
            birim = DB.EkleBirim(con, new frBirim { Birim = "ad", Aktif = true });
            int ktg = DB.EkleKategori(con, new frKategori { Kategori = "Fırın", Aktif = true });
            tedarikci = DB.EkleCari(con, new frCari { Ad = "Değirmen", Tip = 1, Aktif = true });
            ekmek = DB.EkleUrun(con, new frUrun { UrunAdi = "Ekmek", TezgahFiyat = 2, KategoriId = ktg, BirimId = birim, Aktif = true, Tipi = 1, Uretim = true });
            un = DB.EkleUrun(con, new frUrun { UrunAdi = "Un", KategoriId = ktg, BirimId = birim, Aktif = true, Tipi = 2 });
            if (recete) Recete(con, ekmek, 1, un, 0.5m);
            Assert.True(un > 0, sunucu.Gunluk);
            return con;
        }

        int Recete(SqlConnection con, int urun, decimal orjMiktar, int kullanilan, decimal miktar) =>
            DB.EkleReceteDetay(con, new frReceteDetay { OrjUrunId = urun, OrjBirimId = birim, OrjMiktar = orjMiktar, KullanilanUrunId = kullanilan, KullanilanBirimId = birim, KullanilanMiktar = miktar });

        /// <summary>
        /// A purchase invoice from the supplier. KdvliTutar is quantity × price, e.g. 10 × 4 = 40.
        /// </summary>
        int Alis(SqlConnection con, int urun, decimal miktar, decimal fiyat, DateTime tarih) =>
            DB.EkleFatura(con, new frFatura { CariId = tedarikci, Tip = 1, EvrakTipi = 3, Tarih = tarih, VadeTarihi = tarih, SubeId = 1 },
                new List<frFaturaDetay> { new frFaturaDetay { UrunId = urun, BirimId = birim, Miktar = miktar, Fiyat = fiyat, KdvliTutar = miktar * fiyat } });

        /// <summary>
        /// Every sale is priced at 2. The note can carry a tray barcode, which is how a tray is
        /// matched to a line.
        /// </summary>
        static int Satis(SqlConnection con, int urun, decimal miktar, DateTime tarih, int fisNo = 1, int cariId = 0, string aciklama = "") =>
            DB.EkleFis(con, new frFis { FisNo = fisNo, UrunId = urun, SatisFiyat = 2, Miktar = miktar, SubeId = 1, Tarih = tarih, CariId = cariId, Aciklama = aciklama });

        /// <summary>
        /// Form and Islem are added so the failing step is named.
        /// </summary>
        string Hatalar(SqlConnection con) => string.Join("\n", con.Query<string>("select concat(Form, ' ', Islem, ' ', Exc) from frLog")) + sunucu.Gunluk;

        [Fact]
        public void StokHareketleriVeEldekiStok()
        {
            using (var con = Kur())
            {
                Assert.True(Alis(con, un, 10, 4, Bugun) > 0, Hatalar(con));
                // One second after the purchase, so the two movements list in that order.
                Satis(con, ekmek, 2, Bugun.AddSeconds(1), fisNo: 7);

                var h = VT.StokHareketleri(con, Bugun, Bugun.AddDays(1));
                Assert.Equal(new[] { "Fatura Giriş Un 10 4 Değirmen", "Fiş Çıkış Ekmek 2 2 Fiş 7" }, h.Select(x => $"{x._EvrakTipi} {x._IslemTipi} {x.UrunAdi} {x.Miktar:0.#} {x.Fiyat:0.#} {x.Aciklama}"));

                // the flour taken by the loaves' recipe is among the exits
                var ozet = VT.ListStokHareket(con, Bugun, Bugun, 0, 1);
                // Flour goes out by 1: 2 loaves × 0.5.
                Assert.Equal(new[] { "Ekmek 0 2", "Un 10 1" }, ozet.Select(x => $"{x.UrunAdi} {x.Giris:0.#} {x.Cikis:0.#}"));

                var ekstre = VT.ListStokEkstre(con, Bugun, Bugun.AddDays(1), un, 1);
                // The recipe's exit of flour is priced 0, with the bread's name as its note.
                Assert.Equal(new[] { "1 3 10 4 Değirmen", "2 1 1 0 Ekmek" }, ekstre.Select(x => $"{x.Tip} {x.EvrakTipi} {x.Miktar:0.#} {x.Fiyat:0.#} {x.Aciklama}"));
                Assert.Equal("2 1 2 Fiş 7", VT.ListStokEkstre(con, Bugun, Bugun.AddDays(1), ekmek, 1).Select(x => $"{x.Tip} {x.EvrakTipi} {x.Miktar:0.#} {x.Aciklama}").Single());

                // Flour 10 − 1 = 9. Bread, never produced or bought, goes to −2. Branch 2 has no
                // movements at all.
                Assert.Equal(9m, VT.StokKac(con, 1, un));
                Assert.Equal(-2m, VT.StokKac(con, 1, ekmek));
                Assert.Equal(0m, VT.StokKac(con, 2, un));

                Assert.Equal(4m, VT.SonAlisBul(con, 1, un));
                // Bread was never bought, so its last purchase price is 0.
                Assert.Equal(0m, VT.SonAlisBul(con, 1, ekmek));

                // cost: the last purchase, else the recipe's (half a unit of flour at 4)
                var fiyat = VT.ListFiyatRaporu(con, 0, 0, 1, 0);
                // Bread has no purchase, so its cost comes from the recipe: 0.5 × 4 = 2. Flour's
                // cost is its last purchase, 4.
                Assert.Equal(new[] { $"{ekmek} Ekmek 0 0 2", $"{un} Un 4 4 4" }, fiyat.Select(x => $"{x.Id} {x.UrunAdi} {x.AlisFiyati:0.#} {x.SonAlis:0.#} {x.Maliyet:0.#}"));
                Assert.Equal(new[] { un }, VT.ListFiyatRaporu(con, 2, 0, 1, 0).Select(x => x.Id));
                Assert.Equal(new[] { ekmek }, VT.ListFiyatRaporu(con, 0, 1, 1, ekmek).Select(x => x.Id));
                Assert.Empty(VT.ListFiyatRaporu(con, 0, 2, 1, 0));
            }
        }

        [Fact]
        public void SayimVeDevir()
        {
            using (var con = Kur())
            {
                Alis(con, un, 10, 4, Dun);
                // Counted 9 against 10 on record, at noon yesterday.
                int id = DB.EkleSayim(con, new frSayim { UrunId = un, EskiMiktar = 10, YeniMiktar = 9, Tarih = Dun.AddHours(12), SubeId = 1 });
                Assert.True(id > 0, Hatalar(con));
                // Saving with the Id updates the count in place.
                Assert.Equal(id, DB.EkleSayim(con, new frSayim { Id = id, UrunId = un, EskiMiktar = 10, YeniMiktar = 8, Tarih = Dun.AddHours(12), SubeId = 1 }));
                // a second count of the same day replaces the first
                Assert.True(VT.SayimGir(con, Dun, 10, 7, un, false, 1));
                // Only one count of the day is left, 10 → 7.
                Assert.Equal(new[] { $"{un} 10 7" }, VT.TSSayimlar(con, 1).Select(s => $"{s.UrunId} {s.EskiMiktar:0.#} {s.YeniMiktar:0.#}"));
                Assert.Empty(VT.TSSayimlar(con, 2));

                // yesterday's sheet: 10 on record, 7 counted, 3 short, valued at the purchase price 4
                var say = VT.ListStokSay(con, Dun, 0, 1, 0, 0, 0);
                // 7 − 10 = −3, at 4 each = −12. Bread has no count, so its row is all zeros.
                Assert.Equal(new[] { "Ekmek 0 0 0 0", "Un 10 7 -3 -12" }, say.Select(s => $"{s.UrunAdi} {s.EskiMiktar:0.#} {s.SayimMiktari:0.#} {s.Fark:0.#} {s.FarkTutari:0.#}"));
                // StokDegeri is the 10 on record × 4 = 40.
                Assert.Equal(40m, say[1].StokDegeri);
                Ayar.StokDegeriSatisFiyatindan = true;
                // Flour has no sale price, so the value from the sale price is 0.
                Assert.Equal(0m, VT.ListStokSay(con, Dun, 0, 1, un, 0, 0).Single().StokDegeri);
                Assert.Equal(new[] { 2m }, VT.ListStokSay(con, Dun, 1, 1, 0, 0, 0).Select(s => s.TezgahFiyat));

                Satis(con, ekmek, 2, Bugun);
                // The count of 7 replaces the stock, and two loaves take 1: 7 − 1 = 6.
                Assert.Equal(6m, VT.StokKac(con, 1, un));

                // the carry-over: each product's stock becomes a count dated now
                Assert.True(VT.DevirDataBosalt(con), Hatalar(con));
                var devir = VT.TSSayimlar(con, 1).Where(s => s.Tarih.Date == Bugun).OrderBy(s => s.UrunId);
                Assert.Equal(new[] { $"{ekmek} -2 -2", $"{un} 6 6" }, devir.Select(s => $"{s.UrunId} {s.EskiMiktar:0.#} {s.YeniMiktar:0.#}"));
                // The carry-over leaves the stock where it was.
                Assert.Equal(6m, VT.StokKac(con, 1, un));
            }
        }

        [Fact]
        public void UretimFireKalan()
        {
            using (var con = Kur(recete: false))
            {
                // A production row of 12, written directly; UretimGir below replaces it.
                Assert.True(DB.EkleUretim(con, new frUretim { UrunId = ekmek, Miktar = 12, Tarih = Bugun, SubeId = 1, OlusturanId = Login.Kullanicim.Id }) > 0, Hatalar(con));
                // Yesterday's leftover 3 becomes today's Dunden.
                Assert.True(VT.KalanGir(con, Dun, 3, ekmek, false, 1));
                // production is written over, then added to
                Assert.True(VT.UretimGir(con, Bugun, 10, ekmek, false, 1));
                Assert.True(VT.UretimGirUstuneEkle(con, Bugun, 5, ekmek, false, 1));
                Assert.True(VT.FireGir(con, Bugun, 1, ekmek, false, 1));
                Assert.True(VT.PersonelGir(con, Bugun, 1, ekmek, false, 1));
                Assert.True(VT.KalanGir(con, Bugun, 2, ekmek, false, 1));
                Satis(con, ekmek, 4, Bugun.AddHours(1));

                var u = VT.ListUretim(con, Bugun, 1).Single();
                Assert.Equal(new object[] { ekmek, "Ekmek", 3m, 15m, 4m, 1m, 1m, 2m, 2m },
                    new object[] { u.UrunId, u.UrunAdi, u.Dunden, u.Uretim, u.PosSatis, u.Fire, u.Personel, u.Kalan, u.TezgahFiyat });
                // 3 from yesterday + 15 made - (4 sold + 1 waste + 1 staff + 2 left) = 10 on the counter
                Assert.Equal(new[] { 10m, 20m }, new[] { u.Tezgah, u.TezgahTutar });

                // With the delete flag set, the waste entry is removed and Fire drops to 0.
                Assert.True(VT.FireGir(con, Bugun, 0, ekmek, true, 1));
                Assert.Equal(0m, VT.ListUretim(con, Bugun, 1).Single().Fire);
                Assert.Equal(new[] { "bugün 15 0 0", "dün 0 0 3", "bugün 0 1 0", "bugün 0 0 2" },
                    VT.TSUretim(con, 1).Select(r => $"{(r.Tarih == Dun ? "dün" : "bugün")} {r.Miktar:0.#} {r.Personel:0.#} {r.Kalan:0.#}"));
            }
        }

        [Fact]
        public void Receteler()
        {
            using (var con = Kur(recete: false))
            {
                int id = Recete(con, ekmek, 1, un, 0.4m);
                Assert.True(id > 0, Hatalar(con));
                // The update makes it 2 loaves for 1 unit of flour.
                Assert.Equal(id, DB.EkleReceteDetay(con, new frReceteDetay { Id = id, OrjUrunId = ekmek, OrjBirimId = birim, OrjMiktar = 2, KullanilanUrunId = un, KullanilanBirimId = birim, KullanilanMiktar = 1 }));

                var r = VT.ListRecete(con).Single();
                Assert.Equal("2 ad Ekmek için 1 ad Un gerekiyor",
                    $"{r.OrjinalMiktar:0.#} {r.OrjinalBirim} {r.OrjinalUrun} {r.icin} {r.KullanilanMiktar:0.#} {r.KullanilanBirim} {r.KullanilanUrun} {r.gerekiyor}");

                Alis(con, un, 10, 3, Bugun);
                // 1 flour × 3 over 2 loaves = 1.5 per loaf.
                var d = VT.ListReceteDetay(con, 1, ekmek, Bugun).Single();
                Assert.Equal(new object[] { un, "Un", 3m, 1.5m }, new object[] { d.KullanilanUrunId, d.UrunAdi, d.SonAlis, d.BirimMaliyet });
                Assert.Equal(new[] { "Un" }, VT.TepsiBarkodHammadde(con, ekmek).Select(x => x.UrunAdi));

                // a bill of 3 loaves (6) less a discount of 1: a walk-in pays exactly 5, an account 5 or more
                Satis(con, ekmek, 3, Bugun, fisNo: 9);
                DB.EkleFisIskonto(con, new frFisIskonto { FisNo = 9, SubeId = 1, Tutar = 1 });
                // 3 × 2 − 1 = 5 is due. Receipt 0 has no lines and gives false.
                Assert.Equal(new[] { true, false, true, false, false },
                    new[] { VT.ParcaliKontrol(con, 9, 5, 0, 1, 0), VT.ParcaliKontrol(con, 9, 6, 0, 1, 0), VT.ParcaliKontrol(con, 9, 6, tedarikci, 1, 0),
                            VT.ParcaliKontrol(con, 9, 4, tedarikci, 1, 0), VT.ParcaliKontrol(con, 0, 0, 0, 1, 0) });
            }
        }

        [Fact]
        public void KoliVeTepsiler()
        {
            using (var con = Kur())
            {
                // Tray Id 1 with 12 gives "0012"; tray Id 2 with 1.5 gives "0015".
                var t1 = VT.TepsiBarkodOlustur(con, ekmek, birim, 12, Bugun.AddDays(3), 1, 1);
                var t2 = VT.TepsiBarkodOlustur(con, ekmek, birim, 1.5m, Bugun.AddDays(3), 1, 1);
                Assert.Equal(new[] { "660000010012", "660000020015" }, new[] { t1?.Barkod, t2?.Barkod });
                // Crate Id 1 holding 2: 77, then 00001, then 00002.
                var koli = VT.KoliBarkodOlustur(con, 0, 2, 1, 1, true);
                Assert.Equal("770000100002", koli?.Barkod);
                int kd = DB.EkleKoliDetay(con, new frKoliDetay { KoliId = koli.Id, TepsiId = t1.Id });
                // Adding the same tray to the same crate again returns the existing row's Id.
                Assert.Equal(kd, DB.EkleKoliDetay(con, new frKoliDetay { KoliId = koli.Id, TepsiId = t1.Id }));
                DB.EkleKoliDetay(con, new frKoliDetay { KoliId = koli.Id, TepsiId = t2.Id });

                Assert.Equal(new object[] { "770000100002", 1, Bugun }, new object[] { VT.KoliBilgi(con, koli.Id).Barkod, VT.KoliBilgi(con, koli.Id).DepoId, VT.KoliBilgi(con, koli.Id).Tarih });
                // Spaces around the barcode are trimmed; a blank one finds nothing.
                var cek = VT.BarkodCekTepsi(con, " 660000020015 ");
                Assert.Equal(new object[] { t2.Id, "Ekmek", "ad", 1.5m, koli.Barkod }, new object[] { cek.Id, cek.UrunAdi, cek.Birim, cek.Miktar, cek.Koli });
                Assert.Null(VT.BarkodCekTepsi(con, "  "));
                Assert.Equal(new[] { t1.Id, t2.Id }, VT.ListKoliDetay(con, koli.Barkod).Select(t => t.Id));
                Assert.Equal(new[] { "660000010012 770000100002", "660000020015 770000100002" }, VT.ListKoli(con, Bugun, Bugun).Select(t => t.Barkod + " " + t.Koli));
                // Crates are listed by their date, so yesterday has none.
                Assert.Empty(VT.ListKoli(con, Dun, Dun));
                Assert.Equal(new[] { "Ekmek ad", "Ekmek ad" }, VT.ListTepsi(con).Select(t => t.UrunAdi + " " + t.Birim));
                Assert.Equal(Bugun.AddDays(3), Bilgi.Tepsi(con, t1.Id).SKT);

                // a tray rung up by its barcode: listed as unmatched until linked to its receipt line
                Assert.Empty(VT.KoliIcerikSatildiMiList(con, koli.Barkod));
                // The sold line's note is the tray's barcode, which is how it is matched.
                int satir = Satis(con, ekmek, 1.5m, Bugun, fisNo: 12, aciklama: t2.Barkod);
                Assert.Equal(new[] { "660000020015 12" }, VT.ListEslesmeyenler(con).Select(e => e.TepsiBarkod + " " + e.FisNo));
                Assert.Equal(new[] { koli.Id }, VT.KoliIcerikSatildiMiList(con, koli.Barkod).Select(k => k.Id));
                // Until it is linked, the line has no tray.
                Assert.Null(VT.TepsiForFisId(con, satir, 1));
                Assert.True(VT.DuzeltEslesmeyenler(con));
                Assert.Empty(VT.ListEslesmeyenler(con));
                Assert.Equal(t2.Id, VT.TepsiForFisId(con, satir, 1).Id);
                // After the link, the line's note is the crate's barcode.
                Assert.Equal(koli.Barkod, VT.FisDetayBilgi(con, satir).Aciklama);

                // trays and crates written directly, then saved again under their Id
                int t3 = DB.EkleTepsi(con, new frTepsi { UrunId = un, BirimId = birim, Miktar = 5, Barkod = "x", SKT = Bugun, SubeId = 1, Tarih = Bugun });
                // Saving under the Id also ties the tray to the receipt line.
                Assert.Equal(t3, DB.EkleTepsi(con, new frTepsi { Id = t3, UrunId = un, BirimId = birim, Miktar = 6, Barkod = "y", SKT = Bugun, SubeId = 1, Tarih = Bugun, FisId = satir, FisNo = 12 }));
                Assert.Equal("y 6 12", $"{Bilgi.Tepsi(con, t3).Barkod} {Bilgi.Tepsi(con, t3).Miktar:0.#} {Bilgi.Tepsi(con, t3).FisNo}");
                int k2 = DB.EkleKoli(con, new frKoli { Barkod = "k", DepoId = 2, SubeId = 1, Tarih = Bugun });
                Assert.Equal(k2, DB.EkleKoli(con, new frKoli { Id = k2, Barkod = "k2", DepoId = 3, SubeId = 1, Tarih = Bugun }));
                Assert.Equal("k2 3", VT.KoliBilgi(con, k2).Barkod + " " + VT.KoliBilgi(con, k2).DepoId);

                // deleting a crate drops its trays from it; a crate of branch 2 is kept whole
                int k3 = DB.EkleKoli(con, new frKoli { Barkod = "k3", SubeId = 2, Tarih = Bugun });
                DB.EkleKoliDetay(con, new frKoliDetay { KoliId = k3, TepsiId = t3 });
                // The current branch is 1, so branch 2's crate can't be deleted.
                Assert.False(DB.SilEntity(con, "frKoli", k3));
                Assert.True(DB.SilEntity(con, "frKoli", koli.Id));
                // Deleting crate 1 removed its tray rows; only k3's remain.
                Assert.Equal(new[] { k3 }, con.Query<int>("select KoliId from frKoliDetay"));
            }
        }

        [Fact]
        public void DepoTransferVeAracSatis()
        {
            using (var con = Kur(recete: false))
            {
                int id = Ekle.DepoTransfer(con, new frDepoTransfer { SubeId = 1, KaynakDepoId = 1, HedefDepoId = 2, Tarih = Bugun.AddHours(9), KullaniciId = Login.Kullanicim.Id, UrunId = un, Miktar = 2.5m });
                Assert.True(id > 0, Hatalar(con));
                // Saving with the Id updates the same transfer: only one row remains, with the new
                // values.
                Assert.Equal(id, Ekle.DepoTransfer(con, new frDepoTransfer { Id = id, SubeId = 1, KaynakDepoId = 2, HedefDepoId = 1, Tarih = Bugun.AddHours(10), KullaniciId = Login.Kullanicim.Id, UrunId = un, Miktar = 3 }));
                var dt = con.Query<frDepoTransfer>("select * from frDepoTransfer").Single();
                Assert.Equal(new object[] { 2, 1, Bugun.AddHours(10), un, 3m }, new object[] { dt.KaynakDepoId, dt.HedefDepoId, dt.Tarih, dt.UrunId, dt.Miktar });

                int a = Ekle.AracSatis(con, new frAracSatis { FisNo = 4, Tarih = Bugun.AddHours(9), UrunId = ekmek, Miktar = 2, Fiyat = 2.5m });
                Assert.True(a > 0, Hatalar(con));
                Assert.Equal(a, Ekle.AracSatis(con, new frAracSatis { Id = a, FisNo = 4, Tarih = Bugun.AddHours(9), UrunId = ekmek, Miktar = 3, Fiyat = 2.5m }));
                var arac = con.Query<frAracSatis>("select * from frAracSatis").Single();
                Assert.Equal(new object[] { 4, ekmek, 3, 2.5m }, new object[] { arac.FisNo, arac.UrunId, arac.Miktar, arac.Fiyat });

                // the van's stock: 40 loaded less 15 sold
                int yukleme = con.Query<int>("select Id from frCari where Ad = N'ARAÇ YÜKLEME'").Single();
                int satis = con.Query<int>("select Id from frCari where Ad = N'ARAÇ SATIŞ'").Single();
                Assert.Empty(VT.ListUrunForAracSatis(con));
                Satis(con, ekmek, 40, Bugun, fisNo: 1, cariId: yukleme);
                Satis(con, ekmek, 15, Bugun, fisNo: 2, cariId: satis);
                // Flour was sold but never loaded, so it stays off the van list.
                Satis(con, un, 5, Bugun, fisNo: 3, cariId: satis);
                // 40 loaded − 15 sold = 25.
                Assert.Equal(new[] { "Ekmek 25" }, VT.ListUrunForAracSatis(con).Select(u => $"{u.UrunAdi} {u.Stok:0.#}"));
            }
        }

        [Fact]
        public void SeriNoTakibi()
        {
            using (var con = Kur(recete: false))
            {
                int b = Ekle.BktsGelenBildirim(con, new frBktsGelenBildirim { DokumanNo = "IRS-1", Tarih = Bugun, GonderenFirma = "Tarım AŞ" });
                Assert.True(Ekle.BktsGelenBildirimDetay(con, new frBktsGelenBildirimDetay { GelenBildirimId = b, UrunId = un, UrunGtin = "869", SeriNo = "S1", PartiNo = "P1",
                    UretimTarihi = Bugun.AddMonths(-2), SKT = Bugun.AddYears(1), Durum = "Stokta" }) > 0, Hatalar(con));

                // Mode 0 compares the notice's own date.
                var s1 = VT.RprSeriNoTakip(con, Bugun, Bugun, 0).Single();
                Assert.Equal(new object[] { "IRS-1", "Tarım AŞ", "Un", "869", "S1", "P1", Bugun.AddMonths(-2), Bugun.AddYears(1), "Stokta", Bugun },
                    new object[] { s1.DokumanNo, s1.GonderenFirma, s1.UrunAdi, s1.UrunGtin, s1.SeriNo, s1.PartiNo, s1.UretimTarihi, s1.SKT, s1.Durum, s1.Tarih });
                // the date compared: 1 the production date, 2 the expiry date, else the notice's
                Assert.Single(VT.RprSeriNoTakip(con, Bugun.AddMonths(-2), Bugun.AddMonths(-2), 1));
                Assert.Empty(VT.RprSeriNoTakip(con, Bugun, Bugun, 1));
                Assert.Single(VT.RprSeriNoTakip(con, Bugun.AddYears(1), Bugun.AddYears(1), 2));
                Assert.Empty(VT.RprSeriNoTakip(con, Bugun, Bugun, 2));
            }
        }

        // Rules

        [Fact]
        public void MaliyetRecetedenGelir()
        {
            using (var con = Kur(recete: false))
            {
                // a sandwich (2 per recipe) takes 1 loaf; a loaf (never bought) takes 0.5 flour and 0.1 salt;
                // salt (never bought) is 2 units of rock salt per unit
                int sandvic = DB.EkleUrun(con, new frUrun { UrunAdi = "Sandviç", BirimId = birim, Aktif = true, Tipi = 1 });
                int tuz = DB.EkleUrun(con, new frUrun { UrunAdi = "Tuz", BirimId = birim, Aktif = true, Tipi = 2 });
                int kayaTuzu = DB.EkleUrun(con, new frUrun { UrunAdi = "Kaya tuzu", BirimId = birim, Aktif = true, Tipi = 2 });
                Recete(con, sandvic, 2, ekmek, 1);
                Recete(con, ekmek, 1, un, 0.5m);
                Recete(con, ekmek, 1, tuz, 0.1m);
                Recete(con, tuz, 1, kayaTuzu, 2);
                Alis(con, un, 10, 3, Bugun);
                Alis(con, un, 10, 100, Bugun.AddDays(1)); // after the day costed: not used
                Alis(con, kayaTuzu, 10, 5, Bugun);

                // a loaf: 0.5 * 3 of flour + 0.1 * (2 * 5) of salt = 2.5; half a loaf per sandwich = 1.25
                var sandvicRecete = VT.ListReceteDetay(con, 1, sandvic, Bugun).Single();
                // A sandwich is never bought, so its last purchase is 0.
                Assert.Equal(new object[] { 0m, 1.25m }, new object[] { sandvicRecete.SonAlis, sandvicRecete.BirimMaliyet });
                // Flour 0.5 × 3 = 1.5; salt 0.1 × 10 = 1.
                Assert.Equal(new[] { 1.5m, 1m }, VT.ListReceteDetay(con, 1, ekmek, Bugun).Select(d => d.BirimMaliyet));
                // 2 × 5 of rock salt = 10.
                Assert.Equal(new[] { 10m }, VT.ListReceteDetay(con, 1, tuz, Bugun).Select(d => d.BirimMaliyet));
                Assert.Empty(VT.ListReceteDetay(con, 2, un, Bugun));

                // the price report: the procedure costs one recipe level; with MaliyetHesapla the recipe
                // is rolled up, and a product bought costs its last purchase
                decimal Maliyet(int urun) => VT.ListFiyatRaporu(con, 0, 0, 1, urun).Single().Maliyet;
                // One level only: bread has no purchase, so the sandwich costs 0. Flour's 100 is
                // its latest purchase, even though it is dated tomorrow.
                Assert.Equal(new[] { 0m, 100m, 10m }, new[] { Maliyet(sandvic), Maliyet(un), Maliyet(tuz) });
                Ayar.MaliyetHesapla = true;
                // Rolled up, the sandwich costs 2.5 / 2 = 1.25. Flour still costs its last
                // purchase.
                Assert.Equal(new[] { 1.25m, 100m, 10m }, new[] { Maliyet(sandvic), Maliyet(un), Maliyet(tuz) });
            }
        }

        [Fact]
        public void SayimStokunYerineGecer()
        {
            using (var con = Kur())
            {
                Alis(con, un, 10, 4, Dun.AddDays(-1));
                Satis(con, ekmek, 4, Dun.AddDays(-1).AddHours(1));
                // 10 bought − 4 loaves × 0.5 = 8.
                Assert.Equal(8m, VT.StokKac(con, 1, un));
                // yesterday's count of 20 stands for all that came before it; today's sale takes 1 from it
                Assert.True(VT.SayimGir(con, Dun, 8, 20, un, false, 1));
                Satis(con, ekmek, 2, Bugun);
                // 20 − 2 × 0.5 = 19.
                Assert.Equal(19m, VT.StokKac(con, 1, un));
                Assert.Equal(new[] { 8m, 20m }, VT.ListStokSay(con, Dun, 0, 1, un, 0, 0).Select(s => new[] { s.EskiMiktar, s.SayimMiktari }).Single());
                // a count made today holds from the end of the day
                Assert.True(VT.SayimGir(con, Bugun, 19, 30, un, false, 1));
                // Today's count doesn't change today's stock; it holds from the end of the day.
                Assert.Equal(19m, VT.StokKac(con, 1, un));
                Assert.Equal(new[] { 19m, 30m }, VT.ListStokSay(con, Bugun, 0, 1, un, 0, 0).Select(s => new[] { s.EskiMiktar, s.SayimMiktari }).Single());
                // Tomorrow's sheet starts from the 30 counted today.
                Assert.Equal(30m, VT.ListStokSay(con, Bugun.AddDays(1), 0, 1, un, 0, 0).Single().EskiMiktar);
                // a count deleted: the movements count again
                Assert.True(VT.SayimGir(con, Dun, 0, 0, un, true, 1));
                // Without yesterday's count: 10 − 2 − 1 = 7.
                Assert.Equal(7m, VT.StokKac(con, 1, un));

                // below the minimum or above the maximum
                DB.EkleUrun(con, new frUrun { UrunAdi = "Maya", BirimId = birim, Aktif = true, Tipi = 2, MinSeviye = 1, MaxSeviye = 5 });
                // Maya has no stock, below its minimum of 1.
                Assert.Equal(new[] { 1m }, VT.ListStokSay(con, Bugun, 2, 1, 0, 1, 0).Select(s => s.MinSeviye));
                Assert.Equal(new[] { 7m }, VT.ListStokSay(con, Bugun, 2, 1, 0, 2, 0).Select(s => s.EskiMiktar));
            }
        }

        [Fact]
        public void KoliVeTepsiBarkoduKimliktenVeMiktardan()
        {
            using (var con = Kur(recete: false))
            {
                // a tray: 66, its Id in 6 digits, its quantity's digits in 4
                Assert.Equal("660000010250", VT.TepsiBarkodOlustur(con, ekmek, birim, 2.50m, Bugun, 1, 1).Barkod);
                // a zero quantity makes no tray; one of 5 digits leaves the tray without a barcode
                Assert.Null(VT.TepsiBarkodOlustur(con, ekmek, birim, 0, Bugun, 1, 1));
                // The tray is still saved, as Id 2, with an empty barcode; the two-row list shows
                // it.
                Assert.Null(VT.TepsiBarkodOlustur(con, ekmek, birim, 12345, Bugun, 1, 1));
                Assert.Equal(new[] { "660000010250", "" }, VT.ListTepsi(con).Select(t => t.Barkod));

                // a crate: 77, its Id in 5 digits, its quantity without its decimal zeros in 5
                Assert.Equal("770000100125", VT.KoliBarkodOlustur(con, 0, 12.5m, 1, 1, false).Barkod);
                Assert.Equal("770000201234", VT.KoliBarkodOlustur(con, 0, 1234, 1, 1, true).Barkod);
                // Six digits don't fit: no crate is returned, though crate 3 is still saved with
                // an empty barcode.
                Assert.Null(VT.KoliBarkodOlustur(con, 0, 123456, 1, 1, false));
                Assert.Equal("", VT.KoliBilgi(con, 3).Barkod);
                // Id 4: whole numbers keep their zeros, so 20 gives "00020".
                Assert.Equal("770000400020", VT.KoliBarkodOlustur(con, 0, 20, 1, 1, true).Barkod);
            }
        }
    }
}
