// The vendor's web services, backups and the server date (issue 16): Apim, Cek, Ftp, Yedek and AutoYedek
// through the library's own calls, against the services' stand-in (stubs/Servis) and the SQL Server one.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Lib;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One service for the whole class. Its data folder keeps files between tests, so the tests
    /// below count files and use unique names.
    /// </summary>
    [Collection("vt")]
    public class ServisTestleri : IClassFixture<ServisSunucu>
    {
        readonly SqlSunucu sunucu;
        readonly ServisSunucu servis;

        public ServisTestleri(SqlSunucu sunucu, ServisSunucu servis)
        {
            this.sunucu = sunucu;
            this.servis = servis;
            // All three services point at the same address.
            Ayar.ApimUrl = Ayar.CekUrl = Ayar.FtpUrl = servis.Adres;
            Ayar.SubeId = 1;
            // Yedek backs up once per process; each test starts as a new process would.
            typeof(Yedek).GetField("YedekGonderildi", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// Replies come as an ApiResult: Status, plus a Message.
        /// </summary>
        static ApiResult Zarf(string j) => JsonConvert.DeserializeObject<ApiResult>(j);

        // Where Mono, without path mapping, makes AutoYedek's folders: names with backslashes in the working folder.
        static string[] YedekYerleri() => Directory.GetFileSystemEntries(".", @"C:\AZPOSBackup*");

        /// <summary>
        /// The pattern matches both folders and zips, so each entry is removed by its kind.
        /// </summary>
        static void YedekYerleriniSil()
        {
            foreach (var y in YedekYerleri())
                if (Directory.Exists(y)) Directory.Delete(y, true); else File.Delete(y);
        }

        [Fact]
        public void RaporServiseUlasir()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                Log.YazDB(con, new frLog { Detay = "gün sonu", Form = "Z", Islem = "Rapor" });
                var model = new MobilRaporJsonModel { p = "azpos", Tarih = DateTime.Now, Loglar = VT.ListLog(con), Firma = new frApiFirma { FirmaAdi = "Rapor Firması", SqlData = con.Database } };
                // The count before the call, because reports from other tests stay in the folder.
                int once = servis.Dosyalar("raporlar").Length;

                string cevap = Apim.RaporGonder(model);

                Assert.True(Zarf(cevap).Status, cevap);
                var raporlar = servis.Dosyalar("raporlar");
                Assert.Equal(once + 1, raporlar.Length);
                // The newest report is this test's.
                var kayitli = JsonConvert.DeserializeObject<MobilRaporJsonModel>(File.ReadAllText(raporlar.OrderBy(File.GetLastWriteTimeUtc).Last()));
                Assert.Equal("Rapor Firması", kayitli.Firma.FirmaAdi);
                Assert.Equal("gün sonu", kayitli.Loglar.Single().Detay);
            }
        }

        [Fact]
        public void FirmaKaydedilirVeBulunur()
        {
            // A unique database name, since registered companies persist in the service.
            string db = "firma" + Guid.NewGuid().ToString("N");
            // An unknown company gives null.
            Assert.Null(Apim.Firma(db));

            var eklenen = Apim.FirmaEkle(db, "gizli", "08:00");

            Assert.True(eklenen.Id > 0);
            Assert.Equal(new[] { db, "gizli", "08:00" }, new[] { eklenen.SqlData, eklenen.SqlParola, eklenen.AcilisSaati });
            var bulunan = Apim.Firma(db);
            Assert.Equal(eklenen.Id, bulunan.Id);
            Assert.True(bulunan.Aktif);
            // A second database gets its own Id.
            Assert.NotEqual(eklenen.Id, Apim.FirmaEkle(db + "2", "p", "09:00").Id);
        }

        [Fact]
        public void SunucununTarihi()
        {
            string tarih = Ftp.TarihOnayla();

            // Only the date is compared, so the time the call takes doesn't matter.
            Assert.Equal(DateTime.Today, DateTime.Parse(tarih).Date);
            var cek = Zarf(Cek.TarihOnline());
            Assert.True(cek.Status);
            Assert.Equal(DateTime.Today, DateTime.Parse(cek.Message).Date);
        }

        [Fact]
        public void YedekAlinirZiplenirGonderilir()
        {
            // Leftover zips would break the Assert.Single below.
            YedekYerleriniSil();
            using (var con = sunucu.YeniVeritabani())
            {
                DB.EkleSalon(con, new frSalon { Salon = "Yedeklenen Salon", Tip = 1, SiraNo = 1, SubeId = 1 });
                // The backup needs the company registered under this database's name.
                int firmaId = Apim.FirmaEkle(con.Database, "x", "08:00").Id;

                Assert.True(Yedek.YedekAl(con));

                // The timestamped folder is gone and its zip remains; the service keeps the same zip for the company.
                string zip = Assert.Single(YedekYerleri(), y => y.EndsWith(".zip"));
                // The zip's path without ".zip" is the folder it was made from, and that folder is
                // removed.
                Assert.False(Directory.Exists(zip.Substring(0, zip.Length - 4)));
                var gonderilen = Assert.Single(servis.Dosyalar(Path.Combine("yedekler", firmaId.ToString())));
                // The local name holds backslashes; replacing them lets GetFileName take the last
                // part on any platform.
                Assert.Equal(Path.GetFileName(zip.Replace('\\', '/')), Path.GetFileName(gonderilen));
                Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(gonderilen));
                using (var arsiv = ZipFile.OpenRead(gonderilen))
                {
                    var bak = Assert.Single(arsiv.Entries);
                    Assert.StartsWith(con.Database + "_", bak.Name);
                    Assert.EndsWith(".bak", bak.Name);
                    var icerik = new MemoryStream();
                    using (var s = bak.Open()) s.CopyTo(icerik);
                    // The backup's bytes hold the hall name inserted above, read as UTF-8.
                    Assert.Contains("Yedeklenen Salon", Encoding.UTF8.GetString(icerik.ToArray()));
                }
                // One backup per process.
                Assert.False(Yedek.YedekAl(con));
            }
            // Removes this test's zip so later tests start empty.
            YedekYerleriniSil();
        }

        [Fact]
        public void AbonelikSorgusuReddedilir()
        {
            string db = "abone" + Guid.NewGuid().ToString("N");
            Apim.FirmaEkle(db, "x", "08:00");

            var cevap = Zarf(Cek.Gun(db));

            Assert.False(cevap.Status);
            // The refusal names the database it was asked about.
            Assert.Contains(db, cevap.Message);
        }

        // Rules: only an active company found by its database, on this machine's server, is backed up.
        [Fact]
        public void PasifFirmaYaDaUzakSunucuYedeklenmez()
        {
            using (var con = sunucu.YeniVeritabani())
            {
                int firmaId = Apim.FirmaEkle(con.Database, "x", "08:00").Id;
                using (var uzak = new SqlConnection(sunucu.BaglantiCumlesi(con.Database).Replace("Data Source=.", "Data Source=127.0.0.1")))
                    Assert.False(Yedek.YedekAl(uzak));

                // The company is switched off by editing the service's own data file.
                string dosya = Path.Combine(servis.VeriKlasoru, "firmalar.json");
                var firmalar = JsonConvert.DeserializeObject<List<frApiFirma>>(File.ReadAllText(dosya));
                firmalar.Single(f => f.SqlData == con.Database).Aktif = false;
                File.WriteAllText(dosya, JsonConvert.SerializeObject(firmalar));

                Assert.Null(Apim.Firma(con.Database));
                // An inactive company can't be registered again under the same database.
                Assert.Null(Apim.FirmaEkle(con.Database, "x", "08:00"));
                Assert.False(Yedek.YedekAl(con));
                Assert.False(Yedek.YedekSor(con));
                // Nothing reached the company's folder on the service.
                Assert.Empty(servis.Dosyalar(Path.Combine("yedekler", firmaId.ToString())));
            }
        }

        // Error replies: the service's "Hata:" text, a missing path or company, a backup folder the server can't reach.
        [Fact]
        public void HataCevaplari()
        {
            Assert.StartsWith("Hata:", Cek.Veri(servis.Adres + "api/FirmaEkle?dbAdi=&sqlParola=x&acilisSaati=08:00&p=azpos"));
            Assert.Null(Apim.FirmaEkle("", "x", "08:00"));
            Assert.Equal("Yol Boştu", Ftp.Bas("", 1));
            // Company Id 0 gives the permissions message.
            Assert.Equal("Firma İzinlerinde Hata Vardı", Ftp.Bas("yedek.zip", 0));
            using (var con = sunucu.YeniVeritabani())
                Assert.Equal("Lütfen farklı bir lokasyon seçip tekrar deneyiniz!", AutoYedek.Yedekle(@"C:\AZPOSBackupYok\1", con));
            // a backup that fails (the server is gone) gives no zip
            using (var yok = new SqlConnection($"Data Source=.,{SqlSunucu.BosPort()};Initial Catalog=yok;User ID=sa;Password=x;Connect Timeout=2"))
                Assert.Equal("", AutoYedek.Baslat(yok));
            YedekYerleriniSil();
        }

        // YedekSor backs up only in the hours 14, 21, 23 and 02.
        [Fact]
        public void YedekSaatindeSorulur()
        {
            YedekYerleriniSil();
            using (var con = sunucu.YeniVeritabani())
            {
                int firmaId = Apim.FirmaEkle(con.Database, "x", "08:00").Id;
                // The expected result is worked out the same way, so the test passes at any hour.
                bool saatinde = new[] { "14", "21", "23", "02" }.Contains(DateTime.Now.ToString("HH"));

                Assert.Equal(saatinde, Yedek.YedekSor(con));
                Assert.Equal(saatinde ? 1 : 0, servis.Dosyalar(Path.Combine("yedekler", firmaId.ToString())).Length);
            }
            YedekYerleriniSil();
        }
    }
}
