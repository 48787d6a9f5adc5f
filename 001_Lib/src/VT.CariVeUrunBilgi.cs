/*
 * Reads single rows from SQL Server through Dapper (frCari, frAcilisBakiye, bank and cash
 * movements, products, warehouses, units, VAT rows, cheques) and builds running-balance statements
 * for one frCari account. Every method takes an open SqlConnection and maps the first result row
 * onto a model with FirstOrDefault. On any exception it passes the exception, the class name and
 * the method name to Log.Yzdb, then returns null, false or an empty list instead of throwing.
 * Several queries read the branch from the shared Ayar.SubeId setting, so their results depend on
 * which branch is configured when they run. The statement builders combine CariBilgiBakiyeli with
 * the list helpers ListCariFaturaliEkstre, SatisFislerTTF and ListCariGunlukEkstre, then merge the
 * rows, set their dates and accumulate a balance; Sifirla and FisleriSil delete data.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns the frCari row with the given Id, plus Resim from frCariResim joined on
        /// EkFiyatTipi. AB and AA hold the sums of AcilisBorc and AcilisAlacak in frAcilisBakiye
        /// for this account and the branch in Ayar.SubeId. The left join keeps an account that has
        /// no matching image row, with Resim null. For example, two branch rows with AcilisBorc 100
        /// and 50 give AB = 150, and no rows at all give 0 through isnull.
        /// </summary>
        public static frCari CariBilgi(SqlConnection con, int cariId)
        {
            try
            {
                // Ayar.SubeId fills both {0} and {1}, and cariId fills {2}.
                string sorgu = string.Format(@"select c.*, cr.Resim, 
                                    isnull(((select isnull((sum(AcilisBorc)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {0})),0) as AB,
                                    isnull(((select isnull((sum(AcilisAlacak)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {1})),0) as AA
                                     from frCari c 
                                     left join frCariResim cr on cr.Id = c.EkFiyatTipi
                                    where c.Id = {2}", Ayar.SubeId, Ayar.SubeId, cariId);
                // FirstOrDefault yields null when no account has this Id, so callers must check
                // the result before using it.
                var value = con.Query<frCari>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod is evaluated inside this method, so the log gets
                // this class and method name rather than a caller's.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Same lookup by Id with no join and no subqueries. This query does not fill Resim, AB or
        /// AA, so use CariBilgi when the opening totals are needed.
        /// </summary>
        public static frCari CariBilgiBasit(SqlConnection con, int cariId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frCari where Id = {0}", cariId);
                var value = con.Query<frCari>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        public static frCari CariBilgiForKod(SqlConnection con, string cKodu)
        {
            try
            {
                string sorgu = string.Format(@"select c.*,
                                    isnull(((select isnull((sum(AcilisBorc)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {0})),0) as AB,
                                    isnull(((select isnull((sum(AcilisAlacak)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {1})),0) as AA
                                     from frCari c where c.Kod = @kod", Ayar.SubeId, Ayar.SubeId);
                var value = con.Query<frCari>(sorgu, new { kod = cKodu }).FirstOrDefault();
                return value;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        public static frCari CariBilgiForVn(SqlConnection con, string vn)
        {
            try
            {
                string sorgu = string.Format(@"select c.*,
                                    isnull(((select isnull((sum(AcilisBorc)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {0})),0) as AB,
                                    isnull(((select isnull((sum(AcilisAlacak)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {1})),0) as AA
                                     from frCari c where c.VN = @vn", Ayar.SubeId, Ayar.SubeId);
                var value = con.Query<frCari>(sorgu, new { vn = vn }).FirstOrDefault();
                return value;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        public static frCari CariBilgiForAd(SqlConnection con, string cAdi)
        {
            try
            {
                string sorgu = string.Format(@"select c.*,
                                    isnull(((select isnull((sum(AcilisBorc)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {0})),0) as AB,
                                    isnull(((select isnull((sum(AcilisAlacak)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {1})),0) as AA
                                     from frCari c where c.Ad = @ad", Ayar.SubeId, Ayar.SubeId);
                var value = con.Query<frCari>(sorgu, new { ad = cAdi }).FirstOrDefault();
                return value;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Empties every listed transaction table for all branches in one batch. Tables not listed,
        /// such as frCari and frUrun, keep their rows. Returns true only if the whole batch ran.
        /// </summary>
        public static bool Sifirla(SqlConnection con)
        {
            try
            {
                string sorgu = @"truncate table frAcilisBakiye
                                truncate table frBankaHareket
                                truncate table frCallerLog
                                truncate table frCek
                                truncate table frCekOdeme
                                truncate table frFatura
                                truncate table frFaturaDetay
                                truncate table frFis
                                truncate table frFisAdisyon
                                truncate table frFisIlave
                                truncate table frFisIskonto
                                truncate table frFisTemp
                                truncate table frKasaDevir
                                truncate table frKasaHareket
                                truncate table frKullaniciLog
                                truncate table frListCari
                                truncate table frLog
                                truncate table frOdeme
                                truncate table frPaketFis
                                truncate table frPersonelHakedis
                                truncate table frSayim
                                truncate table frSevkiyat
                                truncate table frTabletAdisyon
                                truncate table frTabletMutfak
                                truncate table frUretim";
                // No transaction is opened here, so tables truncated before a failing statement
                // stay empty when the method returns false.
                con.Execute(sorgu);
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Deletes slips with CariId 0 in the given branch whose Tarih lies in [bas, bit],
        /// including both ends, together with their frOdeme rows with CariId 0. The subeId argument
        /// is used here, not Ayar.SubeId.
        /// </summary>
        public static bool FisleriSil(SqlConnection con, DateTime bas, DateTime bit,int subeId)
        {
            try
            {
                //cariId 0 olanlari siliyor
                string sorgu = string.Format(@"delete from frOdeme where CariId = 0 and FisNo in (
                                select FisNo from frFis where CariId = 0 and Tarih between '{0}' and '{1}' and SubeId = {2}
                                ) and SubeId = {3}
                                delete from frFis where CariId = 0 and Tarih between '{4}' and '{5}' and SubeId = {6}",
                                            bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId, subeId,
                                            bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId);
                con.Execute(sorgu);
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Returns one frAcilisBakiye row for the account and branch. CariBilgi sums all such rows,
        /// but this method returns only the first one the server gives.
        /// </summary>
        public static frAcilisBakiye AcilisBakiye(SqlConnection con, int cariId, int subeId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frAcilisBakiye where CariId = {0} and SubeId = {1}", cariId, subeId);
                var value = con.Query<frAcilisBakiye>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Builds the statement for [bas, bit]. First it gets the account's totals from
        /// CariBilgiBakiyeli from Tarih.Ezel() up to bit. Everything before bas is collapsed into
        /// one opening row, and the period's invoices and TTF slips are added. A Devir row from AB
        /// and AA follows, the rows are sorted by Tarih and a running Bakiye is written into each
        /// one.
        /// </summary>
        public static List<CariFaturaliEkstreModel> CariFaturaliEkstre(SqlConnection con, DateTime bas, DateTime bit, int cariId)
        {
            try
            {
                // cariBilgi is null when the procedure returns no row or fails; the statement is
                // then an empty list.
                frCari cariBilgi = VT.CariBilgiBakiyeli(con, cariId, Tarih.Ezel(), bit);
                if (cariBilgi != null)
                {
                    CariFaturaliEkstreModel acilisBakiyeModel = new CariFaturaliEkstreModel()
                    {
                        Aciklama = "Açılış Bakiyesi",
                        Tarih = bas.AddDays(-1),
                    };
                    List<CariFaturaliEkstreModel> oncekiHareketler = new List<CariFaturaliEkstreModel>();
                    //cariye ait icmal ve fatura listesi ni çekiyor
                    List<CariFaturaliEkstreModel> oncekiFaturalar = ListCariFaturaliEkstre(con, Tarih.Ezel(), bas.AddMinutes(-1), cariId, Ayar.SubeId, false);
                    oncekiHareketler.AddRange(oncekiFaturalar);

                    //cariye ait fis listesini yani TTF leri ALIYOR
                    List<CariFaturaliEkstreModel> oncekiFisler = SatisFislerTTF(con, cariId, Tarih.Ezel(), bas.AddMinutes(-1), Ayar.SubeId);
                    oncekiHareketler.AddRange(oncekiFisler);

                    // The four sums fold all earlier movement into the single opening row. For
                    // example, earlier sales of 500 and collections of 200 become SatisTutari 500
                    // and Tahsilat 200, which is a net 300 once accumulated.
                    acilisBakiyeModel.SatisTutari = oncekiHareketler.Sum(u => u.SatisTutari);
                    acilisBakiyeModel.AlisTutari = oncekiHareketler.Sum(u => u.AlisTutari);
                    acilisBakiyeModel.Tahsilat = oncekiHareketler.Sum(u => u.Tahsilat);
                    acilisBakiyeModel.Odeme = oncekiHareketler.Sum(u => u.Odeme);

                    //cariye ait icmal ve fatura listesi ni çekiyor
                    List<CariFaturaliEkstreModel> ekstre = ListCariFaturaliEkstre(con, bas, bit, cariId, Ayar.SubeId, false);

                    //cariye ait fis listesini yani TTF leri ALIYOR
                    List<CariFaturaliEkstreModel> fisler = SatisFislerTTF(con, cariId, bas, bit, Ayar.SubeId);
                    // Only slips in the period are labelled. A positive AlisTutari gets the "Gelen
                    // Fiş" text and any other slip gets "Satış Fişi".
                    foreach (var item in fisler)
                    {
                        if (item.AlisTutari > 0)
                        {
                            item.Aciklama = item.FisNo + " No lu Gelen Fiş";
                        }
                        else
                        {
                            item.Aciklama = item.FisNo + " No lu Satış Fişi";
                        }
                    }
                    ekstre.AddRange(fisler);

                    // With no earlier movement, no opening row is added, and the statement starts
                    // at the first period row or at Devir.
                    if (acilisBakiyeModel.SatisTutari > 0 || acilisBakiyeModel.AlisTutari > 0 || acilisBakiyeModel.Odeme > 0 || acilisBakiyeModel.Tahsilat > 0)
                    {
                        ekstre.Add(acilisBakiyeModel);
                    }
                    // The Devir row carries AB as Odeme, which raises the balance, and AA as
                    // Tahsilat, which lowers it. Its fixed early Tarih sorts it first.
                    if (cariBilgi.AA > 0 || cariBilgi.AB > 0)
                    {
                        CariFaturaliEkstreModel devir = new CariFaturaliEkstreModel()
                        {
                            Tarih = new DateTime(2000, 1, 1),
                            Odeme = cariBilgi.AB,
                            Tahsilat = cariBilgi.AA,
                            Aciklama = "Devir"
                        };
                        ekstre.Add(devir);
                    }

                    // SatisTutari and Odeme add to the balance, and AlisTutari and Tahsilat
                    // subtract from it. For example, Devir Odeme 100 followed by the opening row
                    // above gives 100 + 500 − 200 = 400, and a later slip with AlisTutari 150
                    // brings it to 250.
                    decimal bakiye = 0;
                    // The loop runs over a sorted copy, but its items are the same objects, so
                    // each Bakiye is set on the rows in ekstre. OrderBy is stable, so rows with
                    // equal Tarih keep their insertion order here and in the identical sort below,
                    // and the returned order matches the accumulation.
                    foreach (var item in ekstre.OrderBy(u => u.Tarih).ToList())
                    {
                        bakiye += item.SatisTutari;
                        bakiye += item.Odeme;
                        bakiye -= item.AlisTutari;
                        bakiye -= item.Tahsilat;
                        item.Bakiye = bakiye;
                    }

                    var value = ekstre.OrderBy(u => u.Tarih).ToList();
                    return value;
                }
                else
                {
                    return new List<CariFaturaliEkstreModel>();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaliEkstreModel>();
            }
        }

        /// <summary>
        /// Reads AcilisAlacak and AcilisBorc of active frCari rows as AA and AB. For each account
        /// where either value is nonzero, it calls EU.AcilisBakiye with 1, the account Id, AB and
        /// AA. On the first failure it returns false, but the accounts already passed on are not
        /// undone.
        /// </summary>
        public static bool yap(SqlConnection con)
        {
            try
            {
                string sorgu = @"select c.Id, c.AcilisAlacak as AA, c.AcilisBorc as AB from frCari c where c.Aktif = 1";
                List<frCari> ls = con.Query<frCari>(sorgu).ToList();
                foreach (var item in ls)
                {
                    if (item.AA != 0 || item.AB != 0)
                    {
                        EU.AcilisBakiye(con, 1, item.Id, item.AB, item.AA);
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
        /// Builds a statement from an optional Devir row, one opening row for the period before bas
        /// and the period's nonzero rows from ListCariGunlukEkstre. It then keeps a running Bakiye
        /// in list order. When CariBilgiBakiyeli returns null, reading AA throws and the catch
        /// returns an empty list.
        /// </summary>
        public static List<CariFaturaliEkstreModel> CariGunlukEkstre(SqlConnection con, int cariId, DateTime bas, DateTime bit)
        {
            try
            {
                var ekstre = new List<CariFaturaliEkstreModel>();
                frCari cariBilgi = VT.CariBilgiBakiyeli(con, cariId, Tarih.Ezel(), bit);
                if (cariBilgi.AA > 0 || cariBilgi.AB > 0)
                {
                    CariFaturaliEkstreModel devir = new CariFaturaliEkstreModel()
                    {
                        Tarih = new DateTime(2000, 1, 1),
                        Odeme = cariBilgi.AB,
                        Tahsilat = cariBilgi.AA,
                        Aciklama = "Devir"
                    };
                    ekstre.Add(devir);
                }

                // The earlier range ends one minute before bas and is requested with true as the
                // last argument. Only its first row is used, and it counts as the opening row.
                List<CariFaturaliEkstreModel> kAcilis = ListCariGunlukEkstre(con, Tarih.Ezel(), bas.AddMinutes(-1), cariId, Ayar.SubeId, true);
                if (kAcilis.Count > 0)
                {
                    var modelAc = kAcilis.FirstOrDefault();
                    if (modelAc != null)
                    {
                        if (modelAc.SatisTutari > 0 || modelAc.AlisTutari > 0 || modelAc.Tahsilat > 0 || modelAc.Odeme > 0)
                        {
                            ekstre.Add(modelAc);
                        }
                    }
                }

                // Period rows whose four amounts are all zero or negative are left out of the
                // statement.
                var ls = ListCariGunlukEkstre(con, bas, bit, cariId, Ayar.SubeId, false);
                foreach (var item in ls)
                {
                    if (item.SatisTutari > 0 || item.AlisTutari > 0 || item.Tahsilat > 0 || item.Odeme > 0)
                    {
                        ekstre.Add(item);
                    }
                }

                // The opening row is found by an exact match on its Aciklama text. A row with any
                // other wording is not re-dated below.
                var modelAb = ekstre.Where(u => u.Aciklama == "Açılış Bakiyesi").FirstOrDefault();
                if (modelAb != null)
                {
                    // The opening row is dated one day before the earliest ordinary row so it
                    // sorts ahead of them; with no movement in the range, one day before bas.
                    modelAb.Tarih = (ekstre.Where(u => u.Aciklama != "Açılış Bakiyesi" && u.Aciklama != "Devir").OrderBy(u => u.Tarih).FirstOrDefault()?.Tarih ?? Tarih.GunBasi(bas)).AddDays(-1);
                }

                // Nothing is sorted here, so the balance follows insertion order: Devir, then the
                // opening row, then the period rows in the order ListCariGunlukEkstre returned
                // them. Re-dating the opening row changes its Tarih but not its position. The
                // signs are the same as in CariFaturaliEkstre; for example, Devir Tahsilat 80
                // followed by SatisTutari 200 gives −80 and then 120.
                decimal bakiye = 0;
                foreach (var item in ekstre)
                {
                    bakiye -= item.Tahsilat;
                    bakiye += item.Odeme;
                    bakiye += item.SatisTutari;
                    bakiye -= item.AlisTutari;
                    item.Bakiye = bakiye;
                }

                return ekstre;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaliEkstreModel>();
            }
        }

        /// <summary>
        /// Runs sp_BakiyeCek with the account, Ayar.SubeId, Ayar.Subem.Kod and the range.
        /// DevirBakiye is set to the absolute difference of AB and AA, so AB 300 and AA 120 give
        /// 180, and AB 50 and AA 80 give 30. The direction is lost, so callers compare AB and AA to
        /// tell which side is larger. When the procedure yields no row, value is null, the
        /// dereference throws and the method returns null.
        /// </summary>
        public static frCari CariBilgiBakiyeli(SqlConnection con, int cariId, DateTime bas, DateTime bit)
        {
            try
            {
                var parametre = new
                {
                    cariId = cariId,
                    subeId = Ayar.SubeId,
                    subeKod = Ayar.Subem.Kod,
                    bas = bas,
                    bit = bit
                };
                // The positional arguments are no transaction, buffered results, a command timeout
                // of int.MaxValue seconds and CommandType.StoredProcedure.
                var value = con.Query<frCari>("sp_BakiyeCek", parametre, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                decimal devirBakiye = new decimal();
                devirBakiye = (value.AB >= value.AA) ? value.AB - value.AA : value.AA - value.AB;
                value.DevirBakiye = devirBakiye;
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Same as CariBilgiBakiyeli, but runs sp_BakiyeCekDetayli with the same parameters and the
        /// same DevirBakiye rule.
        /// </summary>
        public static frCari CariBilgiBakiyeliDetayli(SqlConnection con, int cariId, DateTime bas, DateTime bit)
        {
            try
            {
                var parametre = new
                {
                    cariId = cariId,
                    subeId = Ayar.SubeId,
                    subeKod = Ayar.Subem.Kod,
                    bas = bas,
                    bit = bit
                };
                var value = con.Query<frCari>("sp_BakiyeCekDetayli", parametre, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                decimal devirBakiye = new decimal();
                devirBakiye = (value.AB >= value.AA) ? value.AB - value.AA : value.AA - value.AB;
                value.DevirBakiye = devirBakiye;
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frBankaHareket row with this Id, or null if there is none.
        /// </summary>
        public static frBankaHareket BankaHareketBilgi(SqlConnection con, int id)
        {
            try
            {
                string sorgu = string.Format(@"select * from frBankaHareket where Id = {0}", id);
                var value = con.Query<frBankaHareket>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frKasaHareket row with this Id, or null if there is none.
        /// </summary>
        public static frKasaHareket KasaHareketBilgi(SqlConnection con, int id)
        {
            try
            {
                string sorgu = string.Format(@"select * from frKasaHareket where Id = {0}", id);
                var value = con.Query<frKasaHareket>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Gets the product through the sp_UrunBilgi procedure by Id. The string overload below
        /// looks products up by UrunAdi with inline SQL instead.
        /// </summary>
        public static frUrun UrunBilgi(SqlConnection con, int urunId)
        {
            try
            {
                var parametre = new
                {
                    urunId = urunId
                };
                var value = con.Query<frUrun>("sp_UrunBilgi", parametre, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// The inner join with frBirim adds the unit text. A product whose BirimId has no frBirim
        /// row is not returned, so the result is null.
        /// </summary>
        public static frUrun UrunBilgiWithKod(SqlConnection con, string kod)
        {
            try
            {
                string sorgu = @"select u.*, b.Birim from frUrun u
                                    inner join frBirim b on b.Id = u.BirimId    
                                    where u.UrunKodu = @kod";
                var value = con.Query<frUrun>(sorgu, new { kod = kod }).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Exact-match lookup on UrunAdi with the same inner join to frBirim. When several products
        /// share a name, the first row the server returns is used.
        /// </summary>
        public static frUrun UrunBilgi(SqlConnection con, string urunAdi)
        {
            try
            {
                string sorgu = @"select u.*, b.Birim from frUrun u
                                    inner join frBirim b on b.Id = u.BirimId    
                                    where u.UrunAdi = @urunAdi";
                var value = con.Query<frUrun>(sorgu, new { urunAdi = urunAdi }).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frDepo row with this Id, or null if there is none.
        /// </summary>
        public static frDepo DepoBilgi(SqlConnection con, int Id)
        {
            try
            {
                string sorgu = string.Format(@"select * from frDepo where Id = {0}", Id);
                var value = con.Query<frDepo>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frDara row with this Id, or null if there is none.
        /// </summary>
        public static frDara DaraBilgi(SqlConnection con, int daraId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frDara where Id = {0}", daraId);
                var value = con.Query<frDara>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// After loading the unit, sets BirimEng for "ad" and "kg" in any letter case; other units
        /// keep whatever the row mapped. A null Birim makes ToLower throw, and the method returns
        /// null.
        /// </summary>
        public static frBirim BirimBilgi(SqlConnection con, int birimId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frBirim where Id = {0}", birimId);
                var value = con.Query<frBirim>(sorgu).FirstOrDefault();
                if (value != null)
                {
                    if (value.Birim.ToLower() == "ad")
                    {
                        value.BirimEng = "Pcs";
                    }
                    if (value.Birim.ToLower() == "kg")
                    {
                        value.BirimEng = "Kg";
                    }
                }
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Exact match on the Birim text. Unlike the Id overload, it does not fill BirimEng.
        /// </summary>
        public static frBirim BirimBilgi(SqlConnection con, string birim)
        {
            try
            {
                string sorgu = @"select * from frBirim where Birim = @birim";
                var value = con.Query<frBirim>(sorgu, new { birim = birim }).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frKdv row with this Id, or null if there is none.
        /// </summary>
        public static frKdv KdvBilgi(SqlConnection con, int kdvId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frKdv where Id = {0}", kdvId);
                var value = con.Query<frKdv>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Matches the integer Oran column. If several frKdv rows share a rate, only the first
        /// returned is used.
        /// </summary>
        public static frKdv KdvBilgiWithOran(SqlConnection con, int oran)
        {
            try
            {
                string sorgu = string.Format(@"select * from frKdv where Oran = {0}", oran);
                var value = con.Query<frKdv>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the frCek row with this Id, or null if there is none.
        /// </summary>
        public static frCek CekBilgi(SqlConnection con, int Id)
        {
            try
            {
                string sorgu = string.Format(@"select * from frCek where Id = {0}", Id);
                var value = con.Query<frCek>(sorgu).FirstOrDefault();
                return value;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
    }
}
