/*
 * Data-access helpers for a SQL Server database, each taking an open SqlConnection and using
 * Dapper to run either a stored procedure or SQL text built with string.Format. They cover the
 * last purchase price of a product, recipe costing, reservations, stock movements, invoices and
 * their lines, product, user and customer images, and product lists for the point of sale,
 * barcodes and vehicle sales. Every method wraps its work in a try/catch that passes the exception
 * to Log.Yzdb with the class and method name, then returns a fallback: 0, -1, false, null or an
 * empty list. A caller therefore can't tell a failure from an empty result by the return value
 * alone.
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
        /// Returns the Fiyat of the last row that sp_SonAlisBulForFatura returns for the product
        /// and branch, or 0 when it returns no rows or the call throws.
        /// </summary>
        public static decimal SonAlisBul(SqlConnection con, int subeId, int urunId)
        {
            try
            {
                var q = new { UrunId = urunId, SubeId = subeId };
                // The call has no time limit (int.MaxValue). Rows come back in the order the
                // procedure produces, and LastOrDefault below relies on that order.
                var ret = con.Query<frFaturaDetay>("sp_SonAlisBulForFatura", q, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();

                decimal _son;
                _son = 0;
                if (ret.Count > 0)
                {
                    var son = ret.LastOrDefault();
                    // Genel.IskHesapla runs first, then Tutar is worked out from the discount
                    // amounts on the row. For example, Toplam 100 with Isk1Tutari 10, Isk2Tutari 5
                    // and Isk3Tutari 0 gives Tutar 85. The value returned, though, is the row's
                    // Fiyat, and it doesn't depend on Tutar.
                    Genel.IskHesapla(son);
                    son.Tutar = son.Toplam - son.Isk1Tutari - son.Isk2Tutari - son.Isk3Tutari;
                    return son.Fiyat; ;
                }
                else if (_son > 0)
                {
                    return _son;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "urunId: " + urunId + " subeId: " + subeId);
                return 0;
            }
        }

        /// <summary>
        /// Lists the raw materials in a product's recipe for tray barcode labels. Ingredients with
        /// BarkoddaGizle set are left out, and the rest are ordered from the largest
        /// KullanilanMiktar down.
        /// </summary>
        public static List<TepsiBarkodHammadde> TepsiBarkodHammadde(SqlConnection con, int urunId)
        {
            try
            {
                string sql = string.Format(@"select u.UrunAdi, u.UrunAdiEng from frReceteDetay rd
                                inner join frUrun u on u.Id = rd.KullanilanUrunId
                                where rd.OrjUrunId = {0} and u.BarkoddaGizle = 0 order by rd.KullanilanMiktar desc", urunId);

                var lst = con.Query<TepsiBarkodHammadde>(sql).ToList();
                // Where an ingredient has an English name, it overwrites UrunAdi in the returned
                // objects, so callers always read UrunAdi. Ingredients with a null or empty
                // UrunAdiEng keep their original name.
                foreach (var item in lst)
                {
                    if (!string.IsNullOrEmpty(item.UrunAdiEng))
                    {
                        item.UrunAdi = item.UrunAdiEng;
                    }
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<TepsiBarkodHammadde>();
            }
        }

        /// <summary>
        /// Returns the recipe lines of a product with BirimMaliyet filled in, and rolls up costs
        /// from up to two nested sub-recipes for ingredients that have no last purchase price.
        /// </summary>
        public static List<frReceteDetay> ListReceteDetay(SqlConnection con, int subeId, int urunId, DateTime trh)
        {
            try
            {
                // trh is replaced once with Tarih.GunSonu(trh). Every stored procedure call and
                // every dbo.getMaliyet call below then uses that same adjusted value, passed to
                // getMaliyet as text in yyyy-MM-dd HH:mm:ss form.
                trh = Tarih.GunSonu(trh);
                var q = new { Id = urunId, SubeId = subeId, FizBarkodId = 0, Trh = trh };
                var lst = con.Query<frReceteDetay>("sp_ListReceteDetay", q, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                foreach (var item in lst)
                {
                    // Each line starts with the cost that dbo.getMaliyet gives for the original
                    // product, the branch and the ingredient. If the query returns no row,
                    // FirstOrDefault yields 0.
                    item.BirimMaliyet = con.Query<decimal>(string.Format("select dbo.getMaliyet({0}, {1}, {2}, '{3}')", item.OrjUrunId, subeId, item.KullanilanUrunId, trh.ToString("yyyy-MM-dd HH:mm:ss"))).FirstOrDefault();

                    // An ingredient with SonAlis 0 is treated as a semi-finished product. Its own
                    // recipe is loaded and costed, and the result, scaled to this line's quantity,
                    // is added on top of the getMaliyet value.
                    if (item.SonAlis == 0)
                    {
                        var q1 = new { Id = item.KullanilanUrunId, SubeId = subeId, FizBarkodId = 0, Trh = trh };
                        var lst1 = con.Query<frReceteDetay>("sp_ListReceteDetay", q1, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                        foreach (var item1 in lst1)
                        {
                            item1.BirimMaliyet = con.Query<decimal>(string.Format("select dbo.getMaliyet({0}, {1}, {2}, '{3}')", item1.OrjUrunId, subeId, item1.KullanilanUrunId, trh.ToString("yyyy-MM-dd HH:mm:ss"))).FirstOrDefault();

                            // Second level: a sub-ingredient with zero cost gets its own recipe
                            // loaded. Each third-level line's getMaliyet value is scaled by
                            // item1.KullanilanMiktar / item1.OrjMiktar and added to
                            // item1.BirimMaliyet. The loop goes no deeper than this level.
                            if (item1.BirimMaliyet == 0)
                            {
                                var q2 = new { Id = item1.KullanilanUrunId, SubeId = subeId, FizBarkodId = 0, Trh = trh };
                                var lst2 = con.Query<frReceteDetay>("sp_ListReceteDetay", q2, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                                foreach (var item2 in lst2)
                                {
                                    var maliyet = con.Query<decimal>(string.Format("select dbo.getMaliyet({0}, {1}, {2}, '{3}')", item2.OrjUrunId, subeId, item2.KullanilanUrunId, trh.ToString("yyyy-MM-dd HH:mm:ss"))).FirstOrDefault();
                                    maliyet = (maliyet * item1.KullanilanMiktar) / item1.OrjMiktar;
                                    item1.BirimMaliyet += maliyet;
                                }
                            }
                        }

                        // The summed cost of the sub-recipe is scaled to this line. For example, a
                        // sub-recipe total of 12 with KullanilanMiktar 0.5 and OrjMiktar 2 adds 12
                        // × 0.5 / 2 = 3. If OrjMiktar is 0, the decimal division throws, and the
                        // catch returns an empty list for the whole call.
                        decimal toplam = lst1.Sum(u => u.BirimMaliyet);
                        toplam = (toplam * item.KullanilanMiktar) / item.OrjMiktar;
                        item.BirimMaliyet += toplam;
                    }
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frReceteDetay>();
            }
        }

        /// <summary>
        /// Returns active reservations, newest Id first, each with the database server's current
        /// time as Saat in HH:mm form (CONVERT style 108 cut to five characters).
        /// </summary>
        public static List<frRezervasyon> ListRezervasyon(SqlConnection con, bool otel)
        {
            try
            {
                // The default query uses inner joins, so it returns only reservations whose MasaId
                // matches a table and whose table matches a hall.
                string sql = @"select
                            (SELECT CONVERT(VARCHAR(5),getdate(),108)) as Saat,
                            r.*, isnull((m.Masa),'') as Masa, isnull((s.Salon),'') as Salon
                            from frRezervasyon r
                            inner join frMasa m on m.Id = r.MasaId
                            inner join frSalon s on s.Id = m.SalonId
                            where r.Aktif = 1 order by r.Id desc";

                // In hotel mode, only reservations with MasaId 0 are returned. Left joins keep
                // them, and the isnull calls turn their missing Masa and Salon into empty strings.
                if (otel)
                {
                    sql = @"select
                            (SELECT CONVERT(VARCHAR(5),getdate(),108)) as Saat,
                            r.*, isnull((m.Masa),'') as Masa, isnull((s.Salon),'') as Salon
                            from frRezervasyon r
                            left join frMasa m on m.Id = r.MasaId
                            left join frSalon s on s.Id = m.SalonId
                            where r.Aktif = 1 and r.MasaId = 0 order by r.Id desc";
                }

                var lst = con.Query<frRezervasyon>(sql).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frRezervasyon>();
            }
        }

        /// <summary>
        /// Returns stock movements between bas and bit from sp_StokHareket and adds display labels
        /// for the document type and the direction.
        /// </summary>
        public static List<StokHareket> StokHareketleri(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var q = new { Bas = bas, Bit = bit };
                var lst = con.Query<StokHareket>("sp_StokHareket", q, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                foreach (var item in lst)
                {
                    // EvrakTipi 1 takes its label from Dil, while 2 and 3 get fixed Turkish words.
                    // Any other value leaves _EvrakTipi as the query mapped it.
                    if (item.EvrakTipi == 1) item._EvrakTipi = Dil.Fis;
                    else if (item.EvrakTipi == 2) item._EvrakTipi = "İrsaliye";
                    else if (item.EvrakTipi == 3) item._EvrakTipi = "Fatura";

                    // Only Tip 1 counts as an entry. Every other Tip value, including 0, is
                    // labelled as an exit.
                    item._IslemTipi = item.Tip == 1 ? Dil.Giris : "Çıkış";
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<StokHareket>();
            }
        }

        /// <summary>
        /// Given the Id of one invoice line, returns every line of the invoice it belongs to. An
        /// unknown Id gives an empty list.
        /// </summary>
        public static List<frFaturaDetay> FaturaDetayListe(SqlConnection con, int detayId)
        {
            try
            {
                string sql = string.Format("select * from frFaturaDetay where Id = {0}", detayId);

                var fd = con.Query<frFaturaDetay>(sql).FirstOrDefault();
                if (fd != null)
                {
                    sql = string.Format("select * from frFaturaDetay where FaturaId = {0}", fd.FaturaId);
                    var fdlst = con.Query<frFaturaDetay>(sql).ToList();
                    return fdlst;
                }
                else
                {
                    return new List<frFaturaDetay>();
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFaturaDetay>();
            }
        }

        /// <summary>
        /// Returns the invoice with the given Id, or null when there is no such row or the query
        /// throws.
        /// </summary>
        public static frFatura FaturaBilgi(SqlConnection con, int id)
        {
            try
            {
                string sql = string.Format("select * from frFatura where Id = {0}", id);

                var fatura = con.Query<frFatura>(sql).FirstOrDefault();
                return fatura;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Loads an invoice and its lines for editing, with product name, unit name and VAT rate
        /// joined in. Toplam and the net Tutar are computed for each line. It returns null when the
        /// invoice doesn't exist.
        /// </summary>
        public static FaturaDetayDuzen FaturaDuzenle(SqlConnection con, int id)
        {
            try
            {
                string sql = string.Format("select * from frFatura where Id = {0}", id);
                var fatura = con.Query<frFatura>(sql).FirstOrDefault();
                if (fatura != null)
                {
                    // Toplam and Tutar both come back from SQL as Miktar × Fiyat, with 0 when
                    // either is NULL. The unit name comes from the line's own BirimId, and inner
                    // joins drop any line whose product or unit row is missing.
                    sql = string.Format(@"select fd.*, u.UrunAdi, b.Birim, fd.KdvOran as Kdv,
                                ISNULL((select (fd.Miktar * fd.Fiyat)),0) as Toplam,
                                ISNULL((select (fd.Miktar * fd.Fiyat)),0) as Tutar
                                from frFaturaDetay fd 
                                inner join frUrun u on u.Id = fd.UrunId
                                inner join frBirim b on b.Id = fd.BirimId
                                where fd.FaturaId = {0}", fatura.Id);

                    var dlst = con.Query<frFaturaDetay>(sql).ToList();
                    foreach (var item in dlst)
                    {
                        Genel.IskHesapla(item);
                        // Tutar is recomputed after discounts, the same way as in SonAlisBul,
                        // replacing the gross value the query put there.
                        item.Tutar = item.Toplam - item.Isk1Tutari - item.Isk2Tutari - item.Isk3Tutari;
                        // KdvliTutar is overwritten only for VAT-inclusive invoices. Otherwise it
                        // keeps the net plus VAT that Genel.IskHesapla worked out.
                        if (fatura.KdvDahil)
                        {
                            item.KdvliTutar = item.Tutar;
                        }
                    }

                    return new FaturaDetayDuzen() { Fatura = fatura, FaturaDetayList = dlst };
                }
                else
                {
                    return null;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Starts from a single invoice line and returns that line, its invoice and all lines of
        /// the invoice. If no line has the given Id, fd is null, the next step throws, and the
        /// catch returns null.
        /// </summary>
        public static FaturaDetayDuzen FaturaDetayDuzen(SqlConnection con, int id)
        {
            try
            {
                string sql = string.Format("select * from frFaturaDetay where Id = {0}", id);
                var fd = con.Query<frFaturaDetay>(sql).FirstOrDefault();

                sql = string.Format("select * from frFatura where Id = {0}", fd.FaturaId);
                var fatura = con.Query<frFatura>(sql).FirstOrDefault();

                // Unlike FaturaDuzenle, this query takes the unit name from the product's BirimId
                // rather than the line's, and it doesn't compute Toplam or Tutar.
                sql = string.Format(@"
                                    select fd.*, b.Birim, u.UrunAdi, fd.KdvOran as Kdv from  frFaturaDetay fd 
                                    inner join frUrun u on u.Id = fd.UrunId 
                                    inner join frBirim b on b.Id = u.BirimId 
                                    where fd.FaturaId = {0}", fd.FaturaId);

                var list = con.Query<frFaturaDetay>(sql).ToList();

                return new FaturaDetayDuzen() { Fatura = fatura, FaturaDetay = fd, FaturaDetayList = list };

            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns the frDil row with the given Id, or null when there is none or the query throws.
        /// </summary>
        public static frDil DilSec(SqlConnection con, int dilId)
        {
            try
            {
                var dil = con.Query<frDil>(string.Format("select * from frDil where Id = {0}", dilId)).FirstOrDefault();
                return dil;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Loads the file at path yol into the user's Resim column through OPENROWSET BULK, so the
        /// path is read by the SQL Server process, not by this application. Single quotes in the
        /// path are doubled to keep the literal intact, and a null path becomes empty. It returns
        /// -1 on error.
        /// </summary>
        public static int KullaniciResimEkle(SqlConnection con, string yol, int kId)
        {
            try
            {
                string sql = string.Format(@"update frKullanici set Resim = (select * from Openrowset(Bulk '{0}', Single_Blob) as d2) where Id = {1}", (yol ?? "").Replace("'", "''"), kId);
                var id = con.Query<int>(sql).FirstOrDefault();
                return id;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return -1;
            }
        }

        /// <summary>
        /// Replaces a product's image in one batch. It deletes every frUrunResim row of the
        /// product, inserts the file read through OPENROWSET BULK, and returns SCOPE_IDENTITY as
        /// the new row's Id.
        /// </summary>
        public static int UrunResimEkle(SqlConnection con, string yol, int urunId)
        {
            try
            {
                string sql = string.Format(@"delete from frUrunResim where UrunId = {0}                                                         
                                                    INSERT INTO frUrunResim (UrunId, Resim) 
                                                    SELECT {1}, BulkColumn 
                                                    FROM Openrowset( Bulk '{2}', Single_Blob) as image 
                                                    select SCOPE_IDENTITY()", urunId, urunId, (yol ?? "").Replace("'", "''"));
                var resimId = con.Query<int>(sql).FirstOrDefault();
                // The new image Id is written to frUrun.ResimId, and it is returned only if that
                // update touched a row. A 0 result doesn't mean nothing was written, because the
                // delete and insert of the batch have already run by then.
                if (resimId > 0)
                {
                    sql = string.Format(@"update frUrun set ResimId = {0} where Id = {1}", resimId, urunId);
                    var upd = con.Execute(sql);
                    if (upd > 0)
                    {
                        return resimId;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Works like UrunResimEkle but for customers. The old frCariResim rows of the customer are
        /// deleted, the file is inserted, and the new image Id is written into frCari.EkFiyatTipi.
        /// </summary>
        public static int CariResimEkle(SqlConnection con, string yol, int cariId)
        {
            try
            {
                string sql = string.Format(@"delete from frCariResim where CariId = {0}                                                         
                                                    INSERT INTO frCariResim (CariId, Resim) 
                                                    SELECT {1}, BulkColumn 
                                                    FROM Openrowset( Bulk '{2}', Single_Blob) as image 
                                                    select SCOPE_IDENTITY()", cariId, cariId, (yol ?? "").Replace("'", "''"));
                var resimId = con.Query<int>(sql).FirstOrDefault();
                if (resimId > 0)
                {
                    sql = string.Format(@"update frCari set EkFiyatTipi = {0} where Id = {1}", resimId, cariId);
                    var upd = con.Execute(sql);
                    if (upd > 0)
                    {
                        return resimId;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Deletes an image row only when both its Id and its UrunId match. It returns true if at
        /// least one row was removed. frUrun.ResimId is left as it is.
        /// </summary>
        public static bool UrunResimSil(SqlConnection con, int urunId, int resimId)
        {
            try
            {
                var upd = con.Execute(string.Format("delete from frUrunResim where Id = {0} and UrunId = {1}", resimId, urunId));
                if (upd > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Deletes a customer image row only when both its Id and its CariId match, and returns
        /// true if a row was removed.
        /// </summary>
        public static bool CariResimSil(SqlConnection con, int cariId, int resimId)
        {
            try
            {
                var upd = con.Execute(string.Format("delete from frCariResim where Id = {0} and CariId = {1}", resimId, cariId));
                if (upd > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Clears the user's image. It returns true whenever the user row exists, even if Resim was
        /// already NULL, because the update still counts the row.
        /// </summary>
        public static bool KullaniciResimSil(SqlConnection con, int kId)
        {
            try
            {
                var upd = con.Execute(string.Format("update frKullanici set Resim = NULL where Id = {0}", kId));
                if (upd > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Lists products that were ever booked to the customer named 'ARAÇ YÜKLEME', with Stok
        /// being the quantity booked there minus the quantity booked to 'ARAÇ SATIŞ'. For example,
        /// 50 loaded and 18 sold gives Stok 32.
        /// </summary>
        public static List<frUrun> ListUrunForAracSatis(SqlConnection con)
        {
            try
            {
                // Each customer lookup by name must return at most one row. A second customer with
                // the same name makes the subquery fail, and the catch then returns an empty list.
                // If no 'ARAÇ SATIŞ' customer exists, its sum falls back to 0 and Stok equals the
                // loaded quantity.
                string sql = @"select
                                (
                                (select isnull((sum(Miktar)),0) from frFis where CariId = (select Id from frCari where Ad = 'ARAÇ YÜKLEME') and UrunId = u.Id)
                                -
                                (select isnull((sum(Miktar)),0) from frFis where CariId = (select Id from frCari where Ad = 'ARAÇ SATIŞ') and UrunId = u.Id
                                )) as Stok,
                                u.*
                                from frUrun u
                                where Id in (
                                select distinct UrunId from frFis where CariId = (select Id from frCari where Ad = 'ARAÇ YÜKLEME')
                                )";

                var lst = con.Query<frUrun>(sql).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Builds the barcode list for mobile use. Birim, Kategori and Stok are fixed values, the
        /// left join gives products without a barcode an empty Barkod, and a product with several
        /// barcodes appears once for each barcode.
        /// </summary>
        public static List<BarkodListeModel> ListMobilBarkod(SqlConnection con)
        {
            try
            {
                string sql = @"select
                                u.UrunAdi,
                                'Ad' as Birim,
                                '' as Kategori,
                                0 as Stok,
                                isnull((b.Barkod),'') as Barkod,
                                u.TezgahFiyat 
                                from frUrun u
                                left join frBarkod b on b.UrunId = u.Id
                                where u.Aktif = 1";

                var lst = con.Query<BarkodListeModel>(sql).ToList();
                foreach (var item in lst)
                {
                    // AramaMetni joins the name and the barcode with a space, so a single text
                    // search matches either. A product without a barcode ends with a trailing
                    // space.
                    item.AramaMetni = item.UrunAdi + " " + item.Barkod;
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<BarkodListeModel>();
            }
        }

        /// <summary>
        /// Same filter as ListUrunByKategId: active point-of-sale products in the category whose
        /// three prices add up to more than 0. If any of the three prices is NULL, the sum is NULL
        /// and the product is left out.
        /// </summary>
        public static List<frUrun> ListAzUrunByKategId(SqlConnection con, int kategId)
        {
            try
            {
                string sql = string.Format("select * from frUrun where Aktif = 1 and Pos = 1 and KategoriId = {0} and (TezgahFiyat + MasaFiyat + PaketFiyat) > 0", kategId);
                var lst = con.Query<frUrun>(sql).ToList();
                foreach (var item in lst)
                {
                    // A Tarif value of exactly "0" is turned into an empty string, and any other
                    // value is kept.
                    if (item.Tarif == "0") item.Tarif = "";
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        public static List<frUrun> ListUrunByKategId(SqlConnection con, int kategId)
        {
            try
            {
                string sql = string.Format("select * from frUrun where Aktif = 1 and Pos = 1 and KategoriId = {0} and (TezgahFiyat + MasaFiyat + PaketFiyat) > 0", kategId);
                var lst = con.Query<frUrun>(sql).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Loads products through sp_ListUrun, then filters again in memory on Aktif. apTip 1 keeps
        /// active products only, 2 keeps passive products only, and any other value keeps
        /// everything the procedure returned.
        /// </summary>
        public static List<frUrun> ListUrun(SqlConnection con, int umTip, int apTip)
        {
            try
            {
                var q = new { UrunMenuTip = umTip, AktifPasif = apTip };
                var lst = con.Query<frUrun>("sp_ListUrun", q, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                if (apTip == 1)
                    lst = lst.Where(u => u.Aktif).ToList();
                else if (apTip == 2)
                    lst = lst.Where(u => !u.Aktif).ToList();

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Lists active products with Tipi 1 and a counter price above 0, together with their unit
        /// name. The inner join drops products whose BirimId has no frBirim row.
        /// </summary>
        public static List<frUrun> ListKgUrunler(SqlConnection con)
        {
            try
            {
                string sql = @"select u.*, b.Birim from frUrun u
                                inner join frBirim b on b.Id = u.BirimId
                                where u.Aktif = 1 and u.TezgahFiyat > 0 and u.Tipi = 1";

                var lst = con.Query<frUrun>(sql).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }
    }
}
