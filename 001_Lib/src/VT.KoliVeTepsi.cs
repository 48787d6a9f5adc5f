/*
 * Static read helpers on the partial class VT run Dapper queries and stored procedures against a
 * SqlConnection supplied by the caller and map the rows to model types. Every method follows one
 * pattern: it builds the SQL or a parameter object, queries, and returns a list or the first row.
 * On any exception it logs through Log.Yzdb with the declaring type and method name, then returns
 * an empty list or null instead of throwing, so callers cannot tell a failed query from an empty
 * result. ListYetki also writes: before it returns a user's permission rows, it inserts any that
 * are missing. ListKoli and KoliIcerikSatildiMiList read the shared Ayar.SubeId, so that setting
 * must be set before either is called.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns the user's permission rows after making sure all eleven named permissions exist.
        /// Each name not found is inserted through DB.EkleYetki with Id 0 and with Okuma and Yazma
        /// false.
        /// </summary>
        public static List<frKullaniciYetki> ListYetki(SqlConnection con, int kullaniciId)
        {
            try
            {
                var qry = "select * from frKullaniciYetki where KullaniciId = @kullaniciId";
                var qryParam = new { kullaniciId = kullaniciId };
                var l = con.Query<frKullaniciYetki>(qry, qryParam).ToList();
                // One template object serves every insert, and only YetkiAdi is changed before
                // each EkleYetki call. Every seeded row therefore gets the same user id and false
                // flags.
                var m = new frKullaniciYetki { Id = 0, KullaniciId = kullaniciId, Okuma = false, Yazma = false };
                // Matching is an exact, case-sensitive string comparison against the list loaded
                // above, so a row stored under a slightly different name causes another insert.
                // For example, if the user has only "Z Raporu", ten inserts run.
                var mt = l.Where(u => u.YetkiAdi == "Masa Tasima").FirstOrDefault();
                if (mt == null)
                {
                    m.YetkiAdi = "Masa Tasima";
                    DB.EkleYetki(con, m);
                }
                var yus = l.Where(u => u.YetkiAdi == "Yazdirilan Urunu Silme").FirstOrDefault();
                if (yus == null)
                {
                    m.YetkiAdi = "Yazdirilan Urunu Silme";
                    DB.EkleYetki(con, m);
                }
                var ay = l.Where(u => u.YetkiAdi == "Ayarlara Giris").FirstOrDefault();
                if (ay == null)
                {
                    m.YetkiAdi = "Ayarlara Giris";
                    DB.EkleYetki(con, m);
                }
                var fd = l.Where(u => u.YetkiAdi == "Fiyat Degistirme").FirstOrDefault();
                if (fd == null)
                {
                    m.YetkiAdi = "Fiyat Degistirme";
                    DB.EkleYetki(con, m);
                }
                var zr = l.Where(u => u.YetkiAdi == "Z Raporu").FirstOrDefault();
                if (zr == null)
                {
                    m.YetkiAdi = "Z Raporu";
                    DB.EkleYetki(con, m);
                }
                var sf = l.Where(u => u.YetkiAdi == "Satis Fisi").FirstOrDefault();
                if (sf == null)
                {
                    m.YetkiAdi = "Satis Fisi";
                    DB.EkleYetki(con, m);
                }
                var kfd = l.Where(u => u.YetkiAdi == "Kalici Fiyat Degistirme").FirstOrDefault();
                if (kfd == null)
                {
                    m.YetkiAdi = "Kalici Fiyat Degistirme";
                    DB.EkleYetki(con, m);
                }
                var sd = l.Where(u => u.YetkiAdi == "Sube Degistirme").FirstOrDefault();
                if (sd == null)
                {
                    m.YetkiAdi = "Sube Degistirme";
                    DB.EkleYetki(con, m);
                }
                var km = l.Where(u => u.YetkiAdi == "Kullanici Yonetimi").FirstOrDefault();
                if (km == null)
                {
                    m.YetkiAdi = "Kullanici Yonetimi";
                    DB.EkleYetki(con, m);
                }
                var ud = l.Where(u => u.YetkiAdi == "Satis Ekraninda Urun Duzenle").FirstOrDefault();
                if (ud == null)
                {
                    m.YetkiAdi = "Satis Ekraninda Urun Duzenle";
                    DB.EkleYetki(con, m);
                }
                var us = l.Where(u => u.YetkiAdi == "Satis Ekraninda Urun Sil").FirstOrDefault();
                if (us == null)
                {

                    m.YetkiAdi = "Satis Ekraninda Urun Sil";

                    DB.EkleYetki(con, m);

                }
                // The table is queried again so that the result includes the rows just inserted.
                // If all eleven names already existed, nothing is inserted and this query returns
                // the same rows as the first.
                l = con.Query<frKullaniciYetki>(qry, qryParam).ToList();
                return l;
            }
            catch (Exception ex)
            {
                // No transaction is opened here, so an exception after some inserts returns an
                // empty list. A later call checks again and inserts only the names still missing.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frKullaniciYetki>();
                return l;
            }
        }
        /// <summary>
        /// Only depots with Aktif = 1 are returned.
        /// </summary>
        public static List<frDepo> ListDepo(SqlConnection con)
        {
            try
            {
                var qry = "select * from frDepo where Aktif = 1";
                var l = con.Query<frDepo>(qry).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frDepo>();
                return l;
            }
        }

        /// <summary>
        /// Only units with Aktif = 1 are returned.
        /// </summary>
        public static List<frBirim> ListBirim(SqlConnection con)
        {
            try
            {
                var qry = "select * from frBirim where Aktif = 1";
                var l = con.Query<frBirim>(qry).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frBirim>();
                return l;
            }
        }

        /// <summary>
        /// Collects export tray barcodes under two separate filters and appends the second list to
        /// the first. The first takes BirimId 2 with Miktar of at least 10, and the second takes
        /// BirimId 1 with Miktar exactly 200 or 60. For example, a BirimId 2 tray with 12 is
        /// included, but a BirimId 1 tray with 100 is not.
        /// </summary>
        public static List<string> ListIhracatBarkodlar(SqlConnection con)
        {
            try
            {
                var qry = @"select t.Barkod from frTepsi t
                        where Ihracat = 1 and BirimId = 2 and Miktar >= 10";
                var l = con.Query<string>(qry).ToList();

                qry = @"select t.Barkod from frTepsi t
                    where Ihracat = 1 and BirimId = 1 and (Miktar = 200 or Miktar = 60)";
                var l1 = con.Query<string>(qry).ToList();
                // One row cannot match both filters because their BirimId values differ. Separate
                // rows that share a barcode still each add an entry, since nothing removes
                // duplicates.
                l.AddRange(l1);

                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<string>();
                return l;
            }
        }
        /// <summary>
        /// Runs the stored procedure for one box barcode, scoped to the branch held in Ayar.SubeId.
        /// </summary>
        public static List<frKoli> KoliIcerikSatildiMiList(SqlConnection con, string koliBarkod)
        {
            try
            {
                var param = new
                {
                    subeId = Ayar.SubeId,
                    koliBarkod = koliBarkod,
                };

                // A command timeout of int.MaxValue seconds means the call effectively waits
                // without limit. The other stored-procedure calls in this class use the same
                // timeout.
                var l = con.Query<frKoli>("sp_KoliIcerikSatildiMiList", param, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frKoli>();
                return l;
            }
        }
        /// <summary>
        /// Only the box barcode is passed here; unlike KoliIcerikSatildiMiList, no branch id is
        /// sent.
        /// </summary>
        public static List<frTepsi> ListKoliDetay(SqlConnection con, string koliBarkod)
        {
            try
            {
                var param = new
                {
                    koliBarkod = koliBarkod
                };
                var l = con.Query<frTepsi>("sp_ListKoliDetay", param, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frTepsi>();
                return l;
            }
        }

        /// <summary>
        /// Returns null both when no box has that id and when the query fails.
        /// </summary>
        public static frKoli KoliBilgi(SqlConnection con, int koliId)
        {
            try
            {
                var qry = "select * from frKoli where Id = @koliId";
                var l = con.Query<frKoli>(qry, new { koliId = koliId }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Lists boxes for the configured branch over whole days. bas is moved to the start of its
        /// day and bit to the end of its day by the Tarih helpers, so a bas carrying 14:30 still
        /// covers that morning.
        /// </summary>
        public static List<frTepsi> ListKoli(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                var param = new
                {
                    bas = bas,
                    bit = bit,
                    subeId = Ayar.SubeId
                };

                var l = con.Query<frTepsi>("sp_ListKoli", param, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frTepsi>();
                return l;
            }
        }

        /// <summary>
        /// Uses the subeId argument rather than Ayar.SubeId. With no ORDER BY, if several trays
        /// share the fis id in that branch, which one FirstOrDefault returns is up to the database.
        /// </summary>
        public static frTepsi TepsiForFisId(SqlConnection con, int fisId, int subeId)
        {
            try
            {
                var qry = @"	select * from frTepsi where FisId = @fisId and SubeId = @subeId";
                var l = con.Query<frTepsi>(qry, new { fisId = fisId, subeId = subeId }).FirstOrDefault();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns every tray with its product name and unit, with no branch or active filter. The
        /// inner joins drop trays whose product, or whose product's unit, has no matching row.
        /// </summary>
        public static List<frTepsi> ListTepsi(SqlConnection con)
        {
            try
            {
                // BirimId is selected again here from the unit reached through the product, next
                // to the tray's own columns from t.*.
                var qry = @"select 
                                    t.*,
                                    u.UrunAdi,
                                    b.Birim,
                                    b.Id as BirimId
                                    from frTepsi t
                                    inner join frUrun u on u.Id = t.UrunId
                                    inner join frBirim b on b.Id = u.BirimId";
                var l = con.Query<frTepsi>(qry).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<frTepsi>();
                return l;
            }
        }

        /// <summary>
        /// Unlike ListKoli, bas and bit are passed to the procedure unchanged, so any time of day
        /// in them is kept. The branch comes from the argument, not from Ayar.SubeId.
        /// </summary>
        public static List<CariSatisRaporuModel> RprCariSatis(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var param = new
                {
                    bas = bas,
                    bit = bit,
                    subeId = subeId
                };
                var l = con.Query<CariSatisRaporuModel>("sp_ListCariSatisRaporu", param, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return l;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                var l = new List<CariSatisRaporuModel>();
                return l;
            }
        }
    }
}
