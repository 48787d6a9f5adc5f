/*
 * Reads image records and per-account sales-slip data from SQL Server through Dapper, for building
 * account statements. Each method takes an open SqlConnection, runs one or two parameterized
 * queries and maps the rows onto model objects. Any exception is logged through Log.Yzdb with the
 * class and method name, and the method then returns null or an empty list instead of the
 * exception. The statement methods filter frFis by branch, account and date range. Their
 * swapped-parameter queries read the same table from the other side, using the branch id as the
 * account and the account id as the branch. No state is shared, so the calls can be made in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using System.Reflection;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Http;
using RestSharp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO.Compression;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns the frUrunResim row whose Id matches, or null; FirstOrDefault gives null for a
        /// missing row, and the catch gives null for a failed query, so callers cannot tell the two
        /// apart.
        /// </summary>
        public static frUrunResim UrunResimCagir(SqlConnection con, int resimId)
        {
            try
            {
                string command = "select * from frUrunResim where Id = @Id";
                frUrunResim resim = con.Query<frUrunResim>(command, new { Id = resimId }).FirstOrDefault();
                return resim;
            }
            catch (Exception ex)
            {
                // Logs the failure with the declaring class and method names taken by reflection,
                // and an empty extra-info string.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Same lookup as UrunResimCagir, against frCariResim.
        /// </summary>
        public static frCariResim CariResimCagir(SqlConnection con, int resimId)
        {
            try
            {
                string command = "select * from frCariResim where Id = @Id";
                frCariResim resim = con.Query<frCariResim>(command, new { Id = resimId }).FirstOrDefault();
                return resim;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Builds per-slip totals for one account: slips the branch wrote to the account fill
        /// SatisTutari, and slips written the other way round fill AlisTutari, so each returned
        /// item carries only one of the two amounts.
        /// </summary>
        public static List<CariFaturaliEkstreModel> SatisFislerTTF(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                // The bounds pass through Tarih.GunBasi and Tarih.GunSonu and go to SQL as
                // yyyy-MM-dd HH:mm:ss text; between is inclusive at both ends.
                var parametreler = new
                {
                    SubeId = subeId,
                    CariId = cariId,
                    Bas = Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss"),
                    Bit = Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")
                };
                // For each frFis row, the subquery multiplies sum(SatisFiyat) by sum(Miktar) over
                // the rows sharing that row's Id; a single row with price 12.5 and quantity 4
                // gives 50.00000000. The outer query adds these per FisNo and keeps the latest
                // Tarih. Only rows that are not cancelled or Ikram and have empty Seri and Sira
                // count.
                string command = @"select max(T.Tarih) as Tarih, sum(T.Tutar) as SatisTutari, T.FisNo from (
                                    select
                                    f.Tarih,
                                    isnull(((select CAST((sum(SatisFiyat) * sum(Miktar)) as decimal(18,8)) from frFis where Id = f.Id and SubeId = @SubeId)),0) as Tutar,
                                    f.FisNo
                                    from frFis f
                                    where f.SubeId = @SubeId and f.Iptal = 0 and f.Ikram = 0 and f.Seri = '' and f.Sira = '' and f.CariId = @CariId
                                    and f.Tarih between @Bas and @Bit
                                    group by f.FisNo, f.Tarih, f.SatisFiyat, f.Miktar, f.Id
                                    ) as T
                                    group by T.FisNo";
                var satisFisler = con.Query<CariFaturaliEkstreModel>(command, parametreler).ToList();

                // The same query with @SubeId and @CariId exchanged, so it picks rows recorded
                // under branch cariId for account subeId and names the total AlisTutari.
                string command2 = @"select max(T.Tarih) as Tarih, sum(T.Tutar) as AlisTutari, T.FisNo from (
                                    select
                                    f.Tarih,
                                    isnull(((select CAST((sum(SatisFiyat) * sum(Miktar)) as decimal(18,8)) from frFis where Id = f.Id and SubeId = @CariId)),0) as Tutar,
                                    f.FisNo
                                    from frFis f
                                    where f.SubeId = @CariId and f.Iptal = 0 and f.Ikram = 0 and f.Seri = '' and f.Sira = '' and f.CariId = @SubeId
                                    and f.Tarih between @Bas and @Bit
                                    group by f.FisNo, f.Tarih, f.SatisFiyat, f.Miktar, f.Id
                                    ) as T
                                    group by T.FisNo";
                var satinAlinanlar = con.Query<CariFaturaliEkstreModel>(command2, parametreler).ToList();
                // The purchase rows are appended after the sales rows without sorting, so the
                // caller receives sales first.
                satisFisler.AddRange(satinAlinanlar);
                return satisFisler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CariFaturaliEkstreModel>();
            }
        }
        /// <summary>
        /// Returns the discount total per slip from frFisIskonto, for the account's slips in the
        /// range that are not cancelled and have a KasiyerId, each turned into a credit entry.
        /// </summary>
        public static List<CariHareket> SatisFisIskontolar(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                // The bounds are used as given, without GunBasi or GunSonu, so a bit value at
                // 00:00 leaves out the rest of that day. The Tarih subquery takes the latest
                // matching slip date and does not reapply the range.
                string command = @"select 
                                T.Tutar,
                                T.FisNo,
                                (select max(Tarih) from frFis where FisNo = T.FisNo and SubeId = @SubeId
                                and Iptal = 0 and KasiyerId IS NOT NULL and CariId = @CariId) as Tarih
                                from (
                                select isnull((sum(fi.Tutar)),0) as Tutar, fi.FisNo from frFisIskonto fi
                                where SubeId = @SubeId
                                and FisNo in 
                                (
                                select FisNo from frFis 
                                where CariId = @CariId and Iptal = 0 and KasiyerId IS NOT NULL
                                and SubeId = @SubeId and Tarih between @Bas and @Bit
                                )
                                group by fi.FisNo
                                ) as T";
                var liste = con.Query<CariHareket>(command, new
                {
                    SubeId = subeId,
                    CariId = cariId,
                    Bas = bas.ToString("yyyy-MM-dd HH:mm:ss"),
                    Bit = bit.ToString("yyyy-MM-dd HH:mm:ss")
                }).ToList();
                // Each discount becomes a credit: Alacak equals the summed Tutar, the description
                // carries the slip number, and KasaHareketTipi is set to 17.
                foreach (var iskonto in liste)
                {
                    iskonto.Alacak = iskonto.Tutar;
                    iskonto.Aciklama = iskonto.FisNo + " nolu fiş İndirimi";
                    iskonto.KasaHareketTipi = 17;
                }
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CariHareket>();
            }
        }
        /// <summary>
        /// Lists slip lines as statement entries. With gelen false it lists lines the branch sold
        /// to the account, priced with their add-ons. With gelen true it lists lines recorded under
        /// branch cariId for account subeId, at plain SatisFiyat and with Iade set to 1.
        /// </summary>
        public static List<CariHareket> SatisFisler(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId, bool gelen)
        {
            try
            {
                // Ilave sums the frIlave prices of the line's frFisIlave rows: Arti-only and fixed
                // Arti rows add, Eksi-only and fixed Eksi rows subtract. Price 10 with a plus-2
                // add-on and a fixed minus-0.5 one gives Fiyat 11.5. Only lines with positive
                // Miktar and SatisFiyat are kept, and the inner joins drop lines whose product or
                // unit row is missing.
                string command = @"select E.FisNo, E.Tarih, E.Miktar, (E.Fiyat + E.Ilave) as Fiyat, E.BirimId, E.UrunId, E.UrunAdi, E.CariId, E.KdvDahil, E.SeriNo, E.SiraNo, E.Birim from (
                                select
                                f.FisNo,
                                f.Tarih,
                                f.Miktar,
                                f.SatisFiyat as Fiyat,
                                b.Id as BirimId,
                                b.Birim as Birim,
                                u.Id as UrunId,
                                u.UrunAdi as UrunAdi,
                                f.CariId,
                                1 as KdvDahil,
                                f.Seri as SeriNo,
                                f.Sira as SiraNo,
								(
								isnull((
								(select isnull((sum((T.IlaveEkleFiyat + T.IlaveSabitEkleFiyat - T.IlaveCikarFiyat - T.IlaveSabitCikarFiyat))),0) as Ilave from (
									(select
									isnull(((select isnull((Fiyat),0) from frIlave where Id = IlaveId and Arti = 1 and Eksi = 0 and Sabit = 0)),0) as IlaveEkleFiyat,
									isnull(((select isnull((Fiyat),0) from frIlave where Id = IlaveId and Arti = 0 and Eksi = 1 and Sabit = 0)),0) as IlaveCikarFiyat,
									isnull(((select isnull((Fiyat),0) from frIlave where Id = IlaveId and Arti = 1 and Sabit = 1)),0) as IlaveSabitEkleFiyat,
									isnull(((select isnull((Fiyat),0) from frIlave where Id = IlaveId and Eksi = 1 and Sabit = 1)),0) as IlaveSabitCikarFiyat
									from frFisIlave where FisId = f.Id and SubeId = @SubeId and IlaveId > 0 and FisNo = f.FisNo)
									) as T) 
								),0)
								) as Ilave
                                from frFis f
                                inner join frUrun u on u.Id = f.UrunId
                                inner join frBirim b on b.Id = u.BirimId
                                where f.Iptal = 0 and f.Miktar > 0 and f.SatisFiyat > 0
                                and f.CariId = @CariId
                                and f.Tarih between @Bas and @Bit
                                and f.Seri = ''
								and f.Sira = ''
                                and f.SubeId = @SubeId
								) as E
                                ";
                // With gelen set, this query replaces the first one entirely, so add-on prices are
                // not included for incoming lines.
                if (gelen)
                {
                    command = @"select
                                f.FisNo,
                                f.Tarih,
                                f.Miktar,
                                f.SatisFiyat as Fiyat,
                                b.Id as BirimId,
                                b.Birim as Birim,
                                u.Id as UrunId,
                                u.UrunAdi as UrunAdi,
                                f.CariId,
                                1 as KdvDahil,
                                f.Seri as SeriNo,
                                f.Sira as SiraNo,
                                1 as Iade
                                from frFis f
                                inner join frUrun u on u.Id = f.UrunId
                                inner join frBirim b on b.Id = u.BirimId
                                where f.Iptal = 0 and f.Miktar > 0 and f.SatisFiyat > 0
                                and f.CariId = @SubeId
                                and f.Tarih between @Bas and @Bit
                                and f.Seri = ''
								and f.Sira = ''
                                and f.SubeId = @CariId
                                ";

                }
                // Both queries take the same parameter object; the direction swap is written into
                // the SQL text, not into the parameters.
                var satislar = con.Query<CariHareket>(command, new
                {
                    SubeId = subeId,
                    CariId = cariId,
                    Bas = bas.ToString("yyyy-MM-dd HH:mm:ss"),
                    Bit = bit.ToString("yyyy-MM-dd HH:mm:ss")
                }).ToList();
                // The line amount is Miktar times Fiyat: incoming lines put it in Alacak, outgoing
                // lines in Borc, and the other side is set to 0.
                foreach (var satis in satislar)
                {
                    if (gelen)
                    {
                        satis.Alacak = satis.Miktar * satis.Fiyat;
                        satis.Borc = 0;
                        // In a culture that uses a comma as the decimal separator, n3 turns 2 into
                        // "2,000", which the Replace cuts to "2", while 2.5 stays "2,500".
                        satis.Aciklama = satis.Miktar.ToString("n3").Replace(",000", "") + " " + satis.Birim + " " + satis.UrunAdi + " giriş";
                    }
                    else
                    {
                        satis.Borc = satis.Miktar * satis.Fiyat;
                        satis.Alacak = 0;
                        satis.Aciklama = satis.Miktar.ToString("n3").Replace(",000", "") + " " + satis.Birim + " " + satis.UrunAdi + " çıkış";
                    }
                    // Tutar holds the unsigned line amount in both directions; the direction shows
                    // only through Borc and Alacak.
                    satis.Tutar = satis.Miktar * satis.Fiyat;
                }



                return satislar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CariHareket>();
            }
        }
    }
}
