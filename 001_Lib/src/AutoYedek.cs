/*
 * Takes a SQL Server backup of the connection's current database into a new timestamped folder
 * under C:\AZPOSBackup, zips that folder into a .zip beside it, and then deletes the folder.
 * Baslat runs these steps in a fixed order: KlasorOlustur, Yedekle, Ziple, EskiSil. Each step
 * reports failure through its return value, not by throwing. The file is written by the SQL Server
 * service, but the zipping runs in this process, so both must see the same C: drive.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Lib
{
    public class AutoYedek
    {

        /// <summary>
        /// Returns the zip path, or "" when the folder could not be made, the backup failed or
        /// zipping failed.
        /// </summary>
        public static string Baslat(SqlConnection con)
        {
            try
            {

                Log.YazTxt("Yedek Al Başladı");

                string yolu = KlasorOlustur();
                if (yolu == "")
                {
                    Log.YazTxt("Yedek Yeri Boş Olduğu İçin Geri Dönüldü");
                    return "";
                }

                string sonuc = Yedekle(yolu, con);
                // Success is detected only by this exact text from Yedekle. Changing the wording
                // in one of the two places makes every backup look failed.
                if (sonuc != "Yedek Alındı")
                {
                    Log.YazTxt("Yedek Alınamadığı İçin Geri Dönüldü");
                    return "";
                }

                string ziplenen = Ziple(yolu);
                if (ziplenen == "")
                {
                    Log.YazTxt("Ziplenen Yol Boş Olduğu İçin Geri Dönüldü");
                    return "";
                }

                // The result of EskiSil is ignored, so the zip path is still returned when the
                // folder cannot be deleted.
                EskiSil(yolu);

                return ziplenen;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Yedekleme Başlat Hata : " + ex.Message);
                return "";
            }

        }

        /// <summary>
        /// Returns the root path, or "" if creating it throws. Directory.Exists already guards the
        /// creation.
        /// </summary>
        public static string KlasorKontrol()
        {
            try
            {
                string yol = @"C:\AZPOSBackup";

                if (Directory.Exists(yol))
                {

                }
                else
                {
                    Directory.CreateDirectory(yol);
                }


                return yol;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string KlasorOlustur()
        {
            try
            {
                // The result is not checked. Directory.CreateDirectory below also creates any
                // missing parent folders.
                KlasorKontrol();
                // The name is a 14-digit local timestamp in yyyyMMddHHmmss form. Two runs within
                // the same second share a folder, because CreateDirectory does not throw for a
                // folder that already exists.
                string klasorAdi = DateTime.Now.ToString("yyyyMMddHHmmss");
                Directory.CreateDirectory(@"C:\AZPOSBackup\" + klasorAdi);

                Log.YazTxt("Klasör Oluşturuldu. Klasör Adı : " + klasorAdi);
                return @"C:\AZPOSBackup\" + klasorAdi;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Klasör Oluşturulurken Hata : " + ex.Message);

                return "";
            }

        }


        private static string Ziple(string dosyaYolu)
        {
            try
            {
                // CreateFromDirectory throws if the .zip already exists, for example after a
                // second run in the same second. The catch then turns that into "".
                ZipFile.CreateFromDirectory(dosyaYolu, dosyaYolu + @".zip");
                Log.YazTxt("Klasör Ziplendi");
                return dosyaYolu + @".zip";
            }
            catch (Exception ex)
            {
                Log.YazTxt("Klasör Ziplenirken Hata : " + ex.Message);

                return "";
            }

        }

        private static bool EskiSil(string dosyaYolu)
        {
            try
            {
                // The delete is recursive, so it also removes the .bak file and leaves only the
                // zip.
                Directory.Delete(dosyaYolu, true);
                Log.YazTxt("Eski Klasör Silindi");
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Eski Klasör Silinirken Hata : " + ex.Message);

                return false;
            }

        }



        public static string Yedekle(string yol, SqlConnection con)
        {
            try
            {


                // T-SQL BACKUP accepts variables for both the database name and the disk path, so
                // both go in as Dapper parameters and are not concatenated into the command.
                string yedekSql = "BACKUP DATABASE @dbAdi TO DISK = @dosya";
                string dosya = string.Format(@"{0}\\{1}_{2}.bak", yol, con.Database, DateTime.Now.ToString("yyyyMMddHHmmss"));

                // The database backed up is whichever database the connection currently points at,
                // through con.Database. The file name is built from that same name.
                con.Execute(yedekSql, new { dbAdi = con.Database, dosya = dosya });

                Log.YazTxt("Dosyaya Yedek Alındı : " + con.Database);


                return "Yedek Alındı";


            }
            catch (Exception ex)
            {
                // SQL Server reports this text when it cannot write the target path. The path
                // refers to the server's own disk, not the caller's.
                if (ex.Message.Contains("Cannot open backup device"))
                {
                    Log.YazTxt("Hata : " + ex.Message);
                    // Both error returns differ from "Yedek Alındı", so Baslat stops before
                    // zipping in either case.
                    return "Lütfen farklı bir lokasyon seçip tekrar deneyiniz!";

                }
                else
                {
                    Log.YazTxt("Hata : " + ex.Message);

                    return "Bir hata oluştu : " + ex.Message;
                }
            }
        }
    }
}
