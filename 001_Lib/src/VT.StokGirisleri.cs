/*
 * Static data-access helpers on the partial VT class for stock counts, production, waste and
 * remaining-stock entries, plus product, category, barcode, currency, payment and staff-earnings
 * lookups. Each one takes an open SqlConnection and uses Dapper, either with SQL built by
 * String.Format or with a stored procedure call. Every method catches its own exceptions and
 * passes them to Log.Yzdb with the class and method name, then returns a fallback: an empty list,
 * false, null, or true in MevcutMu. The entry methods (SayimGir, UretimGir and its siblings) all
 * follow the same sequence: look up the row for that product, branch and day, copy its Id onto a
 * new model, then either hand the model to a DB.Ekle* method or delete the matching rows.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace Lib
{
    public partial class VT
    {
        public static List<frSmsLog> ListSmsLog(SqlConnection con, int cariId)
        {
            try
            {
                // Rows come back newest first, because they are sorted by Id in descending order.
                string sorgu = String.Format(@"select * from frSmsLog where CariId = {0} order by Id desc", cariId);
                List<frSmsLog> modeller = con.Query<frSmsLog>(sorgu).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frSmsLog>();
            }
        }

        /// <summary>
        /// Links unlinked trays to receipts. A tray counts as unlinked when both FisId and FisNo
        /// are 0 in branch 1. It is matched to an frFis row in branch 1 whose Aciklama equals the
        /// tray barcode and starts with '66'. Returns true only if the query and every update
        /// succeed.
        /// </summary>
        public static bool DuzeltEslesmeyenler(SqlConnection con)
        {
            try
            {
                string sorgu = @"select
                                t.Id as TepsiId,
                                t.Tarih as UretimTarihi,
                                t.Barkod as TepsiBarkod,
                                f.FisNo as FisNo,
                                f.Id as FisId,
                                f.Tarih as FisTarih
                                from frTepsi t
                                inner join frFis f on f.Aciklama = t.Barkod
                                where f.Aciklama like '66%'
                                and t.FisId = 0 and t.FisNo = 0 and t.SubeId = 1 and f.SubeId = 1
                                ";
                // If one barcode matches several frFis rows, the join returns the tray once per
                // match. Each row then updates the same tray, so the last row processed wins.
                List<Eslesmeyenler> modeller = con.Query<Eslesmeyenler>(sorgu).ToList();
                foreach (Eslesmeyenler model in modeller)
                {
                    // Each tray gets its own update statement. If one throws partway through, the
                    // updates already run stay in place and the method returns false.
                    string sorgu2 = String.Format("update frTepsi set FisId = {0}, FisNo = {1} where Id = {2}", model.FisId, model.FisNo, model.TepsiId);
                    con.Execute(sorgu2);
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
        /// Uses the same join and filter as DuzeltEslesmeyenler, so it previews the pairs that
        /// method would link. TepsiId and FisId are not selected, so they keep their default values
        /// on the returned models.
        /// </summary>
        public static List<Eslesmeyenler> ListEslesmeyenler(SqlConnection con)
        {
            try
            {
                string sorgu = @"select
                                t.Tarih as UretimTarihi,
                                t.Barkod as TepsiBarkod,
                                f.FisNo as FisNo,
                                f.Tarih as FisTarih
                                from frTepsi t
                                inner join frFis f on f.Aciklama = t.Barkod
                                where f.Aciklama like '66%'
                                and t.FisId = 0 and t.FisNo = 0 and t.SubeId = 1 and f.SubeId = 1
                                ";
                List<Eslesmeyenler> modeller = con.Query<Eslesmeyenler>(sorgu).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<Eslesmeyenler>();
            }
        }

        public static List<frAltKategori> ListAltKateg(SqlConnection con, int kategId)
        {
            try
            {
                string sorgu = "select * from frAltKategori where Aktif = 1 ";
                // With kategId 0 or negative, the category filter is left off and every active
                // subcategory is returned.
                if (kategId > 0)
                {
                    sorgu += String.Format(" and KategoriId = {0}", kategId);
                }
                List<frAltKategori> modeller = con.Query<frAltKategori>(sorgu).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frAltKategori>();
            }
        }

        public static List<BarkodListeModel> ListBarkodAll(SqlConnection con, int umTip, int apTip)
        {
            try
            {
                var parametreler = new { UMTip = umTip, APTip = apTip };
                // The positional arguments are param, no transaction, buffered results, and a
                // command timeout of int.MaxValue seconds.
                List<BarkodListeModel> modeller = con.Query<BarkodListeModel>("sp_ListBarkodAll", parametreler, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<BarkodListeModel>();
            }
        }
        public static List<frBarkod> ListBarkod(SqlConnection con, int urunId)
        {
            try
            {
                string sorgu = String.Format(@"select * from frBarkod where UrunId = {0}", urunId);
                List<frBarkod> modeller = con.Query<frBarkod>(sorgu).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frBarkod>();
            }
        }
        public static List<frUrun> AltKategUrunDoldur(SqlConnection con, int altKategId)
        {
            var parametreler = new { AltKategId = altKategId };
            try
            {
                // Rows are sorted by SiraNo in memory after the procedure returns, not in SQL.
                List<frUrun> modeller = con.Query<frUrun>("SP_AltKategUrunDoldur", parametreler, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).OrderBy(u => u.SiraNo).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// The hizli flag changes what ktgId means. When false, ktgId is sent to SP_KategUrunDoldur
        /// as KategId. When true, it is matched against frUrun.HizliMenuId, limited to products
        /// with Aktif = 1 and Pos = 1, and sorted by SiraNo in SQL.
        /// </summary>
        public static List<frUrun> KategUrunDoldur(SqlConnection con, int ktgId, bool hizli)
        {
            var parametreler = new { KategId = ktgId };
            try
            {
                List<frUrun> modeller = new List<frUrun>();
                if (!hizli)
                {
                    modeller = con.Query<frUrun>("SP_KategUrunDoldur", parametreler, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).OrderBy(u => u.SiraNo).ToList();
                }
                else
                {
                    string sorgu = string.Format("select * from frUrun where HizliMenuId = {0} and Aktif = 1 and Pos = 1 order by SiraNo", ktgId);
                    modeller = con.Query<frUrun>(sorgu).ToList();
                }
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Saves or deletes one count per product, branch and day. eskiMik is stored as EskiMiktar
        /// next to the new amount. If a row already exists, its Id is copied onto the model before
        /// the model is passed to DB.EkleSayim. If sil is true and no row exists, nothing is
        /// written. Every path that does not throw returns true.
        /// </summary>
        public static bool SayimGir(SqlConnection con, DateTime tarih, decimal eskiMik, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                // The date is adjusted by Tarih.GunSonu first. Both the stored Tarih and the
                // lookup window below use this adjusted value.
                tarih = Tarih.GunSonu(tarih);
                frSayim model = new frSayim()
                {
                    EskiMiktar = eskiMik,
                    Tarih = tarih,
                    YeniMiktar = mik,
                    UrunId = urunId,
                    SubeId = subeId
                };
                // The window runs from midnight of the adjusted day ('yyyy-MM-dd' with no time
                // part) up to the adjusted hour and minute with the seconds forced to 59. For an
                // adjusted time of 23:59, the range is 00:00:00 to 23:59:59.
                string sorgu = String.Format("select * from frSayim where Tarih between '{0}' and '{1}' and UrunId = {2} and SubeId = {3}", tarih.ToString("yyyy-MM-dd"), tarih.ToString("yyyy-MM-dd HH:mm:59"), urunId, subeId);
                frSayim eskiModel = con.Query<frSayim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        DB.EkleSayim(con, model);
                    }
                    else
                    {
                        // The delete uses the same product, branch and window as the lookup, so it
                        // removes every matching count row for that day, not only eskiModel.
                        Exec(con, String.Format("delete from frSayim where UrunId = {0} and Tarih between '{1}' and '{2}' and SubeId = {3}", urunId, tarih.ToString("yyyy-MM-dd"), tarih.ToString("yyyy-MM-dd HH:mm:59"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleSayim(con, model);
                    }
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
        /// Writes one production amount (Miktar) into frUretim. The same table also holds Personel,
        /// Fire and Kalan entries, and each entry type sets only its own column. The lookup and
        /// delete both require Miktar &gt; 0, so they only touch production rows for that product,
        /// branch and day. OlusturanId comes from the static Login.Kullanicim at call time.
        /// </summary>
        public static bool UretimGir(SqlConnection con, DateTime tarih, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                frUretim model = new frUretim()
                {
                    Fire = 0,
                    Miktar = mik,
                    Personel = 0,
                    Kalan = 0,
                    OlusturanId = Login.Kullanicim.Id,
                    Tarih = tarih,
                    UrunId = urunId,
                    SubeId = subeId
                };
                // Tarih is compared with the date string only, with no time part or range.
                string sorgu = String.Format("select * from frUretim where Tarih = '{0}' and UrunId = {1} and Miktar > 0 and SubeId = {2}", tarih.ToString("yyyy-MM-dd"), urunId, subeId);
                frUretim eskiModel = con.Query<frUretim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        // The model carries the Id of the existing row, so the stored amount
                        // becomes mik and is not added to it.
                        DB.EkleUretim(con, model);
                    }
                    else
                    {
                        Exec(con, String.Format("delete from frUretim where UrunId = {0} and Tarih = '{1}' and Miktar > 0 and SubeId = {2}", urunId, tarih.ToString("yyyy-MM-dd"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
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
        /// Works like UretimGir, except that when a production row already exists the new amount is
        /// added to the stored one.
        /// </summary>
        public static bool UretimGirUstuneEkle(SqlConnection con, DateTime tarih, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                frUretim model = new frUretim()
                {
                    Fire = 0,
                    Miktar = mik,
                    Personel = 0,
                    Kalan = 0,
                    OlusturanId = Login.Kullanicim.Id,
                    Tarih = tarih,
                    UrunId = urunId,
                    SubeId = subeId
                };
                string sorgu = String.Format("select * from frUretim where Tarih = '{0}' and UrunId = {1} and Miktar > 0 and SubeId = {2}", tarih.ToString("yyyy-MM-dd"), urunId, subeId);
                frUretim eskiModel = con.Query<frUretim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        // Worked example: stored Miktar 10 and mik 5 gives 15 written under the
                        // existing Id.
                        model.Miktar = model.Miktar + eskiModel.Miktar;
                        DB.EkleUretim(con, model);
                    }
                    else
                    {
                        Exec(con, String.Format("delete from frUretim where UrunId = {0} and Tarih = '{1}' and Miktar > 0 and SubeId = {2}", urunId, tarih.ToString("yyyy-MM-dd"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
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
        /// Stores a staff-consumption amount in the Personel column with the other amounts at 0.
        /// The lookup and delete match only rows where Personel &gt; 0, so production, waste and
        /// remaining rows on the same day are left alone.
        /// </summary>
        public static bool PersonelGir(SqlConnection con, DateTime tarih, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                frUretim model = new frUretim()
                {
                    Fire = 0,
                    Miktar = 0,
                    Personel = mik,
                    Kalan = 0,
                    OlusturanId = Login.Kullanicim.Id,
                    Tarih = tarih,
                    UrunId = urunId,
                    SubeId = subeId
                };
                // A row saved with mik 0 has Personel 0, so this filter will not find it later.
                // The next call with sil false then passes a model without an Id.
                string sorgu = String.Format("select * from frUretim where Tarih = '{0}' and UrunId = {1} and Personel > 0 and SubeId = {2}", tarih.ToString("yyyy-MM-dd"), urunId, subeId);
                frUretim eskiModel = con.Query<frUretim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
                    else
                    {
                        Exec(con, String.Format("delete from frUretim where UrunId = {0} and Tarih = '{1}' and Personel > 0 and SubeId = {2}", urunId, tarih.ToString("yyyy-MM-dd"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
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
        /// Stores a waste amount in Fire, with Miktar, Personel and Kalan at 0. It follows the same
        /// lookup, replace or delete steps as the other entry methods, keyed on Fire &gt; 0.
        /// </summary>
        public static bool FireGir(SqlConnection con, DateTime tarih, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                frUretim model = new frUretim()
                {
                    Fire = mik,
                    Kalan = 0,
                    Miktar = 0,
                    Personel = 0,
                    OlusturanId = Login.Kullanicim.Id,
                    Tarih = tarih,
                    UrunId = urunId,
                    SubeId = subeId
                };
                string sorgu = String.Format("select * from frUretim where Tarih = '{0}' and UrunId = {1} and Fire > 0 and SubeId = {2}", tarih.ToString("yyyy-MM-dd"), urunId, subeId);
                frUretim eskiModel = con.Query<frUretim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
                    else
                    {
                        Exec(con, String.Format("delete from frUretim where UrunId = {0} and Tarih = '{1}' and Fire > 0 and SubeId = {2}", urunId, tarih.ToString("yyyy-MM-dd"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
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
        /// Stores a remaining-stock amount in Kalan, with the other amounts at 0. Lookup and delete
        /// are keyed on Kalan &gt; 0 for the given product, branch and date.
        /// </summary>
        public static bool KalanGir(SqlConnection con, DateTime tarih, decimal mik, int urunId, bool sil, int subeId)
        {
            try
            {
                frUretim model = new frUretim()
                {
                    Fire = 0,
                    Miktar = 0,
                    Personel = 0,
                    Kalan = mik,
                    OlusturanId = Login.Kullanicim.Id,
                    Tarih = tarih,
                    UrunId = urunId,
                    SubeId = subeId
                };
                string sorgu = String.Format("select * from frUretim where Tarih = '{0}' and UrunId = {1} and Kalan > 0 and SubeId = {2}", tarih.ToString("yyyy-MM-dd"), urunId, subeId);
                frUretim eskiModel = con.Query<frUretim>(sorgu).FirstOrDefault();
                if (eskiModel != null)
                {
                    model.Id = eskiModel.Id;
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
                    else
                    {
                        Exec(con, String.Format("delete from frUretim where UrunId = {0} and Tarih = '{1}' and Kalan > 0 and SubeId = {2}", urunId, tarih.ToString("yyyy-MM-dd"), subeId));
                    }
                }
                else
                {
                    if (!sil)
                    {
                        DB.EkleUretim(con, model);
                    }
                }
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        public static List<frAltKategori> AltKategDoldur(SqlConnection con, object param)
        {
            try
            {
                // param is passed to SP_AltKategDoldur unchanged, so the caller's property names
                // must match the procedure's parameter names.
                List<frAltKategori> modeller = con.Query<frAltKategori>("SP_AltKategDoldur", param, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frAltKategori>();
            }
        }
        /// <summary>
        /// Returns every active currency in SiraNo order, with the amount converted into each one.
        /// The discount is subtracted after conversion, using the amount as given, not divided by
        /// Kur. Example: tutar 100, Kur 20 and indirim 2 give Tutar 5 and Toplam 3. When Kur is 1,
        /// both Tutar and Toplam are computed from tutar unchanged.
        /// </summary>
        public static List<frDoviz> ListeleKur(SqlConnection con, decimal indirim, decimal tutar)
        {
            try
            {
                string sorgu = "select * from frDoviz where Aktif = 1 order by SiraNo";
                List<frDoviz> modeller = con.Query<frDoviz>(sorgu).ToList();
                List<frDoviz> kurlar = new List<frDoviz>();
                foreach (frDoviz model in modeller)
                {
                    model.Indirim = indirim;
                    // Kur == 1 multiplies by 1, and any other rate divides. A Kur of 0 throws a
                    // divide-by-zero exception, which the catch turns into an empty list.
                    model.Tutar = (model.Kur == 1 ? model.Kur * tutar : tutar / model.Kur);
                    model.Toplam = (model.Kur == 1 ? model.Kur * tutar : tutar / model.Kur) - indirim;
                    kurlar.Add(model);
                }
                return kurlar;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frDoviz>();
            }
        }
        /// <summary>
        /// Checks whether an amount settles a receipt. The receipt total is the sum of the sale
        /// lines' Tutar minus the discount from IskontoSor. For an account (cariId &gt; 0), any
        /// amount at or above the total passes. Without an account, only an exact match passes. A
        /// fisNo of 0 or less returns false without querying.
        /// </summary>
        public static bool ParcaliKontrol(SqlConnection con, int fisNo, decimal mik, int cariId, int subeId, int bolge)
        {
            try
            {
                if (fisNo > 0)
                {
                    decimal t = 0, iskonto = 0;
                    var satirlar = SatisBilgi(con, fisNo, cariId, subeId, false, 0);
                    iskonto = IskontoSor(con, fisNo, subeId);
                    // A null line list leaves the total at 0, so the receipt total becomes minus
                    // the discount.
                    if (satirlar != null) t = satirlar.Sum(u => u.Tutar);
                    // The payment list returned here is not used in the comparison below.
                    OdenenBilgi(con, fisNo, subeId, bolge);
                    decimal fisTutar = t - iskonto;
                    if (cariId > 0)
                    {
                        // Example: lines summing to 120 with a discount of 20 give a total of 100.
                        // With cariId > 0, an amount of 150 returns true and 80 returns false. The
                        // else-if catches every amount below the total.
                        if (mik >= fisTutar) return true;
                        else if (mik <= fisTutar) return false;
                    }
                    else
                    {
                        // Example: with no account, an amount of 100 against a total of 100
                        // returns true, and 150 returns false.
                        if (mik == fisTutar) return true;
                        else return false;
                    }
                }
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        public static List<MutfakTakipModel> MutfakSiparisleriCek(SqlConnection con, string yazdirmaYeri)
        {
            try
            {
                // The branch comes from the static Ayar.SubeId, not from a parameter. yazdirmaYeri
                // is sent as the procedure's YazicimiTipi.
                var parametreler = new { YazicimiTipi = yazdirmaYeri, SubeId = Ayar.SubeId };
                // A null command timeout leaves the connection's default in place, unlike the
                // int.MaxValue used by the other procedure calls here.
                List<MutfakTakipModel> model = con.Query<MutfakTakipModel>("sp_MutfakSiparisleri", parametreler, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                return model;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<MutfakTakipModel>();
            }
        }

        public static bool MevcutMu(SqlConnection con, string table, string sutun, string deger)
        {
            try
            {
                int varmi = con.Query<int>(string.Format("select count(Id) from {0} where {1} = @Deger", table, sutun), new { Deger = deger }).FirstOrDefault();
                if (varmi > 0) return true;
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // A failed query returns true, so callers see the same result as when a matching
                // row is found.
                return true;
            }
        }

        public static List<string> FisGarsonlari(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                // Returns each waiter name only once, even across several non-cancelled frFis rows
                // for the receipt. Rows with Iptal other than 0 are left out.
                string sorgu = String.Format(@"select distinct k.Ad from frFis f
                            inner join frKullanici k on k.Id = f.GarsonId
                            where f.FisNo = {0} and f.SubeId = {1} and f.Iptal = 0", fisNo, subeId);
                List<string> model = con.Query<string>(sorgu).ToList();
                return model;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<string>();
            }
        }

        /// <summary>
        /// Lists the payments for a receipt with a readable OdemeTipi. When no frCari matches
        /// OdemeTipiId, the SQL isnull gives 'Nakit'. Payments with an account are then relabelled
        /// with that account's name. bolge 0 or less returns every region of the receipt.
        /// </summary>
        public static List<frOdeme> OdenenBilgi(SqlConnection con, int fisNo, int subeId, int bolge)
        {
            try
            {
                string sorgu = String.Format(@"select 
                                    o.*, '' as Doviz,
                                    isnull((c.Ad),'Nakit') as OdemeTipi
                                    from frOdeme o 
                                    left join frCari c on c.Id = o.OdemeTipiId 
                                where o.FisNo = {0} and o.SubeId = {1} ", fisNo, subeId);
                if (bolge > 0)
                {
                    sorgu += string.Format(" and o.BolgeNo = {0} ", bolge);
                }
                List<frOdeme> modeller = con.Query<frOdeme>(sorgu).ToList();
                foreach (frOdeme model in modeller)
                {
                    // This runs one extra CariBilgi lookup per payment with an account. The
                    // account name replaces OdemeTipi only when CariBilgi returns a record with a
                    // non-empty Ad.
                    if (model.CariId > 0)
                    {
                        frCari cr = CariBilgi(con, model.CariId);
                        if (cr != null)
                        {
                            if (!string.IsNullOrEmpty(cr.Ad))
                            {
                                model.OdemeTipi = cr.Ad;
                            }
                        }
                    }
                }
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frOdeme>();
            }
        }

        /// <summary>
        /// Returns the earnings row for an employee on a date, first creating a zeroed row if none
        /// exists. AyId is taken from the month of trh. After the insert, the same query is run
        /// again, and its result is returned even if it is null. Exceptions return null.
        /// </summary>
        public static frPersonelHakedis PersonelHakedisBul(SqlConnection con, int cariId, DateTime trh)
        {
            try
            {
                // Tarih is compared with the date string only, so the row is found only when its
                // stored Tarih equals that date with no time part.
                string sorgu = String.Format(@"select * from frPersonelHakedis where CariId = {0} and Tarih = '{1}'", cariId, trh.ToString("yyyy-MM-dd"));
                frPersonelHakedis model = con.Query<frPersonelHakedis>(sorgu).FirstOrDefault();
                if (model == null)
                {
                    frPersonelHakedis yeniHakedis = new frPersonelHakedis()
                    {
                        AyId = trh.Month,
                        CariId = cariId,
                        Odeme = 0,
                        Tahakkuk = 0,
                        Tarih = trh
                    };
                    DB.EklePersonelHakedis(con, yeniHakedis);
                    model = con.Query<frPersonelHakedis>(sorgu).FirstOrDefault();
                    return model;
                }
                return model;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns earnings rows from the start of the bas day through the end of the bit day. The
        /// range ends are given by Tarih.GunBasi and Tarih.GunSonu, formatted to the second for the
        /// upper bound.
        /// </summary>
        public static List<frPersonelHakedis> ListPersonelHakedis(SqlConnection con, DateTime bas, DateTime bit, int cariId)
        {
            try
            {
                string sorgu = String.Format(@"select * from frPersonelHakedis where CariId = {0} and Tarih between '{1}' and '{2}'"
                    , cariId, Tarih.GunBasi(bas).ToString("yyyy-MM-dd"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));
                if (cariId == 0)
                {
                    // With cariId 0, the exact text "CariId = 0 and" is removed, so every
                    // employee's rows in the range are returned. Any other value, including a
                    // negative one, keeps the filter.
                    sorgu = sorgu.Replace(string.Format("CariId = {0} and", cariId), "");
                }
                List<frPersonelHakedis> modeller = con.Query<frPersonelHakedis>(sorgu).ToList();
                return modeller;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frPersonelHakedis>();
            }
        }

    }
}
