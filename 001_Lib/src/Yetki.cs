/*
 * Holds the current user's permissions as process-wide static flags and loads them from
 * frKullaniciYetki. YetkiCek first calls VT.ListYetki for the user. It then reads that user's
 * permission rows and sets each flag from the Yazma value of the row with the matching name. The
 * flags stay false until YetkiCek has set them.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Lib
{
    public static class Yetki
    {
        public static bool MasaTasima { get; set; }
        public static bool YazdirilanUrunuSilme { get; set; }
        public static bool AyarlaraGiris { get; set; }
        public static bool FiyatDegistirme { get; set; }
        public static bool ZRaporu { get; set; }
        public static bool SatisFisi { get; set; }
        public static bool KaliciFiyatDegistirme { get; set; }
        public static bool SubeDegistirme { get; set; }
        public static bool KullaniciYonetimi { get; set; }
        public static bool SatisEkranindaUrunDuzenle { get; set; }
        public static bool SatisEkranindaUrunSil { get; set; }
        public static bool YetkiCek(SqlConnection con, int kullaniciId)
        {
            try
            {
                // Called for the same user before the permission rows are read.
                VT.ListYetki(con, kullaniciId);
                string sorgu = $@"select * from frKullaniciYetki where KullaniciId = {kullaniciId}";
                List<frKullaniciYetki> liste = con.Query<frKullaniciYetki>(sorgu).ToList();
                // Names are matched by exact, case-sensitive string equality. If a name has no
                // row, FirstOrDefault gives null and reading Yazma throws. The catch then returns
                // false, so flags set earlier in this sequence hold the new user's values and
                // later ones keep their previous values.
                MasaTasima = liste.Where(u => u.YetkiAdi == "Masa Tasima").FirstOrDefault().Yazma;
                YazdirilanUrunuSilme = liste.Where(u => u.YetkiAdi == "Yazdirilan Urunu Silme").FirstOrDefault().Yazma;
                AyarlaraGiris = liste.Where(u => u.YetkiAdi == "Ayarlara Giris").FirstOrDefault().Yazma;
                FiyatDegistirme = liste.Where(u => u.YetkiAdi == "Fiyat Degistirme").FirstOrDefault().Yazma;
                ZRaporu = liste.Where(u => u.YetkiAdi == "Z Raporu").FirstOrDefault().Yazma;
                SatisFisi = liste.Where(u => u.YetkiAdi == "Satis Fisi").FirstOrDefault().Yazma;
                KaliciFiyatDegistirme = liste.Where(u => u.YetkiAdi == "Kalici Fiyat Degistirme").FirstOrDefault().Yazma;
                SubeDegistirme = liste.Where(u => u.YetkiAdi == "Sube Degistirme").FirstOrDefault().Yazma;
                KullaniciYonetimi = liste.Where(u => u.YetkiAdi == "Kullanici Yonetimi").FirstOrDefault().Yazma;
                SatisEkranindaUrunDuzenle = liste.Where(u => u.YetkiAdi == "Satis Ekraninda Urun Duzenle").FirstOrDefault().Yazma;
                SatisEkranindaUrunSil = liste.Where(u => u.YetkiAdi == "Satis Ekraninda Urun Sil").FirstOrDefault().Yazma;
                return true;
            }
            catch (Exception)
            {
                // Nothing is logged here, so the caller sees only false.
                return false;
            }
        }
    }
}
