/*
 * Sends a database backup at most once per process. Both methods check and set the same static
 * flag. YedekAl proceeds only for a local server and YedekSor only at certain hours. Each then
 * finds a company record by database name, creates a backup through AutoYedek.Baslat and uploads
 * it with Ftp.Bas using the company Id.
 */
using System;
using System.Data.SqlClient;

namespace Lib
{
    public class Yedek
    {
        /// <summary>
        /// Static and never reset in this class, so after the first send every later call of either
        /// method returns false until the process restarts.
        /// </summary>
        static bool YedekGonderildi = false;
        public static bool YedekAl(SqlConnection con)
        {
            try
            {
                // A DataSource starting with "." names a SQL Server instance on the local machine,
                // e.g. .\SQLEXPRESS, so remote servers are skipped.
                if (con.DataSource.StartsWith("."))
                {
                    frApiFirma bulunanFirma = Apim.Firma(con.Database);
                    if (bulunanFirma != null)
                    {
                        if (!YedekGonderildi)
                        {
                            Log.YazTxt("Back Worker Yedek Gonder Girdim");
                            string backUpYeri = AutoYedek.Baslat(con);
                            // An empty path from AutoYedek.Baslat skips the upload, yet the flag
                            // is still set and true returned, so that backup is not attempted
                            // again.
                            if (backUpYeri != "")
                            {
                                string sonuc = Ftp.Bas(backUpYeri, bulunanFirma.Id);
                                Log.YazTxt("Ftp Sonuç : " + sonuc);
                            }

                            YedekGonderildi = true;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Yedek Gönderilirken Hata : " + ex.Message);
                return false;
            }
        }

        public static bool YedekSor(SqlConnection con)
        {
            try
            {
                // The hour is formatted as two-digit 24-hour text, so only calls made during
                // 14:00–14:59, 21:00–21:59, 23:00–23:59 or 02:00–02:59 local time go on.
                if (DateTime.Now.ToString("HH") == "14" || DateTime.Now.ToString("HH") == "21" || DateTime.Now.ToString("HH") == "23" || DateTime.Now.ToString("HH") == "02")
                {
                    frApiFirma bulunanFirma = Apim.Firma(con.Database);
                    if (bulunanFirma != null)
                    {
                        if (!YedekGonderildi)
                        {
                            Log.YazTxt("Back Worker Yedek Gonder Girdim");
                            string backUpYeri = AutoYedek.Baslat(con);
                            if (backUpYeri != "")
                            {
                                string sonuc = Ftp.Bas(backUpYeri, bulunanFirma.Id);
                                Log.YazTxt("Ftp Sonuç : " + sonuc);
                            }

                            YedekGonderildi = true;
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Yedek Gönderilirken Hata : " + ex.Message);
                return false;
            }
        }

    }
}
