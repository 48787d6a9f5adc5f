using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// Sums and detail lists of the Z report (VT.ZModel) and the cash day (VT.KasaDetayCek) for a
    /// branch and a date range. Sales are receipt lines that are neither cancelled nor
    /// complimentary and whose receipt was closed by a cashier. Like the VT methods, each logs an
    /// error and returns 0 or an empty list; IstatistikProc returns null.
    /// </summary>
    public static class RaporModel
    {
        /// <summary>
        /// Sales made on account: the payments of type 99 ("Veresiye"), one row each, with the
        /// receipt's account as CariId and its name as Aciklama.
        /// </summary>
        public static List<CariHareket> VeresiyeDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                string sql = @"select T.Tarih, T.FisNo, T.Tutar, T.CariId, isnull((c.Ad),'') as Aciklama from (
                                select o.Tarih, o.FisNo, o.Tutar,
                                isnull(((select max(f.CariId) from frFis f where f.FisNo = o.FisNo and f.SubeId = o.SubeId)),0) as CariId
                                from frOdeme o
                                where o.OdemeTipiId = 99 and o.SubeId = @SubeId and o.Tarih between @Bas and @Bit
                                ) as T
                                left join frCari c on c.Id = T.CariId
                                order by T.Tarih";
                return con.Query<CariHareket>(sql, new { SubeId = subeId, Bas = bas, Bit = bit }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariHareket>();
            }
        }

        /// <summary>
        /// Transfer receipts to other branches: receipts written to a branch account (Tip 7),
        /// not invoiced and without any payment, one row per receipt.
        /// </summary>
        public static List<CariHareket> TransferDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return TransferFisleri(con, bas, bit, subeId, true);
        }

        /// <summary>
        /// Transfer receipts to customers: receipts written to any other account, not invoiced
        /// and without any payment, one row per receipt.
        /// </summary>
        public static List<CariHareket> CariTransferDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return TransferFisleri(con, bas, bit, subeId, false);
        }

        static List<CariHareket> TransferFisleri(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool subeye)
        {
            try
            {
                string sql = @"select T.FisNo, max(T.Tarih) as Tarih, T.CariId, c.Ad as Aciklama, sum(T.Tutar) as Tutar from (
                                select f.FisNo, f.Tarih, f.CariId, (f.SatisFiyat * f.Miktar) as Tutar
                                from frFis f
                                where f.SubeId = @SubeId and f.CariId > 0 and f.Iptal = 0 and f.Ikram = 0
                                and f.Seri = '' and f.Sira = ''
                                and f.Tarih between @Bas and @Bit
                                and not exists (select o.Id from frOdeme o where o.FisNo = f.FisNo and o.SubeId = @SubeId)
                                ) as T
                                inner join frCari c on c.Id = T.CariId
                                where " + (subeye ? "c.Tip = @SubeTip" : "c.Tip <> @SubeTip") + @"
                                group by T.FisNo, T.CariId, c.Ad
                                order by max(T.Tarih)";
                return con.Query<CariHareket>(sql, new { SubeId = subeId, Bas = bas, Bit = bit, SubeTip = (int)Enums.CariTip.Sube }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "subeye: " + subeye);
                return new List<CariHareket>();
            }
        }

        /// <summary>
        /// Expense details, as the Z report lists them (sp_ZMasraf).
        /// </summary>
        public static List<ZMasrafDetaylar> MasrafDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZMasraflar(con, bas, bit, subeId);
        }

        /// <summary>
        /// Income from accounts, as the Z report lists it (sp_ZCariGelirler).
        /// </summary>
        public static List<ZCariGelirler> CariGelirler(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZCariGelirler(con, bas, bit, subeId);
        }

        /// <summary>
        /// Sales total of one place: the lines of receipts whose table is in a salon of that Tip,
        /// or that have no table or a held one (Tip 3) for Tezgah. Discounts are not taken off and
        /// extras are not added (VT.ZModel adds IlaveHesapla's net).
        /// </summary>
        public static decimal SatisOdemeYeriToplam(SqlConnection con, DateTime bas, DateTime bit, SatisOdemeYeri yer, int subeId)
        {
            try
            {
                string sql = @"select isnull((sum(f.SatisFiyat * f.Miktar)),0) from frFis f
                                left join frMasa m on m.Id = f.MasaId
                                left join frSalon s on s.Id = m.SalonId
                                where f.SubeId = @SubeId and f.Tarih between @Bas and @Bit
                                and f.Iptal = 0 and f.Ikram = 0 and isnull(f.KasiyerId,0) > 0
                                and (CASE WHEN s.Tip IN (1, 2) THEN s.Tip ELSE 0 END) = @Tip";
                return con.Query<decimal>(sql, new { SubeId = subeId, Bas = bas, Bit = bit, Tip = (int)yer }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "yer: " + yer);
                return 0;
            }
        }

        /// <summary>
        /// Total of the payments of one kind: cash is OdemeTipiId 0, card any type above 0 other
        /// than 99 (on account). fisOdemeleri keeps only payments that close a receipt (FisNo above
        /// 0); cariHaric leaves out payments recorded for an account (CariId above 0), as the
        /// receipt lists count Nakit and Pos (VT.Fis.cs, Z).
        /// </summary>
        public static decimal SatisOdemeTipiToplam(SqlConnection con, DateTime bas, DateTime bit, SatisOdemeTuru tur, int subeId, bool fisOdemeleri, bool cariHaric)
        {
            try
            {
                string sql = @"select isnull((sum(o.Tutar)),0) from frOdeme o
                                where o.SubeId = @SubeId and o.Tarih between @Bas and @Bit";
                if (tur == SatisOdemeTuru.Nakit)
                    sql += " and o.OdemeTipiId = 0";
                else
                    sql += " and o.OdemeTipiId > 0 and o.OdemeTipiId <> 99";
                if (fisOdemeleri)
                    sql += " and o.FisNo > 0";
                if (cariHaric)
                    sql += " and o.CariId = 0";

                return con.Query<decimal>(sql, new { SubeId = subeId, Bas = bas, Bit = bit }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "tur: " + tur);
                return 0;
            }
        }

        /// <summary>
        /// Collections (gelir) or payments (gider) with accounts in the cash book (frKasaHareket
        /// FisTipiId 2): in cash (OdemeTipiId 0) when nakit, otherwise the ones moved through
        /// another box or payment type (OdemeTipiId above 0).
        /// </summary>
        public static decimal CariGG(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool gelir, bool nakit)
        {
            try
            {
                string sql = @"select isnull((sum(Tutar)),0) from frKasaHareket
                                where SubeId = @SubeId and Tarih between @Bas and @Bit
                                and FisTipiId = 2 and IsGiris = @IsGiris"
                                + (nakit ? " and OdemeTipiId = 0" : " and OdemeTipiId > 0");
                return con.Query<decimal>(sql, new { SubeId = subeId, Bas = bas, Bit = bit, IsGiris = gelir }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "gelir: " + gelir + " nakit: " + nakit);
                return 0;
            }
        }

        /// <summary>
        /// Extras on the sold lines. An extra priced per unit counts Fiyat × the line's Miktar, a
        /// fixed one (Sabit) its Fiyat once; Arti adds to the price and Eksi takes off, with the
        /// same flag rules as the receipt statements (VT.SatisFisler).
        /// </summary>
        public static List<rprIlave> IlaveHesapla(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                string sql = @"select
                                (CASE WHEN i.Arti = 1 and i.Eksi = 0 and i.Sabit = 0 THEN i.Fiyat * f.Miktar ELSE 0 END) as IlaveEkleFiyat,
                                (CASE WHEN i.Arti = 0 and i.Eksi = 1 and i.Sabit = 0 THEN i.Fiyat * f.Miktar ELSE 0 END) as IlaveCikarFiyat,
                                (CASE WHEN i.Arti = 1 and i.Sabit = 1 THEN i.Fiyat ELSE 0 END) as IlaveSabitEkleFiyat,
                                (CASE WHEN i.Eksi = 1 and i.Sabit = 1 THEN i.Fiyat ELSE 0 END) as IlaveSabitCikarFiyat
                                from frFisIlave fi
                                inner join frFis f on f.Id = fi.FisId
                                inner join frIlave i on i.Id = fi.IlaveId
                                where fi.SubeId = @SubeId and f.SubeId = @SubeId and f.Tarih between @Bas and @Bit
                                and f.Iptal = 0 and f.Ikram = 0 and isnull(f.KasiyerId,0) > 0";
                return con.Query<rprIlave>(sql, new { SubeId = subeId, Bas = bas, Bit = bit }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<rprIlave>();
            }
        }

        /// <summary>
        /// Category turnover with each category's sub-category breakdown, as Z.ZKategoriCirolar
        /// builds it, for grup "kateg" (the form VT.ZModel calls); any other grup gives the
        /// category rows without the breakdown.
        /// </summary>
        public static List<ZKategoriCirolar> KategoriCirolar(SqlConnection con, DateTime bas, DateTime bit, string grup, int subeId)
        {
            var lst = Z.ZKategoriCirolar(con, bas, bit, subeId);
            if (grup != "kateg")
            {
                foreach (var item in lst)
                {
                    item.ZAltKategoriCirolar = null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Card turnover per payment type (OdemeTipiId above 0, other than 99), largest first,
        /// counted like SatisOdemeTipiToplam's card total: CariId is the payment type's account,
        /// OdemeTipi its name.
        /// </summary>
        public static List<rprCiroOdemeTipleri> OdemeTipleriCirolar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                string sql = @"select o.OdemeTipiId as CariId, isnull((c.Ad),'') as OdemeTipi, sum(o.Tutar) as Tutar
                                from frOdeme o
                                left join frCari c on c.Id = o.OdemeTipiId
                                where o.SubeId = @SubeId and o.Tarih between @Bas and @Bit
                                and o.OdemeTipiId > 0 and o.OdemeTipiId <> 99
                                and o.FisNo > 0 and o.CariId = 0
                                group by o.OdemeTipiId, c.Ad
                                order by sum(o.Tutar) desc";
                return con.Query<rprCiroOdemeTipleri>(sql, new { SubeId = subeId, Bas = bas, Bit = bit }).ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<rprCiroOdemeTipleri>();
            }
        }

        /// <summary>
        /// Cancelled lines, as the Z report lists them (sp_ZIptalIkram rows of Tip "IPTAL").
        /// </summary>
        public static List<ZIptalIkram> IptalDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZIptalIkramlar(con, bas, bit, subeId).Where(u => u.Tip == "IPTAL").ToList();
        }

        /// <summary>
        /// Complimentary lines, as the Z report lists them (sp_ZIptalIkram rows of Tip "IKRAM").
        /// </summary>
        public static List<ZIptalIkram> IkramDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZIptalIkramlar(con, bas, bit, subeId).Where(u => u.Tip == "IKRAM").ToList();
        }

        /// <summary>
        /// Product sales, as the Z report lists them (sp_ZUrunSatislar, merged by product).
        /// </summary>
        public static List<ZUrunSatisDetaylar> UrunSatisDetay(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZUrunSatisDetaylar(con, bas, bit, subeId);
        }

        /// <summary>
        /// Turnover per waiter with shares, as the Z report lists it (sp_ZGarson).
        /// </summary>
        public static List<ZGarson> GarsonDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            return Z.ZGarson(con, bas, bit, subeId);
        }

        /// <summary>
        /// Receipt statistics of the range: closed receipts and their sales, the average receipt,
        /// and the cancelled and complimentary line totals. Null when the query fails.
        /// </summary>
        public static rprIstatistik IstatistikProc(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                string sql = @"select
                                count(distinct (CASE WHEN f.Iptal = 0 and isnull(f.KasiyerId,0) > 0 THEN f.FisNo END)) as FisSayisi,
                                isnull((sum(CASE WHEN f.Iptal = 0 and f.Ikram = 0 and isnull(f.KasiyerId,0) > 0 THEN f.SatisFiyat * f.Miktar ELSE 0 END)),0) as SatisToplam,
                                isnull((sum(CASE WHEN f.Iptal = 1 THEN f.SatisFiyat * f.Miktar ELSE 0 END)),0) as IptalToplam,
                                isnull((sum(CASE WHEN f.Iptal = 0 and f.Ikram = 1 THEN f.SatisFiyat * f.Miktar ELSE 0 END)),0) as IkramToplam
                                from frFis f
                                where f.SubeId = @SubeId and f.Tarih between @Bas and @Bit";
                var ist = con.Query<rprIstatistik>(sql, new { SubeId = subeId, Bas = bas, Bit = bit }).FirstOrDefault();
                if (ist != null && ist.FisSayisi > 0)
                {
                    ist.FisOrtalamasi = ist.SatisToplam / ist.FisSayisi;
                }
                return ist;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
    }
}
