using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// List queries. Like the VT methods, each logs an error and returns an empty list.
    /// </summary>
    public class Liste
    {
        /// <summary>
        /// Stored incoming product-tracking notices with their item rows in Detaylar: the one with
        /// the given Id, or all of them, newest first, when id is 0.
        /// </summary>
        public static List<frBktsGelenBildirim> BktsGelenBildirim(SqlConnection con, int id)
        {
            try
            {
                string sql = "select * from frBktsGelenBildirim";
                if (id > 0)
                    sql += " where Id = @Id";
                sql += " order by Id desc";

                var lst = con.Query<frBktsGelenBildirim>(sql, new { Id = id }).ToList();
                foreach (var item in lst)
                {
                    item.Detaylar = con.Query<frBktsGelenBildirimDetay>("select * from frBktsGelenBildirimDetay where GelenBildirimId = @Id order by Id",
                        new { Id = item.Id }).ToList();
                }
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "id: " + id);
                return new List<frBktsGelenBildirim>();
            }
        }

        /// <summary>
        /// Fitness movements of one member card, or of all cards when fitnessCariId is 0, in date
        /// order, with the names shown in the lists: card, cashier, operation (1 top-up, 2 entry)
        /// and payment type (0 cash). HakBakiye is the member's remaining uses after the row: top-ups
        /// add Miktar and entries take it off, as Bilgi.FitnessCariKalanHak counts them. Sira numbers
        /// the rows from 1.
        /// </summary>
        public static List<frFitnessHareket> FitnessHareket(SqlConnection con, int fitnessCariId)
        {
            try
            {
                string sql = @"select h.*,
                                isnull((c.Ad),'') as CariAdi,
                                isnull((k.Ad),'') as Kasiyer,
                                (CASE
                                    WHEN h.IslemTipiId = 1 THEN N'Yükleme'
                                    WHEN h.IslemTipiId = 2 THEN N'Giriş'
                                    ELSE ''
                                END) as IslemTipi,
                                (CASE
                                    WHEN h.OdemeTipiId = 0 THEN N'Nakit'
                                    ELSE isnull((o.Ad),'')
                                END) as OdemeTipi
                                from frFitnessHareket h
                                left join frFitnessCari c on c.Id = h.FitnessCariId
                                left join frKullanici k on k.Id = h.KasiyerId
                                left join frCari o on o.Id = h.OdemeTipiId";
                if (fitnessCariId > 0)
                    sql += " where h.FitnessCariId = @FitnessCariId";
                sql += " order by h.Tarih, h.Id";

                var lst = con.Query<frFitnessHareket>(sql, new { FitnessCariId = fitnessCariId }).ToList();

                var bakiyeler = new Dictionary<int, int>();
                int sira = 1;
                foreach (var item in lst)
                {
                    int bakiye;
                    bakiyeler.TryGetValue(item.FitnessCariId, out bakiye);
                    if (item.IslemTipiId == 1) bakiye += item.Miktar;
                    if (item.IslemTipiId == 2) bakiye -= item.Miktar;
                    bakiyeler[item.FitnessCariId] = bakiye;

                    item.HakBakiye = bakiye;
                    item.Sira = sira;
                    sira++;
                }
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "fitnessCariId: " + fitnessCariId);
                return new List<frFitnessHareket>();
            }
        }

        /// <summary>
        /// The tables of a salon that carry the given name, oldest first.
        /// </summary>
        public static List<frMasa> MasaByName(SqlConnection con, int salonId, string masa)
        {
            try
            {
                var lst = con.Query<frMasa>("select * from frMasa where SalonId = @SalonId and Masa = @Masa order by Id",
                    new { SalonId = salonId, Masa = masa ?? "" }).ToList();
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "salonId: " + salonId + " masa: " + masa);
                return new List<frMasa>();
            }
        }

        /// <summary>
        /// Receipt lines deleted between bas and bit (frFisTemps, written by Ekle.FisTemps), in
        /// the order they were deleted. The rows carry no branch.
        /// </summary>
        public static List<frFisTemps> SilinenFis(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var lst = con.Query<frFisTemps>("select * from frFisTemps where SilinmeTarihi between @Bas and @Bit order by SilinmeTarihi, Id",
                    new { Bas = bas, Bit = bit }).ToList();
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFisTemps>();
            }
        }
    }
}
