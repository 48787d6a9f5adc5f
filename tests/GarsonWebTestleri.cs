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
        static bool hazir;
        static int garsonId, salonId, kategoriId, altKategoriId, cayId, kofteId, limonId;
        readonly GarsonWebSunucu web;
        readonly SqlConnection con;

        public GarsonWebTestleri(SqlSunucu sql, GarsonWebSunucu web)
        {
            this.web = web;
            con = sql.Baglanti(web.Veritabani);
            Ayar.SubeId = 1;
            if (!hazir)
            {
                garsonId = DB.EkleKullanici(con, new frKullanici { Ad = "Ali", Parola = "1234", YetkiTipi = 4, Aktif = true, SubeId = 1 });
                salonId = DB.EkleSalon(con, new frSalon { Salon = "Bahçe", Tip = 1, SubeId = 1 });
                kategoriId = DB.EkleKategori(con, new frKategori { Kategori = "İçecekler", Aktif = true });
                altKategoriId = DB.EkleAltKategori(con, new frAltKategori { AltKategori = "Sıcak", KategoriId = kategoriId, Aktif = true });
                cayId = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 5, KategoriId = kategoriId, AltKategoriId = altKategoriId, Aktif = true, Pos = true });
                kofteId = DB.EkleUrun(con, new frUrun { UrunAdi = "Köfte", MasaFiyat = 60, KategoriId = kategoriId, Aktif = true, Pos = true });
                limonId = DB.EkleUrunIlave(con, new frIlave { UrunId = cayId, IlaveAdi = "Limon", Fiyat = 1 });
                web.Baslat(sql);
                hazir = true;
            }
        }

        int Masa(string ad) => DB.EkleMasa(con, new frMasa { Masa = ad, SalonId = salonId, SubeId = 1 });

        System.Net.Http.HttpClient Giris()
        {
            var c = web.Istemci();
            Assert.Contains("data-garsonid=\"" + garsonId + "\"", c.Post("GarsonLogin", ("parola", "1234")));
            return c;
        }

        // Sells qty of the product to the table as the page does; returns the new line's Id and FisNo.
        (int id, int fisNo) Sat(System.Net.Http.HttpClient c, int masaId, int urunId, decimal mik, int fisNo = 0, bool mutfak = true)
        {
            var satir = Newtonsoft.Json.Linq.JObject.Parse(c.Post("SepeteEkle", ("fisNo", fisNo), ("garsonId", garsonId), ("urunId", urunId),
                ("masaId", masaId), ("mik", mik), ("aciklama", "az şekerli"), ("tabletMutfakEkle", mutfak)));
            return ((int)satir["Id"], (int)satir["FisNo"]);
        }

        [Fact]
        public void GirisParolaIleListedenVeCikis()
        {
            var c = web.Istemci();
            Assert.Equal("\"geribas\"", c.Post("GarsonLogin", ("parola", "yanlis")));
            Assert.Equal("\"geribas\"", c.Post("GarsonSeciliMi"));
            Assert.Contains(">Ali<", c.Post("GarsonList"));
            Assert.Contains("Bahçe", c.Post("GarsonLogin", ("parola", "1234")));
            Assert.Equal(garsonId.ToString(), c.Post("GarsonSeciliMi"));
            Assert.Equal("\"Ali\"", c.Post("GarsonAdiBul", ("garsonId", garsonId)));
            Assert.Contains("data-garsonadi=\"Ali\"", c.Post("LoginControl", ("garsonId", garsonId)));
            c.Post("GarsonLogout");
            Assert.Equal("\"geribas\"", c.Post("GarsonSeciliMi"));
        }

        [Fact]
        public void SalonlarVeMasalarTutarlariyla()
        {
            int masaId = Masa("S1");
            var c = Giris();
            Sat(c, masaId, kofteId, 2);
            string masalar = c.Post("SalonSec", ("salonId", salonId), ("garsonAdi", "Ali"), ("garsonId", garsonId));
            Assert.Contains("S1<br />120.00", masalar);
        }
    }
}
