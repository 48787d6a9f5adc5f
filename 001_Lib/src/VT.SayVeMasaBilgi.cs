/*
 * Runs small lookups on the SQL Server connection it is given, using Dapper to map the results:
 * counts, next and minimum ids, the next invoice number and series, a new receipt number from a
 * stored procedure, single table rows, and a one-pass recoding of products. Each method wraps its
 * query in try/catch. On an exception it passes the exception, the class name, the method name and
 * sometimes the query or key to Log.Yzdb, then returns a fixed fallback (0, false, null, "A" or
 * the current time) instead of throwing. Callers therefore cannot tell a failure from a real zero
 * or a missing row. These methods keep no state of their own; MasaBilgi reads Ayar.SubeId.
 */
using Dapper;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        // int Execute
        public static int ExecInt(SqlConnection con, string sorgu)
        {
            try
            {
                // FirstOrDefault yields 0 when the query returns no rows, so an empty result and
                // the catch branch both give 0.
                int integer = con.Query<int>(sorgu).FirstOrDefault();
                return integer;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, sorgu);
                return 0;
            }
        }

        public static bool UrunKodla(SqlConnection con)
        {
            try
            {
                // Codes are handed out in list order, counting up from 100 for the first list;
                // e.g. three items in the first list become "100", "101" and "102".
                int kod = 100;
                List<frUrun> liste = ListUrun(con, 1, 1);
                foreach (frUrun urun in liste)
                {
                    urun.UrunKodu = kod.ToString();
                    // Each product is passed to DB.EkleUrun right after its code is set. If a
                    // later item throws, the method returns false and does not undo the calls
                    // already made.
                    DB.EkleUrun(con, urun);
                    kod++;
                }
                // The second counter starts at 500 no matter how many items the first list had.
                int adisyon = 500;
                List<frUrun> liste2 = ListUrun(con, 2, 1);
                foreach (frUrun urun in liste2)
                {
                    urun.UrunKodu = adisyon.ToString();
                    DB.EkleUrun(con, urun);
                    adisyon++;
                }
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Holds a single count aliased as Veri, so Dapper can map the count queries below by
        /// column name.
        /// </summary>
        private class Gelen
        {
            public int Veri { get; set; }
        }
        public static int ToplamAltKateg(SqlConnection con, int ktgId)
        {
            try
            {
                // Counts each subcategory of the given category once, and only when at least one
                // active product points to it.
                Gelen icerik = con.Query<Gelen>($@"select count(distinct a.Id) as Veri from frAltKategori a
                                        inner join frUrun u on u.AltKategoriId = a.Id where a.KategoriId = {ktgId} and u.Aktif = 1").FirstOrDefault();
                int sonuc = icerik.Veri;
                return sonuc;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int ToplamKateg(SqlConnection con)
        {
            try
            {
                // Categories and quick menus are counted separately, each only when both the group
                // and at least one of its products are active, and the two counts are added; e.g.
                // 5 categories and 2 quick menus give 7.
                Gelen icerik1 = con.Query<Gelen>(@"SELECT count(distinct ktg.Id) as Veri FROM frKategori ktg
                                                    inner join frUrun u on u.KategoriId = ktg.Id where u.Aktif = 1 and ktg.Aktif = 1").FirstOrDefault();
                Gelen icerik2 = con.Query<Gelen>(@"SELECT count(distinct ktg.Id) as Veri FROM frHizliMenu ktg
                                                    inner join frUrun u on u.HizliMenuId = ktg.Id where u.Aktif = 1 and ktg.Aktif = 1").FirstOrDefault();
                int sonuc = icerik1.Veri + icerik2.Veri;
                return sonuc;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int CagriSorServis(SqlConnection con)
        {
            try
            {
                // SQL Server reads today's date without a time as midnight, and BETWEEN is
                // inclusive, so rows from midnight up to the value Tarih.GunSonu gives for today
                // are counted. Query errors are caught inside Say, so this catch only sees
                // failures while building the string.
                int toplam = Say(con, $@"select count(Id) from frCallerLog 
                where Tarih between '{DateTime.Today.ToString("yyyy-MM-dd")}' and '{Tarih.GunSonu(DateTime.Today).ToString("yyyy-MM-dd HH:mm:ss")}'");
                return toplam;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int Say(SqlConnection con, string query)
        {
            try
            {
                // Only the first column of the first row is used; e.g. a count query returning 12
                // gives 12, and a query with no rows gives 0, the same as a failure.
                int integer = con.Query<int>(query).FirstOrDefault();
                return integer;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, query);
                return 0;
            }
        }

        public static int YeniFis(SqlConnection con)
        {
            try
            {
                // commandTimeout is in seconds, and int.MaxValue lets the stored procedure run
                // without a practical time limit. The first column of the first row becomes the
                // receipt number, or 0 if nothing is returned.
                int fisNo = con.Query<int>("SP_YeniFis", commandType: System.Data.CommandType.StoredProcedure, commandTimeout: int.MaxValue).FirstOrDefault();
                return fisNo;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int Min(SqlConnection con, string tableName)
        {
            try
            {
                // ISNULL turns the MIN of an empty table into 0, so 0 means either no rows or a
                // failure.
                int id = con.Query<int>($"select isnull((Min(Id)),0) from {tableName}").FirstOrDefault();
                return id;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, tableName);
                return 0;
            }
        }

        public static DateTime FisMinTarih(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                // When no row matches, GETDATE() supplies the database server's current time,
                // while the catch branch returns this machine's local time instead.
                DateTime tarih = con.Query<DateTime>($"select isnull((Min(Tarih)), GETDATE()) from frFis where FisNo = {fisNo} and SubeId = {subeId}").FirstOrDefault();
                return tarih;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, fisNo.ToString());
                return DateTime.Now;
            }
        }

        public static int SonFatNo(SqlConnection con, int subeId)
        {
            try
            {
                int sonFatur = 1;
                // Takes the branch's invoice with the highest Id. Rows whose SiraNo is empty or
                // NULL are skipped, because NULL != '' is not true in SQL.
                string sorgu = $@"select top(1) * from frFatura where SiraNo != '' and SubeId = {subeId} order by Id desc";
                frFatura fatura = con.Query<frFatura>(sorgu).FirstOrDefault();
                if (fatura != null)
                {
                    // TryParse sets sonFatur to 0 when SiraNo is not numeric, so the starting 1
                    // survives only when no invoice exists: "41" gives 42, no invoice gives 1, and
                    // "A12" gives 0.
                    bool sayiMi = int.TryParse(fatura.SiraNo, out sonFatur);
                    if (sayiMi)
                        sonFatur++;
                }
                return sonFatur;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static string SonFatSeri(SqlConnection con, int subeId)
        {
            try
            {
                string sonSeri = "A";
                // Uses the same row selection as SonFatNo, so both read their value from the same
                // latest invoice.
                string sorgu = $@"select top(1) * from frFatura where SiraNo != '' and SubeId = {subeId} order by Id desc";
                frFatura fatura = con.Query<frFatura>(sorgu).FirstOrDefault();
                // SeriNo is returned as stored, so a NULL series on that invoice comes back as
                // null rather than "A".
                if (fatura != null)
                    sonSeri = fatura.SeriNo;

                return sonSeri;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return "A";
            }
        }

        public static int Max(SqlConnection con, string tableName, string kolonAdi)
        {

            try
            {
                // Returns one more than the column's maximum; e.g. a maximum of 57 gives 58, and
                // an empty table gives 1.
                int id = con.Query<int>($"select ISNULL((max({kolonAdi})),0) + 1  from {tableName}").FirstOrDefault();
                return id;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int OgrenId(SqlConnection con, string table, string sutun, string veri)
        {
            try
            {
                // Only the value is sent as the Dapper parameter @veri, while the table and column
                // names go into the SQL text. With several matches, the first row returned wins
                // because there is no ORDER BY. No match gives 0.
                int id = con.Query<int>($"select ISNULL((Id),0) from {table} where {sutun} = @veri", new { veri }).FirstOrDefault();
                return id;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static frMasa MasaBilgiEnt(SqlConnection con, int Id)
        {
            try
            {
                string sorgu = $@"select * from frMasa where Id = {Id}";
                // Returns null both when no row has this Id and when the query fails.
                frMasa masa = con.Query<frMasa>(sorgu).FirstOrDefault();
                return masa;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        public static frMasa MasaBilgisi(SqlConnection con, int masaId)
        {
            try
            {
                string sorgu = $@"select * from frMasa where Id = {masaId}";
                // Same result rules as MasaBilgiEnt: null for a missing Id or a failure.
                frMasa masa = con.Query<frMasa>(sorgu).FirstOrDefault();
                return masa;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Result shape for MasaBilgi. Dapper fills it by matching the selected column names Masa,
        /// Salon and Yukseklik.
        /// </summary>
        public class MasaSalonBilgi
        {
            public string Masa { get; set; }
            public string Salon { get; set; }
            public int Yukseklik { get; set; }
        }
        public static MasaSalonBilgi MasaBilgi(SqlConnection con, int masaId)
        {
            try
            {
                // Both the table and its salon must belong to the branch in Ayar.SubeId, so a
                // table id from another branch, or one with no matching salon, yields null.
                string sorgu = $@"select m.Masa, s.Salon, m.Yukseklik from frMasa m inner join frSalon s on s.Id = m.SalonId where m.Id = {masaId}
                                   and m.SubeId = {Ayar.SubeId} and s.SubeId = {Ayar.SubeId}";
                MasaSalonBilgi veri = con.Query<MasaSalonBilgi>(sorgu).FirstOrDefault();
                if (veri != null)
                    return veri;

                return null;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
    }
}
