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
        public static void Yzdb(SqlConnection con, Exception ex, string sinif, string metod, string detay = "")
        {
            try
            {
                con.Execute(@"INSERT INTO frLog (Detay, Form, Tarih, Islem, Exc)
                              VALUES (@detay, @sinif, @tarih, @metod, @exc)",
                    new { detay = detay ?? "", sinif, tarih = DateTime.Now, metod, exc = ex?.ToString() ?? "" });
            }
            catch (Exception hata)
            {
                YazTxt(sinif + " - " + metod + " : " + ex?.Message + " (log yazılamadı: " + hata.Message + ")");
            }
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
