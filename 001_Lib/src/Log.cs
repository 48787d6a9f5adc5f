using Dapper;
using System;
using System.Data.SqlClient;
using System.IO;

namespace Lib
{
    /// <summary>
    /// Error and trace logging: database rows in frLog through the caller's connection, and plain
    /// text files beside the program.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes an error row with the branch (Ayar.SubeId) and the signed-in user (Login). Never
        /// throws: when the row can't be written the message goes to Log.txt.
        /// </summary>
        public static void Yzdb(SqlConnection con, Exception ex, string sinif, string metod, string detay = "")
        {
            try
            {
                con.Execute(@"INSERT INTO frLog (Detay, Form, Tarih, Kullanici, Islem, Exc, SubeId)
                              VALUES (@detay, @sinif, @tarih, @kullanici, @metod, @exc, @subeId)",
                    new
                    {
                        detay = detay ?? "",
                        sinif,
                        tarih = DateTime.Now,
                        kullanici = Login.KullaniciId,
                        metod,
                        exc = ex?.ToString() ?? "",
                        subeId = Ayar.SubeId
                    });
            }
            catch (Exception hata)
            {
                YazTxt(sinif + " - " + metod + " : " + (ex != null ? ex.Message : detay) + " (log yazılamadı: " + hata.Message + ")");
            }
        }

        /// <summary>
        /// A trace row without an exception (VT.PosFaturaKes writes its invoice steps this way).
        /// </summary>
        public static void Yzdb(SqlConnection con, string sinif, string metod, string detay)
        {
            Yzdb(con, null, sinif, metod, detay);
        }

        /// <summary>
        /// Error row of the online menu tables: azLog, keyed by the firm.
        /// </summary>
        public static void AzLog(SqlConnection con, Exception ex, string islem, int firmaId)
        {
            try
            {
                con.Execute(@"INSERT INTO azLog (Tarih, [Log], FirmaId, Islem)
                              VALUES (@tarih, @log, @firmaId, @islem)",
                    new { tarih = DateTime.Now, log = ex?.ToString() ?? "", firmaId, islem = islem ?? "" });
            }
            catch (Exception hata)
            {
                YazTxt(islem + " (firma " + firmaId + ") : " + ex?.Message + " (log yazılamadı: " + hata.Message + ")");
            }
        }

        /// <summary>
        /// Writes the given frLog row through Ekle.LogMobil; an unset date, user or branch is taken
        /// from now, Login and Ayar. Returns the new row's Id, 0 when it was not written.
        /// </summary>
        public static int YazDB(SqlConnection con, frLog t)
        {
            try
            {
                if (t.Tarih == DateTime.MinValue) t.Tarih = DateTime.Now;
                if (t.Kullanici == 0) t.Kullanici = Login.KullaniciId;
                if (t.SubeId == 0) t.SubeId = Ayar.SubeId;
                return Ekle.LogMobil(con, t);
            }
            catch (Exception hata)
            {
                YazTxt("Log.YazDB : " + t?.Detay + " (log yazılamadı: " + hata.Message + ")");
                return 0;
            }
        }

        /// <summary>
        /// Trace row of the mobile report calls.
        /// </summary>
        public static void YazMobil(SqlConnection con, string detay, string sinif, string metod)
        {
            YazMobil(con, detay, sinif, metod, "", "", 0);
        }

        /// <summary>
        /// Error row of the mobile report calls, with the exception and a detail text.
        /// </summary>
        public static void YazMobil(SqlConnection con, Exception ex, string detay, string sinif, string metod)
        {
            YazDB(con, new frLog
            {
                Detay = detay,
                Form = sinif,
                Islem = metod,
                Exc = ex?.ToString() ?? "",
                Tarih = DateTime.Now
            });
        }

        /// <summary>
        /// Mobile report row for a firm, with its name and branch name when known.
        /// </summary>
        public static void YazMobil(SqlConnection con, string detay, string sinif, string metod, string firmaAdi, string subeAdi, int firmaId)
        {
            YazDB(con, new frLog
            {
                Detay = detay,
                Form = sinif,
                Islem = metod,
                Exc = "",
                FirmaAdi = firmaAdi,
                SubeAdi = subeAdi,
                FirmaId = firmaId,
                Tarih = DateTime.Now
            });
        }

        public static void YazTxt(string yazi)
        {
            Yaz("Log.txt", yazi);
        }

        public static void YazTeraziTxt(string yazi)
        {
            Yaz("TeraziLog.txt", yazi);
        }

        static void Yaz(string dosya, string yazi)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dosya),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + yazi + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
