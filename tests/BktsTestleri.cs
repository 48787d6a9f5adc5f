// The product-tracking service (issue 17): BKTS's calls through the library, against the service's
// stand-in (stubs/Bkts, answering from its bkts.json) and the SQL Server one.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Lib;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The product-tracking service's stand-in (stubs/Bkts), started as ServisSunucu starts stubs/Servis.</summary>
    public sealed class BktsSunucu : ServisSunucu
    {
        public BktsSunucu() : base("Bkts") { }
    }

    [Collection("vt")]
    public class BktsTestleri : IClassFixture<BktsSunucu>
    {
        // The business's account in stubs/Bkts/bkts.json, and a maker that ships to it.
        const string Gln = "8680000000109", Uretici = "8680000000017";
        readonly SqlSunucu sunucu;
        readonly BktsSunucu bkts;

        public BktsTestleri(SqlSunucu sunucu, BktsSunucu bkts)
        {
            this.sunucu = sunucu;
            this.bkts = bkts;
            Ayar.BktsUrl = bkts.Adres;
            Ayar.BktsKullaniciAdi = "yesilvadi";
            Ayar.BktsParola = "Bayi.2024";
            Ayar.BktsGln = Gln;
            Ayar.BktsKey = "4f1c2a9e-bayi-0109";
            Ayar.BktsToken = null;
        }

        static frBktsGelenBildirim Bildirim(SqlConnection con, string baslikId) => BKTS.GelenBildirimList(con).Single(b => b.BaslikId == baslikId);

        // Stores a listed notice and its items as the till does, and gives the notice's Id.
        static int Kaydet(SqlConnection con, frBktsGelenBildirim b)
        {
            int id = Ekle.BktsGelenBildirim(con, b);
            foreach (var d in b.Detaylar)
            {
                d.GelenBildirimId = id;
                Ekle.BktsGelenBildirimDetay(con, d);
            }
            return id;
        }

        [Fact]
        public void GirisVeHesapAdi()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                string token = BKTS.GetToken(con);

                Assert.NotEqual("", token);
                Assert.Equal(token, Ayar.BktsToken);
                Assert.Equal("yesilvadi // Yeşil Vadi Tarım Bayii", BKTS.GetFirmaAdi(con));
                Assert.Equal("yesilvadi // Yeşil Vadi Tarım Bayii", Ayar.BktsFirmaAdi);
            }
        }

        [Fact]
        public void GlnFirmasiVeGtinUrunu()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                BKTS.GetToken(con);

                Assert.Equal("Anadolu Zirai İlaç Üretim A.Ş.", BKTS.GlnToFirmaAdi(con, Uretici));
                Assert.Equal("Bakırlı Fungisit 1 L", BKTS.GtinToUrunAdi(con, "08680000100011"));
            }
        }

        [Fact]
        public void GelenBildirimlerKaydedilipKarekodlaOkunur()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                BKTS.GetToken(con);

                var liste = BKTS.GelenBildirimList(con);

                // Only this business's notices of the last 100 days: H-1003 went to another dealer, H-1004 is 150 days old.
                Assert.Equal(new[] { "H-1001", "H-1002" }, liste.Select(b => b.BaslikId).OrderBy(x => x));
                var b1 = liste.Single(b => b.BaslikId == "H-1001");
                Assert.Equal((Uretici, Gln, "IRS2024001", DateTime.Today.AddDays(-3), 2, "Anadolu Zirai İlaç Üretim A.Ş."),
                    (b1.IslemiYapanGln, b1.AliciGln, b1.DokumanNo, b1.Tarih, b1.UrunSayisi, b1.GonderenFirma));
                int id = Kaydet(con, b1);

                var d = VT.KarekodCek(con, b1.Detaylar[0].UrunKarekod);
                Assert.Equal((id, "08680000100011", "L2401", "SN0001", new DateTime(2024, 1, 10), new DateTime(2027, 1, 10), "PLT01", "KL01", "Gönderildi"),
                    (d.GelenBildirimId, d.UrunGtin, d.PartiNo, d.SeriNo, d.UretimTarihi, d.SKT, d.PaletNo, d.KoliNo, d.Durum));
                Assert.Equal(("IRS2024001", "Anadolu Zirai İlaç Üretim A.Ş.", DateTime.Today.AddDays(-3)), (d.Ana.DokumanNo, d.Ana.GonderenFirma, d.Ana.Tarih));
                // An item without carrier labels is kept with empty ones; an unknown code finds nothing.
                Assert.Equal(("", ""), (VT.KarekodCek(con, b1.Detaylar[1].UrunKarekod).PaletNo, VT.KarekodCek(con, b1.Detaylar[1].UrunKarekod).KoliNo));
                Assert.Null(VT.KarekodCek(con, "0108680000999999"));
            }
        }

        [Fact]
        public void AlisBildirimiOnaylanir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                BKTS.GetToken(con);
                var b = Bildirim(con, "H-1001");
                int id = Kaydet(con, b);

                Assert.Equal("Mal Kabul Başarılı!", BKTS.AlisBildirimi(con, id));

                var sonra = Bildirim(con, "H-1001");
                Assert.Equal("Onaylandı", sonra.BaslikDurumu);
                Assert.All(sonra.Detaylar, d => Assert.Equal("Alındı", d.Durum));
                // What the service received: the business's GLN and, in the header, it as sender, the shipper as receiver, both items.
                var onay = JObject.Parse(File.ReadAllText(Path.Combine(bkts.VeriKlasoru, "bkts.json")))["Onaylar"].Single(o => (string)o["BaslikId"] == "H-1001");
                var baslik = JObject.Parse((string)onay["DocumentHeader"]);
                Assert.Equal((Gln, Gln, Uretici, "P", "IRS2024001", b.Tarih.ToString("yyyy-MM-dd")),
                    ((string)onay["Gln"], (string)baslik["sender"], (string)baslik["receiver"], (string)baslik["actionType"], (string)baslik["documentNumber"], (string)baslik["documentDate"]));
                Assert.Equal(new[] { "SN0001", "SN0002" }, JArray.Parse((string)onay["DocumentDetail"]).Select(x => (string)x["serialNumber"]));
            }
        }

        [Fact]
        public void HataKodununMetni()
        {
            Assert.Equal("Alımı yapılmak istenen ürünlerden alıma uygun olmayan ürün bulunmaktadır.", BKTS.Hata("12002"));
            Assert.Equal("Receiver(GLN/İzin Numarası) bilgisine kayıtlarımızda rastlanmamıştır.", BKTS.Hata("11102"));
            Assert.Equal("BKTS Hatası!", BKTS.Hata("99999"));
            Assert.Equal("BKTS Hatası!", BKTS.Hata(null));
        }

        // Rules: a wrong password gives no token, and without a valid one every call comes back empty.
        [Fact]
        public void GirisOlmadanCevapYok()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                Ayar.BktsParola = "yanlis";
                Assert.Equal("", BKTS.GetToken(con));
                Assert.Null(Ayar.BktsToken);

                Ayar.BktsToken = "gecersiz";
                Assert.Equal("", BKTS.GetFirmaAdi(con));
                Assert.Equal("", BKTS.GlnToFirmaAdi(con, Uretici));
                Assert.Empty(BKTS.GelenBildirimList(con));
            }
        }

        // An unknown GLN or GTIN has no name.
        [Fact]
        public void BilinmeyenGlnVeGtinBos()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                BKTS.GetToken(con);

                Assert.Equal("", BKTS.GlnToFirmaAdi(con, "8680000009999"));
                Assert.Equal("", BKTS.GtinToUrunAdi(con, "08680000999999"));
            }
        }

        // A notice already received is refused, its errors given as "code-message" lines; a notice not stored gives "".
        [Fact]
        public void AlinmisBildirimTekrarOnaylanmaz()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                BKTS.GetToken(con);
                int id = Kaydet(con, Bildirim(con, "H-1002"));
                Assert.Equal("Mal Kabul Başarılı!", BKTS.AlisBildirimi(con, id));

                string cevap = BKTS.AlisBildirimi(con, id);

                Assert.StartsWith("12002-", cevap);
                Assert.EndsWith("IRS2024002\n", cevap);
                Assert.Equal("", BKTS.AlisBildirimi(con, id + 1));
            }
        }
    }
}
