/*
 * Reads sale slip (frFis) rows and related tables from SQL Server, both for listings and for
 * syncing between branches, and marks rows as synced. The TS queries return rows whose Gon flag is
 * 0 or NULL for a given SubeId. TSGonUp sets Gon = 1 on one row, so later TS queries skip that row
 * and TSListFis returns it. Listing methods either build SQL text or call stored procedures
 * through Dapper, and several then replace the customer name on package rows with the one from
 * PaketCariBilgi. Every method catches any exception, logs it through Log.Yzdb with the class and
 * method name, and returns an empty list or false, so to a caller a failed query looks the same as
 * no data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using System.Reflection;
using RestSharp;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Data.SqlTypes;

namespace Lib
{
    public partial class VT
    {
        #region Faturalar

        /// <summary>
        /// Returns slip lines for one branch and one customer in a date range that have no Seri and
        /// Sira yet, are neither cancelled nor treats, and have a positive quantity. Each line also
        /// carries its product name, unit, unit id and VAT rate.
        /// </summary>
        public static List<frFis> ListPosFatura(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                // The inner joins drop any slip line whose product has no matching unit or VAT
                // row. The date bounds go through Tarih.GunBasi and Tarih.GunSonu and are
                // formatted as 'yyyy-MM-dd HH:mm:ss' text, and SQL BETWEEN includes both ends.
                var sql = string.Format(@"select f.*, u.UrunAdi, b.Birim, k.Oran as KdvOran, b.Id as BirimId from frFis f 
inner join frUrun u on u.Id = f.UrunId
inner join frBirim b on b.Id = u.BirimId
inner join frKdv k on k.Id = u.KdvId
where f.SubeId = {0}  
and f.Tarih between '{1}' and '{2}'
and f.CariId = {3} and f.Seri = '' and f.Sira = '' and f.Iptal = 0 and f.Ikram = 0 and f.Miktar > 0 ",
                    subeId,
                    Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss"),
                    Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"),
                    cariId);
                var ret = con.Query<frFis>(sql).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        #endregion

        #region TS

        /// <summary>
        /// Sets Gon = 1 on the row with the given Id in the named table. It returns true when the
        /// update completes, and false when the disable, the update or the enable throws; that
        /// exception is logged.
        /// </summary>
        public static bool TSGonUp(SqlConnection con, string tablo, int Id)
        {
            try
            {
                // Only these five tables get their trigger switched off. For any other table name,
                // only the update runs.
                bool trigger = tablo == "frFis" || tablo == "frOdeme" || tablo == "frKasaHareket" || tablo == "frBankaHareket" || tablo == "frFatura";
                // Wraps the name in brackets and doubles any ']' so the name stays one identifier.
                // For example, frFis becomes [frFis] and its trigger name becomes
                // [trg_ListCari_frFis_Update].
                var tabloAdi = "[" + tablo.Replace("]", "]]") + "]";
                var triggerAdi = "[trg_ListCari_" + tablo.Replace("]", "]]") + "_Update]";
                if (trigger)
                {
                    Exec(con, string.Format("ALTER TABLE {0} DISABLE TRIGGER {1}", tabloAdi, triggerAdi));
                }
                // The update runs between the disable and enable statements. Moving it outside
                // them would fire the trigger on the flag change. The enable runs even if the
                // update throws.
                var sql = string.Format("update {0} set Gon = 1 where Id = {1}", tabloAdi, Id);
                try
                {
                    con.Execute(sql);
                }
                finally
                {
                    if (trigger)
                    {
                        Exec(con, string.Format("ALTER TABLE {0} ENABLE TRIGGER {1}", tabloAdi, triggerAdi));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Lists this branch's unsynced slip rows that have a cashier (KasiyerId &gt; 0). Once
        /// TSGonUp flags a row, it no longer appears here.
        /// </summary>
        public static List<frFis> TSFisler(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFis where (Gon = 0 or Gon IS NULL) and SubeId = {0} and KasiyerId > 0", subeId);
                var ret = con.Query<frFis>(sql).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Lists unsynced slip rows recorded under another SubeId whose CariId equals the given
        /// branch id. The same subeId value fills both placeholders, so with subeId 7 the query
        /// matches SubeId != 7 and CariId = 7.
        /// </summary>
        public static List<frFis> TSGelenFisler(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFis where (Gon = 0 or Gon IS NULL) and SubeId != {0} and CariId = {1} and KasiyerId > 0", subeId, subeId);
                var ret = con.Query<frFis>(sql).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Lists this branch's unsynced slip discount rows from frFisIskonto.
        /// </summary>
        public static List<frFisIskonto> TSFisIskontolar(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFisIskonto where (Gon = 0 or Gon IS NULL) and SubeId = {0}",
                    subeId);
                var list = con.Query<frFisIskonto>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFisIskonto>();
            }
        }

        /// <summary>
        /// Lists this branch's unsynced slip extra rows from frFisIlave.
        /// </summary>
        public static List<frFisIlave> TSFisIlaveler(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFisIlave where (Gon = 0 or Gon IS NULL) and SubeId = {0}", subeId);
                var list = con.Query<frFisIlave>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFisIlave>();
            }
        }

        /// <summary>
        /// Lists this branch's unsynced stock count rows from frSayim.
        /// </summary>
        public static List<frSayim> TSSayimlar(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frSayim where (Gon = 0 or Gon IS NULL) and SubeId = {0}", subeId);
                var list = con.Query<frSayim>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSayim>();
            }
        }

        /// <summary>
        /// Lists this branch's unsynced invoice headers. Their lines are loaded separately, per
        /// invoice, through TSFaturaDetaylar.
        /// </summary>
        public static List<frFatura> TSFaturalar(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFatura where (Gon = 0 or Gon IS NULL) and SubeId = {0}", subeId);
                var list = con.Query<frFatura>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFatura>();
            }
        }

        /// <summary>
        /// Returns all lines of one invoice. There is no Gon or branch filter here, so the header's
        /// sync state decides what gets sent.
        /// </summary>
        public static List<frFaturaDetay> TSFaturaDetaylar(SqlConnection con, int faturaId)
        {
            try
            {
                var sql = string.Format(@"select * from frFaturaDetay where FaturaId = {0}", faturaId);
                var list = con.Query<frFaturaDetay>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFaturaDetay>();
            }
        }

        /// <summary>
        /// Lists this branch's unsynced production rows from frUretim.
        /// </summary>
        public static List<frUretim> TSUretim(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frUretim where (Gon = 0 or Gon IS NULL) and SubeId = {0}", subeId);
                var list = con.Query<frUretim>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frUretim>();
            }
        }

        #endregion

        #region Method
        /// <summary>
        /// The counterpart of TSFisler: it returns the branch's cashier slip rows that already have
        /// Gon = 1.
        /// </summary>
        public static List<frFis> TSListFis(SqlConnection con, int subeId)
        {
            try
            {
                var sql = string.Format(@"select * from frFis where KasiyerId > 0 and Gon = 1 and SubeId = {0}", subeId);
                var ret = con.Query<frFis>(sql).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Lists sale slips through the sp_ListSatisFis stored procedure. When the package module
        /// is on, package-table rows get their customer name from the package record.
        /// </summary>
        public static List<frFis> ListeleFis(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                var o = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                    CariId = cariId
                };

                // Dapper maps the anonymous object's property names to the procedure parameters,
                // and the int.MaxValue timeout lets a long report run without timing out.
                var ret = con.Query<frFis>("sp_ListSatisFis", o, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).AsList();
                if (Modul.Paket)
                {
                    foreach(var item in ret)
                    {
                        if(item.MasaTip == (int)SalonTipi.Paket)
                        {
                            // This costs one extra query per package row, so a list with 50
                            // package slips issues 50 PaketCariBilgi calls.
                            var paketCari = PaketCariBilgi(con, item.FisNo);
                            if(paketCari != null)
                            {
                                item.Cari = paketCari.Ad;
                                // When the package customer's name is empty, its address is shown
                                // instead. Because only "" is tested, a null name is left in
                                // place.
                                if(item.Cari == "")
                                {
                                    item.Cari = paketCari.Adres;
                                }
                            }
                        }
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Builds a slip summary for each of the customer's package slips (frPaketFis rows with
        /// FisNo &gt; 0). It runs one aggregate query per package slip and appends the results in
        /// the order the package slips were read.
        /// </summary>
        public static List<frFis> ListelePaketFis(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                List<frFis> resp = new List<frFis>();
                // The branch filter here and in the query below comes from Ayar.SubeId.
                string paketSql = $"select * from frPaketFis where CariId = {cariId} and FisNo > 0 and SubeId = {Ayar.SubeId}";
                var lstPaketFis = con.Query<frPaketFis>(paketSql).AsList();
                foreach(var pf in lstPaketFis)
                {
                    // The innermost query yields one row per slip line within the date range. Each
                    // row carries the line total (the single row's SatisFiyat times Miktar), the
                    // slip's percent and amount discount sums, cash payments (OdemeTipiId 0) and
                    // other payments (OdemeTipiId > 0, except 99), counting only payments with
                    // CariId 0. T sums the line totals per slip and shows 'HIZLI SATIS' as the
                    // table for MasaTip 0. E subtracts both discounts. For example, lines of 2 ×
                    // 10 and 1 × 5 give 25, and discounts of 3 and 2 leave a Tutar of 20.
                    string satisSql = $@"select
                                        E.YuzdeIsk,
                                        E.TutarIsk,
                                        E.FisNo,
                                        E.Masa,
                                        max(E.Tarih) as Tarih,
                                        E.MasaTip,
                                        E.Cari,
                                        E.Seri,
                                        E.Sira,
                                        (E.Tutar - E.YuzdeIsk - E.TutarIsk) as Tutar,
                                        (E.Nakit) as Nakit,
                                        (E.Pos) as Pos
                                        from
                                        (
                                        select
                                        T.YuzdeIsk,
                                        T.TutarIsk,
                                        T.FisNo,
                                        T.Nakit,
                                        T.Pos,
                                        (CASE
                                            WHEN T.MasaTip = 0 THEN 'HIZLI SATIS'
                                            ELSE T.Masa
                                        END) as Masa,
                                        max(T.Tarih) as Tarih, T.MasaTip, T.Cari, T.Seri, T.Sira, sum(T.Tutar) as Tutar from
                                        (
                                        select
                                        (select isnull(((select isnull((sum(Tutar)),0) from frFisIskonto
                                        where FisNo = f.FisNo and Yuzde = 1 and Tutar > 0 and SubeId = {Ayar.SubeId})),0)) as YuzdeIsk,
                                        (select isnull(((select isnull((sum(Tutar)),0) from frFisIskonto
                                        where FisNo = f.FisNo and Yuzde = 0 and Tutar > 0 and SubeId = {Ayar.SubeId})),0)) as TutarIsk,
                                        f.FisNo,
                                        f.Tarih,
                                        f.Seri,
                                        f.Sira,
                                        isnull(((select Ad from frCari where Id = f.CariId)),'') as Cari,
                                        ISNULL(((select s.Tip from frMasa m
                                        inner join frSalon s on s.Id = m.SalonId
                                        where m.Id = f.MasaId)),0) as MasaTip,
                                        isnull(((select isnull((Masa), '') from frMasa where Id = f.MasaId)),'') as Masa,
                                        isnull(((select CAST((sum(SatisFiyat) * sum(Miktar)) as decimal(18,8)) from frFis where Id = f.Id and SubeId = {Ayar.SubeId})),0) as Tutar,
                                        isnull(((select isnull((sum(Tutar)),0) from frOdeme where OdemeTipiId = 0 and SubeId = {Ayar.SubeId} and FisNo = f.FisNo and CariId = 0)),0) as Nakit,
                                        isnull(((select isnull((sum(Tutar)),0) from frOdeme where OdemeTipiId > 0 and OdemeTipiId != 99 and SubeId = {Ayar.SubeId} and FisNo = f.FisNo and CariId = 0)),0) as Pos
                                        from frFis f where f.SubeId = {Ayar.SubeId} and f.Tarih between '{Tarih.GunBasi(bas):yyyy-MM-dd HH:mm:ss}' and '{Tarih.GunSonu(bit):yyyy-MM-dd HH:mm:ss}' and f.FisNo = {pf.FisNo}
                                        ) as T
                                        group by T.FisNo, T.Masa, T.MasaTip, T.Cari, T.Seri, T.Sira, T.YuzdeIsk, T.TutarIsk, T.Nakit, T.Pos
                                        ) as E
                                        group by E.FisNo, E.Masa, E.MasaTip, E.Cari, E.Seri, E.Sira, E.Tutar, E.YuzdeIsk, E.TutarIsk, E.Nakit, E.Pos";
                    var lstSatis = con.Query<frFis>(satisSql).AsList();

                    foreach (var item in lstSatis)
                    {
                        // Unlike ListeleFis, the package-name swap here does not depend on
                        // Modul.Paket being on.
                        if (item.MasaTip == (int)SalonTipi.Paket)
                        {
                            var paketCari = PaketCariBilgi(con, item.FisNo);
                            if (paketCari != null)
                            {
                                item.Cari = paketCari.Ad;
                                if(item.Cari == "")
                                {
                                    item.Cari = paketCari.Adres;
                                }
                            }
                        }
                    }
                    // When a package slip has no lines in the date range, its query returns
                    // nothing and adds no row.
                    resp.AddRange(lstSatis);
                }
                return resp;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Same flow as ListeleFis, but reads deleted slips from sp_ListSatisFisSilinen and applies
        /// the same package-name swap when Modul.Paket is on.
        /// </summary>
        public static List<frFis> ListeleFisSilinen(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                var o = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                    CariId = cariId
                };

                var ret = con.Query<frFis>("sp_ListSatisFisSilinen", o, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).AsList();
                if (Modul.Paket)
                {
                    foreach (var item in ret)
                    {
                        if (item.MasaTip == (int)SalonTipi.Paket)
                        {
                            var paketCari = PaketCariBilgi(con, item.FisNo);
                            if (paketCari != null)
                            {
                                item.Cari = paketCari.Ad;
                                if (item.Cari == "")
                                {
                                    item.Cari = paketCari.Adres;
                                }
                            }
                        }
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Returns the rows of sp_ListGununSatislari for the given range, branch and customer, with
        /// no further processing.
        /// </summary>
        public static List<frFis> ListGununSatislari(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                var o = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                    CariId = cariId
                };

                var ret = con.Query<frFis>("sp_ListGununSatislari", o, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Sends the same four parameters to sp_ListGununSatislari and returns its rows unchanged.
        /// </summary>
        public static List<frFis> ListGununAlislari(SqlConnection con, DateTime bas, DateTime bit, int subeId, int cariId)
        {
            try
            {
                var o = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                    CariId = cariId
                };

                var ret = con.Query<frFis>("sp_ListGununSatislari", o, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).AsList();
                return ret;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFis>();
            }
        }

        #endregion
    }
}
