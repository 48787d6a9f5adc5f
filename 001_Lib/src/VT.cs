/*
 * Static helpers that read and write the point-of-sale database over an open SqlConnection through
 * Dapper, each running either a SQL string built with string.Format or a stored procedure and
 * mapping the rows onto model types. Every method catches its own exceptions, logs them and
 * returns a fallback instead (null, 0, false, an empty list, or January 1 of the current year), so
 * a caller gets the same value for a failed query as for an empty result. Many queries take the
 * branch from the shared setting Ayar.SubeId rather than from an argument. The report methods
 * build on other helpers: CariBazliToplamlarModel combines RprCariSatis,
 * RaporModel.SatisOdemeTipiToplam and KasaHareketleri, and StokKac reads ListStokSay.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        #region Fiş

        /// <summary>
        /// Returns the frPlasiyerServis row whose Id matches, or null both when no row matches
        /// (FirstOrDefault on an empty result) and when the query throws.
        /// </summary>
        public static frPlasiyerServis PlasiyerServisBilgi(SqlConnection con, int id)
        {
            try
            {
                string q = string.Format("select * from frPlasiyerServis where Id = {0}", id);
                var servis = con.Query<frPlasiyerServis>(q).FirstOrDefault();
                return servis;
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod() is called inside this method's own catch, so the
                // log entry carries the class name VT and this method's name; every Yzdb call in
                // this class follows the same pattern.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Stores the file at yol as the image of category kategId and points the category's
        /// ResimId at the new row. It returns the new image id, or 0 when nothing was inserted,
        /// when the frKategori update changed no row, or when anything threw. A null path becomes
        /// an empty string, and single quotes are doubled so the path can sit inside the quoted
        /// OPENROWSET literal: a path ending in o'k.png is sent as o''k.png.
        /// </summary>
        public static int KategoriResimEkle(SqlConnection con, string yol, int kategId)
        {
            try
            {
                // Runs as one batch: the new image is inserted first and then the category's other
                // images are removed, so each category keeps at most one frKategoriResim row and a
                // failed insert (SCOPE_IDENTITY() NULL) removes none. The file is read by SQL Server
                // itself through OPENROWSET BULK, so the path must be reachable from the database
                // server, not the client. SCOPE_IDENTITY returns the new row id from this batch
                // only.
                int resimId = con.Query<int>(string.Format(@"INSERT INTO frKategoriResim (KategoriId, Resim) 
                                                    SELECT {1}, BulkColumn 
                                                    FROM Openrowset( Bulk '{2}', Single_Blob) as image 
                                                    delete from frKategoriResim where KategoriId = {0} and Id <> SCOPE_IDENTITY()
                                                    select SCOPE_IDENTITY()", kategId, kategId, (yol ?? "").Replace("'", "''"))).FirstOrDefault();
                // Zero or less means no row was inserted. The category then keeps its old ResimId
                // and its old image row.
                if (resimId > 0)
                {
                    // Sent as a separate command after the image batch. If frKategori has no row
                    // with Id kategId, this update changes nothing, the new image row stays in
                    // frKategoriResim, and the method returns 0.
                    int guncellendi = con.Execute(string.Format("update frKategori set ResimId = {0} where Id = {1}", resimId, kategId));
                    if (guncellendi > 0)
                    {
                        return resimId;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }

        /// <summary>
        /// Lists active frMasa rows of the current branch whose salon has Tip 1 (shown as 'Masa' by
        /// ListSalon). Both the row and its salon must carry Ayar.SubeId. The join fills SalonAdi
        /// from the salon's Salon column, so a row whose SalonId points to no salon is left out.
        /// </summary>
        public static List<frMasa> ListMasaForMn(SqlConnection con)
        {
            try
            {
                string q = string.Format(@"select m.*, s.Salon as SalonAdi from frMasa m
                                inner join frSalon s on s.Id = m.SalonId
                                where s.Tip = 1 and m.Aktif = 1 and m.SubeId = {0} and s.SubeId = {1}", Ayar.SubeId, Ayar.SubeId);

                var masalar = con.Query<frMasa>(q).ToList();
                return masalar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frMasa>();
            }
        }
        #endregion

        #region Rapor

        /// <summary>
        /// Runs sp_ListCariGunlukSatis for the current branch over whole days, from the start of
        /// bas to the end of bit, with cins set to the Satis or the Alis value of Enums.FaturaTip.
        /// It then fills two display fields on each returned row.
        /// </summary>
        public static List<CariSatislari> CariGunlukSatislar(SqlConnection con, DateTime bas, DateTime bit, bool satis)
        {
            try
            {
                // Dapper turns these property names into the procedure's @d1, @d2, @id and @cins
                // parameters, so renaming one changes the parameter that is sent.
                var qparams = new
                {
                    d1 = Tarih.GunBasi(bas),
                    d2 = Tarih.GunSonu(bit),
                    id = Ayar.SubeId,
                    cins = satis ? (int)Enums.FaturaTip.Satis : (int)Enums.FaturaTip.Alis
                };
                // commandTimeout is in seconds, and int.MaxValue leaves no practical client-side
                // limit on a slow report.
                var liste = con.Query<CariSatislari>("sp_ListCariGunlukSatis", qparams, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                foreach (var u in liste)
                {
                    // The n3 text follows the current culture. Where the decimal separator is a
                    // comma, 12 becomes "12,000" and then "12", while 12.5 stays "12,500". The
                    // unit is appended after a space.
                    u.MiktarString = u.Miktar.ToString("n3").Replace(",000", "") + " " + u.Birim;
                    // Tip comes from the satis argument, not from the row, so every row in one
                    // call gets the same label.
                    if (satis)
                    {
                        u.Tip = "SATIŞ";
                    }
                    else
                    {
                        u.Tip = "ALIŞ";
                    }
                }
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariSatislari>();
            }
        }

        /// <summary>
        /// Builds per-cari totals for branch subeId over bas..bit from RprCariSatis and puts POS
        /// cash plus card totals on the row whose CariId equals subeId. It then appends a GENEL row
        /// from movement records. When hareketGorenler is true, it returns only the rows whose
        /// amounts sum above zero. bas and bit are passed on as given, without day rounding.
        /// </summary>
        public static List<CariSatisRaporuModel> CariBazliToplamlarModel(SqlConnection con, DateTime bas, DateTime bit, bool hareketGorenler, int subeId)
        {
            try
            {
                var liste = RprCariSatis(con, bas, bit, subeId);

                // ToList takes a snapshot of the matching rows. The two totals do not depend on
                // item, so every matching row gets the same PosNakit, and if no row matches, no
                // total is queried at all.
                foreach (var item in liste.Where(u => u.CariId == subeId).ToList())
                {
                    decimal nakit = RaporModel.SatisOdemeTipiToplam(con, bas, bit, SatisOdemeTuru.Nakit, subeId, true, true);
                    decimal kart = RaporModel.SatisOdemeTipiToplam(con, bas, bit, SatisOdemeTuru.KrediKarti, subeId, true, true);
                    // PosNakit is replaced rather than added to: with nakit 1500 and kart 700 it
                    // ends at 2200, whatever RprCariSatis had put there.
                    item.PosNakit = nakit;
                    item.PosNakit += kart;
                }

                // The same range and branch are read here, with 0 as the fourth argument. Only
                // Cari, Hedef, IsGiris and Tutar of each record are used below.
                var kayitlar = KasaHareketleri(con, bas, bit, 0, subeId);
                var genel = new CariSatisRaporuModel();
                // Incoming cash movements whose Cari is "Genel" and outgoing ones whose Hedef is
                // "Genel" are grouped into one extra GENEL row. It is added before filtering, so it
                // can be dropped too when hareketGorenler is set.
                genel.Gelir = kayitlar.Where(u => u.Cari == "Genel" && u.IsGiris).Sum(u => u.Tutar);
                genel.Gider = kayitlar.Where(u => u.Hedef == "Genel" && !u.IsGiris).Sum(u => u.Tutar);
                genel.CariAdi = "GENEL";
                liste.Add(genel);

                if (hareketGorenler)
                {
                    List<CariSatisRaporuModel> secilenler = new List<CariSatisRaporuModel>();
                    foreach (var item in liste)
                    {
                        // Only the sum is tested. A row with all six fields at zero is dropped,
                        // and fields of opposite sign can also cancel to zero or below and drop
                        // the row.
                        decimal toplam = item.AlisTutari + item.SatisTutari + item.Gider + item.Gelir + item.Masraf + item.PosNakit;
                        if (toplam > 0)
                        {
                            secilenler.Add(item);
                        }
                    }
                    return secilenler;
                }
                else
                {
                    return liste;
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariSatisRaporuModel>();
            }
        }

        /// <summary>
        /// Returns EskiMiktar from the first row ListStokSay gives for product urunId in branch
        /// subeId as of DateTime.Now. It returns 0 when the list is null or empty, when its first
        /// element is null, or when anything throws.
        /// </summary>
        public static decimal StokKac(SqlConnection con, int subeId, int urunId)
        {
            try
            {
                var stoklar = ListStokSay(con, DateTime.Now, 1, subeId, urunId, 0, 0);
                if (stoklar != null)
                {
                    if (stoklar.Count > 0)
                    {
                        var stok = stoklar.FirstOrDefault();
                        if (stok != null)
                        {
                            return stok.EskiMiktar;
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }



        /// <summary>
        /// Every frPlasiyerServis row with Aktif = 1. The query has no branch filter.
        /// </summary>
        public static List<frPlasiyerServis> ListPlasiyerServis(SqlConnection con)
        {
            try
            {
                string q = "select * from frPlasiyerServis where Aktif = 1";
                var liste = con.Query<frPlasiyerServis>(q).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frPlasiyerServis>();
            }
        }

        /// <summary>
        /// Runs sp_ListSatisPosFatura for the current branch over whole days with turu "pos".
        /// ListFatSatis below makes the same call and differs only in sending "fat".
        /// </summary>
        public static List<PosSatisListModel> ListPosSatis(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var qparams = new
                {
                    d1 = Tarih.GunBasi(bas),
                    d2 = Tarih.GunSonu(bit),
                    id = Ayar.SubeId,
                    turu = "pos"
                };
                var liste = con.Query<PosSatisListModel>("sp_ListSatisPosFatura", qparams, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<PosSatisListModel>();
            }
        }

        /// <summary>
        /// Same call as ListPosSatis, with turu "fat" instead of "pos".
        /// </summary>
        public static List<PosSatisListModel> ListFatSatis(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var qparams = new
                {
                    d1 = Tarih.GunBasi(bas),
                    d2 = Tarih.GunSonu(bit),
                    id = Ayar.SubeId,
                    turu = "fat"
                };
                var liste = con.Query<PosSatisListModel>("sp_ListSatisPosFatura", qparams, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<PosSatisListModel>();
            }
        }
        public static List<rprKarZararModel> ListRprKarZarar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var qparams = new
                {
                    bas = bas,
                    bit = bit,
                    sube = subeId
                };
                var liste = con.Query<rprKarZararModel>("sp_rprKarZarar", qparams, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<rprKarZararModel>();
            }
        }
        #endregion

        #region Masa

        /// <summary>
        /// Runs sp_DevirDataBosalt with no parameters and throws away its first int result. true
        /// therefore only means the call did not throw.
        /// </summary>
        public static bool DevirDataBosalt(SqlConnection con)
        {
            try
            {
                con.Query<int>("sp_DevirDataBosalt", commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).FirstOrDefault();
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// frSalon rows of branch Ayar.SubeId, with TipAciklama derived from Tip: 1 gives 'Masa', 2
        /// gives 'Paket', 3 gives 'Beklet', and any other value gives NULL because the CASE has no
        /// ELSE.
        /// </summary>
        public static List<frSalon> ListSalon(SqlConnection con, int subeId)
        {
            try
            {
                string q = string.Format(@"select
                                s.*,
                                (case 
	                                when s.Tip = 1 then 'Masa'
	                                when s.Tip = 2 then 'Paket'
	                                when s.Tip = 3 then 'Beklet'
                                end) as TipAciklama
                                from frSalon s where s.SubeId = {0}", Ayar.SubeId);
                var liste = con.Query<frSalon>(q).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSalon>();
            }
        }

        public static List<frSalon> Salonlar(SqlConnection con)
        {
            try
            {
                var qparams = new
                {
                    tip = (int)SalonTipi.Masa,
                    subeId = Ayar.SubeId
                };
                var liste = con.Query<frSalon>("SP_GetSalonlar", qparams, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSalon>();
            }
        }

        /// <summary>
        /// Returns the product's MasaFiyat and falls back to TezgahFiyat when that is 0. The
        /// fallback covers a NULL price (ISNULL makes it 0), a stored zero, and a product Id with
        /// no row, where FirstOrDefault yields 0. For example, MasaFiyat NULL with TezgahFiyat
        /// 12.50 returns 12.50; both zero or missing returns 0.
        /// </summary>
        public static decimal FiyatOgren(SqlConnection con, int urunId)
        {
            try
            {
                string q = string.Format("select ISNULL((MasaFiyat),0) as MasaFiyat from frUrun where Id = {0}", urunId);
                var fiyat = con.Query<decimal>(q).FirstOrDefault();
                if (fiyat == 0)
                {
                    q = string.Format("select ISNULL((TezgahFiyat),0) as MasaFiyat from frUrun where Id = {0}", urunId);
                    fiyat = con.Query<decimal>(q).FirstOrDefault();
                }
                return fiyat;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }

        /// <summary>
        /// Active frKullanici rows with YetkiTipi 4, from every branch. string.Format has no
        /// arguments here and leaves the text unchanged.
        /// </summary>
        public static List<frKullanici> Garsonlar(SqlConnection con)
        {
            try
            {
                var liste = con.Query<frKullanici>(string.Format("select * from frKullanici where Aktif = 1 and YetkiTipi = 4")).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKullanici>();
            }
        }


        #endregion

        /// <summary>
        /// Inserts one frTabletMutfak row copied from f and returns true only when the batch hands
        /// back a positive id. It returns false when no id comes back or the insert throws.
        /// </summary>
        public static bool Sepetle(SqlConnection con, MutfakFisModel f)
        {
            try
            {
                // The anonymous members take f's property names, and those names must match the @
                // names in the INSERT for Dapper to bind them.
                var qparams = new
                {
                    f.FisId,
                    f.Miktar,
                    f.Aciklama,
                    f.Masa,
                    f.Salon,
                    f.SalonMasa,
                    f.Birim,
                    f.UrunAdi,
                    f.Garson,
                    f.FisNo,
                    f.Iptal,
                    f.Yazici,
                    f.YaziciId,
                    f.Yazdirildi,
                    f.Onaylandi
                };
                // @@identity is the last identity value made in the session in any scope. If a
                // trigger inserted into another identity table, that value would come back
                // instead. Only its sign is checked below.
                var id = con.Query<int>(@"INSERT INTO [dbo].[frTabletMutfak]
                                                       ([FisId]
                                                       ,[Miktar]
                                                       ,[Aciklama]
                                                       ,[Masa]
                                                       ,[Salon]
                                                       ,[SalonMasa]
                                                       ,[Birim]
                                                       ,[UrunAdi]
                                                       ,[Garson]
                                                       ,[FisNo]
                                                       ,[Iptal]
                                                       ,[Yazici]
                                                       ,[YaziciId]
                                                       ,[Yazdirildi]
                                                       ,[Onaylandi])
                                                 VALUES
                                                       (@FisId
                                                       ,@Miktar
                                                       ,@Aciklama
                                                       ,@Masa
                                                       ,@Salon
                                                       ,@SalonMasa
                                                       ,@Birim
                                                       ,@UrunAdi
                                                       ,@Garson
                                                       ,@FisNo
                                                       ,@Iptal
                                                       ,@Yazici
                                                       ,@YaziciId
                                                       ,@Yazdirildi
                                                       ,@Onaylandi
                                                       ) select @@identity", qparams).FirstOrDefault();
                if (id > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// frSalon by Id. null when there is no such row or the query throws.
        /// </summary>
        public static frSalon BulSalon(SqlConnection con, int salonId)
        {
            try
            {
                var salon = con.Query<frSalon>(string.Format("select * from frSalon where Id = {0}", salonId)).FirstOrDefault();
                return salon;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Every frIlave row, with no branch or product filter.
        /// </summary>
        public static List<frIlave> FisIlaveleriTumu(SqlConnection con)
        {
            try
            {
                string q = "select * from frIlave";
                var urunIlave = con.Query<frIlave>(q).ToList();
                return urunIlave;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frIlave>();
            }
        }

        /// <summary>
        /// Copies four Ayar settings into a new settings object without touching the database. Its
        /// catch therefore logs to text through Log.YazTxt instead of Log.Yzdb.
        /// </summary>
        public static VatanSmsAyar VatanSmsAyarCek()
        {
            try
            {
                VatanSmsAyar vsa = new VatanSmsAyar();
                vsa.KullaniciAdi = Ayar.SmsVatanKullaniciAdi;
                vsa.MusteriNo = Ayar.SmsVatanMusteriNo;
                vsa.Orjinator = Ayar.SmsVatanOrjinator;
                vsa.Sifre = Ayar.SmsVatanSifre;
                return vsa;
            }
            catch (Exception ex)
            {
                Log.YazTxt("VT VatanSmsAyarCek - " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Finds the earliest date across frFis, frFatura, frSevkiyat, frKasaHareket,
        /// frBankaHareket, frCek (CiroTarih and AlinanTarih), frTepsi, frKoli, frUretim and
        /// frSayim. Any date not later than 50 years before today is ignored.
        /// </summary>
        public static DateTime IlkFisCek(SqlConnection con)
        {
            try
            {
                // This default stands only when frFis has no usable date. The frFis date replaces
                // it even when it is later, and every later table can only lower dt. For example,
                // if frFis starts two months into the year and frFatura a week earlier than that,
                // the frFatura date is returned.
                DateTime dt = new DateTime(DateTime.Today.Year, 1, 1);
                // Each query takes top(1) in ascending date order, so one row per table carries
                // that table's earliest date.
                string q = "select top(1) * from frFis order by Tarih";
                var it = con.Query<frFis>(q).FirstOrDefault();
                // The first table takes the same 50-year check as the others, so a placeholder date
                // there does not hide the real earliest date of a later table.
                if (it != null && it.Tarih > DateTime.Today.AddYears(-50)) dt = it.Tarih;

                q = "select top(1) * from frFatura order by Tarih";
                var ft = con.Query<frFatura>(q).FirstOrDefault();
                if (ft != null)
                {
                    if (ft.Tarih < dt)
                    {
                        if (ft.Tarih > DateTime.Today.AddYears(-50)) dt = ft.Tarih;
                    }
                }

                q = "select top(1) * from frSevkiyat order by Tarih";
                var st = con.Query<frSevkiyat>(q).FirstOrDefault();
                if (st != null)
                {
                    if (st.Tarih < dt)
                    {
                        if (st.Tarih > DateTime.Today.AddYears(-50)) dt = st.Tarih;
                    }
                }

                q = "select top(1) * from frKasaHareket order by Tarih";
                var kh = con.Query<frKasaHareket>(q).FirstOrDefault();
                if (kh != null)
                {
                    if (kh.Tarih < dt)
                    {
                        if (kh.Tarih > DateTime.Today.AddYears(-50)) dt = kh.Tarih;
                    }
                }

                q = "select top(1) * from frBankaHareket order by Tarih";
                // frBankaHareket rows are mapped onto frKasaHareket, and only Tarih is read from
                // them.
                var bh = con.Query<frKasaHareket>(q).FirstOrDefault();
                if (bh != null)
                {
                    if (bh.Tarih < dt)
                    {
                        if (bh.Tarih > DateTime.Today.AddYears(-50)) dt = bh.Tarih;
                    }
                }

                // frCek is read twice, once per date column. IS NOT NULL matters because SQL
                // Server sorts NULL first in ascending order, so a row without that date would
                // otherwise be the top row.
                q = "select top(1) * from frCek where CiroTarih IS NOT NULL order by CiroTarih";
                var cc = con.Query<frCek>(q).FirstOrDefault();
                if (cc != null)
                {
                    if (cc.CiroTarih < dt)
                    {
                        if (cc.CiroTarih > DateTime.Today.AddYears(-50)) dt = cc.CiroTarih;
                    }
                }

                q = "select top(1) * from frCek where AlinanTarih IS NOT NULL order by AlinanTarih";
                var ac = con.Query<frCek>(q).FirstOrDefault();
                if (ac != null)
                {
                    if (ac.AlinanTarih < dt)
                    {
                        if (ac.AlinanTarih > DateTime.Today.AddYears(-50)) dt = ac.AlinanTarih;
                    }
                }

                q = "select top(1) * from frTepsi order by Tarih";
                var te = con.Query<frTepsi>(q).FirstOrDefault();
                if (te != null)
                {
                    if (te.Tarih < dt)
                    {
                        if (te.Tarih > DateTime.Today.AddYears(-50)) dt = te.Tarih;
                    }
                }

                q = "select top(1) * from frKoli order by Tarih";
                var kl = con.Query<frKoli>(q).FirstOrDefault();
                if (kl != null)
                {
                    if (kl.Tarih < dt)
                    {
                        if (kl.Tarih > DateTime.Today.AddYears(-50)) dt = kl.Tarih;
                    }
                }

                q = "select top(1) * from frUretim order by Tarih";
                var ur = con.Query<frUretim>(q).FirstOrDefault();
                if (ur != null)
                {
                    if (ur.Tarih < dt)
                    {
                        if (ur.Tarih > DateTime.Today.AddYears(-50)) dt = ur.Tarih;
                    }
                }

                q = "select top(1) * from frSayim order by Tarih";
                var sa = con.Query<frSayim>(q).FirstOrDefault();
                if (sa != null)
                {
                    if (sa.Tarih < dt)
                    {
                        if (sa.Tarih > DateTime.Today.AddYears(-50)) dt = sa.Tarih;
                    }
                }

                // The same 50-year limit, on the date found.
                if (dt > DateTime.Today.AddYears(-50))
                {
                    return dt;
                }
                else
                {
                    return new DateTime(DateTime.Today.Year, 1, 1);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                // A failure returns the same January 1 default as an empty database.
                return new DateTime(DateTime.Today.Year, 1, 1);
            }
        }

        /// <summary>
        /// frKullanici by Id. null when there is no such row or the query throws.
        /// </summary>
        public static frKullanici KullaniciBilgi(SqlConnection con, int kId)
        {
            try
            {
                string q = string.Format("select * from frKullanici where Id = {0}", kId);
                var kul = con.Query<frKullanici>(q).FirstOrDefault();
                return kul;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// First frFisIskonto row for receipt fisNo in branch subeId, of the kind chosen by yuzde
        /// (converted with Format.Bit), with Tutar above zero. SQL rounds Tutar to two places, so
        /// 12.345 comes back as 12.35. It returns null when no row matches.
        /// </summary>
        public static frFisIskonto FisIskontoBilgi(SqlConnection con, int fisNo, bool yuzde, int subeId)
        {
            try
            {
                string q = string.Format("select Id, FisNo, Yuzde, SubeId, Gon, ROUND(Tutar,2) as Tutar from frFisIskonto where FisNo = {0} and Yuzde = {1} and Tutar > 0 and SubeId = {2}", fisNo, Format.Bit(yuzde), subeId);
                var iskonto = con.Query<frFisIskonto>(q).FirstOrDefault();
                return iskonto;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// For odemeTipiId 99 it builds a frCari with only Ad set to "Veresiye" and runs no query.
        /// Any other id loads frCari by Id, giving null when no row matches or the query throws.
        /// </summary>
        public static frCari OdemeTipiBilgi(SqlConnection con, int odemeTipiId)
        {
            try
            {
                frCari c;
                if (odemeTipiId != 99)
                {
                    string q = string.Format("select * from frCari where Id = {0}", odemeTipiId);
                    var cari = con.Query<frCari>(q).FirstOrDefault();
                    if (cari != null) return cari;
                    return null;
                }
                c = new frCari() { Ad = "Veresiye" };
                return c;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
    }
}
