using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Lib;
using Xunit;

namespace Tests
{
    [Collection("vt")]
    public class SatisTestleri
    {
        readonly SqlSunucu sunucu;
        public SatisTestleri(SqlSunucu sunucu) { this.sunucu = sunucu; }

        [Fact]
        public void FisAcilirSatilirOkunur()
        {
            Ayar.SubeId = 1;
            using (var con = sunucu.YeniVeritabani())
            {
                int urun = DB.EkleUrun(con, new frUrun { UrunAdi = "Çay", MasaFiyat = 2, Aktif = true });
                int fisNo = VT.YeniFis(con);
                Assert.True(fisNo > 0);
                Assert.Equal(fisNo + 1, VT.YeniFis(con));
                int id = VT.Sat(con, urun, 2, fisNo, 0, 0, false, 3, "", 0);
                Assert.True(id > 0, con.Query<string>("select Exc from frLog").FirstOrDefault() + sunucu.Gunluk);
                Assert.Equal(id, VT.Sat(con, urun, 2, fisNo, 0, 0, true, 1, "", 0));
                var s = VT.SatisBilgi(con, fisNo, 0, 1, false, 0);
                Assert.Equal(8m, s.Single().Tutar);
                Assert.Equal("Çay", s[0].UrunAdi);
            }
        }
    }
}
