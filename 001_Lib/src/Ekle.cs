/*
 * Writes single rows to SQL Server tables through Dapper, with one static method per entity type;
 * each method is given the SqlConnection to use and returns an int. Most methods share one shape:
 * an entity whose Id is above zero is written back with an UPDATE and its Id is returned. Any
 * other Id leads to an INSERT that runs in the same batch as SELECT SCOPE_IDENTITY(), so the new
 * identity becomes the result. Several methods only insert, and SubeKodsuz can also delete. SQL
 * text is mostly built by filling numbered placeholders through Frmt with values passed through
 * the Format helpers, while a few methods bind Dapper parameters from the entity instead. Cari is
 * the only method that calls another method of this class, KullaniciLog, which reads the static
 * Login.Kullanicim and Ayar.SubeId; every method catches its own exceptions and returns 0, so
 * callers must treat 0 as failure.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public class Ekle
    {
        #region FitnessHareket
        /// <summary>
        /// Saves one frFitnessHareket row and returns its Id. A positive t.Id is updated in place
        /// and echoed back; a zero or negative Id inserts a new row and returns the identity the
        /// database assigned. After any exception, including a null t failing at t.Id, the error
        /// goes to Log.Yzdb and the result is 0. The return value alone therefore cannot tell a
        /// failed insert from a failed update.
        /// </summary>
        public static int FitnessHareket(SqlConnection con, frFitnessHareket t)
        {
            try
            {
                // The sign of Id alone picks the branch. Any positive value is treated as an
                // existing row, so a caller that wants a new row must leave Id at zero or below.
                if (t.Id > 0)
                {
                    // Every column except Id is rewritten, Tarih included, from the entity, so the
                    // caller must hold the full current row before changing one field, or the
                    // other columns take whatever t holds. Nine Frmt arguments fill {0} to {8} in
                    // order, and {8} is the Id in the WHERE clause. SKT goes through Format.Trh
                    // with a second argument of false, unlike Tarih.
                    var q = @"UPDATE [dbo].[frFitnessHareket]
                                               SET [FitnessCariId] = {0}
                                                  ,[Miktar] = {1}
                                                  ,[Tutar] = {2}
                                                  ,[Tarih] = {3}
                                                  ,[IslemTipiId] = {4}
                                                  ,[KasiyerId] = {5}
                                                  ,[SKT] = {6}
                                                  ,[OdemeTipiId] = {7}
                                 WHERE Id = {8}".Frmt(t.FitnessCariId, t.Miktar, Format.Dec(t.Tutar), Format.Trh(t.Tarih), t.IslemTipiId, t.KasiyerId, Format.Trh(t.SKT, false), t.OdemeTipiId, t.Id);

                    // The affected-row count from Execute is discarded. An Id that matches no row
                    // still returns t.Id below, exactly as if the update had happened.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // On insert, Tarih comes from GETDATE() on the server and t.Tarih is not read.
                    // From that column on, the placeholders are one behind the columns: {3} is
                    // IslemTipiId, {4} KasiyerId, {5} SKT and {6} OdemeTipiId, which makes seven
                    // arguments for eight columns.
                    var q = @"INSERT INTO [dbo].[frFitnessHareket]
                                                   ([FitnessCariId]
                                                   ,[Miktar]
                                                   ,[Tutar]
                                                   ,[Tarih]
                                                   ,[IslemTipiId]
                                                   ,[KasiyerId]
                                                   ,[SKT]
                                                   ,[OdemeTipiId])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,GETDATE()
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.FitnessCariId, t.Miktar, Format.Dec(t.Tutar), t.IslemTipiId, t.KasiyerId, Format.Trh(t.SKT, false), t.OdemeTipiId);
                    // SELECT SCOPE_IDENTITY() runs in the same batch and scope as the INSERT, so
                    // it yields the identity created by this statement and not one created by a
                    // trigger or another session. Its single row is read as an int. FirstOrDefault
                    // gives 0 only if no row comes back.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // The class and method names are read through reflection at the moment of failure,
                // so the log entry names this method without a hard-coded string.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                // 0 is the failure value for both branches, and it equals the default
                // FirstOrDefault would give on the insert path.
                return 0;
            }
        }
        #endregion

        #region FitnessCari
        /// <summary>
        /// Saves one frFitnessCari row under the same Id rule. The method returns the existing Id
        /// after an update, the new identity after an insert, and 0 after any exception.
        /// </summary>
        public static int FitnessCari(SqlConnection con, frFitnessCari t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // The update writes only Aktif, Ad and Barkod, so KayitTarihi keeps the value
                    // it received at insert. The template puts no quotes around {1} and {2}, so
                    // the text that Format.Str returns has to stand as a complete SQL value by
                    // itself.
                    var q = @"UPDATE [dbo].[frFitnessCari]
                                               SET [Aktif] = {0}
                                                  ,[Ad] = {1}
                                                  ,[Barkod] = {2}
                                 WHERE Id = {3}".Frmt(Format.Bit(t.Aktif), Format.Str(t.Ad), Format.Str(t.Barkod), t.Id);

                    // Success is not checked here either. A stale Id returns t.Id with nothing
                    // changed.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // A new row always starts with Aktif = 1 whatever t.Aktif holds, and
                    // KayitTarihi is stamped by the server clock. Only Ad ({0}) and Barkod ({1})
                    // come from the entity.
                    var q = @"INSERT INTO [dbo].[frFitnessCari]
                                                   ([Aktif]
                                                   ,[Ad]
                                                   ,[Barkod]
                                                   ,[KayitTarihi])
                                             VALUES
                                                   (1
                                                   ,{0}
                                                   ,{1}
                                                   ,GETDATE()
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.Ad), Format.Str(t.Barkod));
                    // The returned identity is the only link to the new row. If the caller does
                    // not copy it back into t.Id, saving the same object again takes the insert
                    // branch and adds a second row.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // Failures are logged under the declaring type and this method's name before 0 is
                // returned.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region MasaTasiLog
        /// <summary>
        /// Saves one frMasaTasiLog row with EskiMasaId, YeniMasaId, EskiFisNo, YeniFisNo and
        /// Aciklama. A positive Id is updated and returned; otherwise a row is inserted and its
        /// identity returned, and 0 is returned on any exception.
        /// </summary>
        public static int MasaTasiLog(SqlConnection con, frMasaTasiLog t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // The four Id and number values go to Frmt as they are, with no Format helper,
                    // and only Aciklama passes through Format.Str. {5} is t.Id in the WHERE
                    // clause.
                    var q = @"UPDATE [dbo].[frMasaTasiLog]
                                               SET [EskiMasaId] = {0}
                                                  ,[YeniMasaId] = {1}
                                                  ,[EskiFisNo] = {2}
                                                  ,[YeniFisNo] = {3}
                                                  ,[Aciklama] = {4}
                                 WHERE Id = {5}".Frmt(t.EskiMasaId, t.YeniMasaId, t.EskiFisNo, t.YeniFisNo, Format.Str(t.Aciklama), t.Id);

                    // A missing row is not detected; the method still reports t.Id.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert uses the same five values as the update in the same order, {0} to
                    // {4}, and writes no date column from this code.
                    var q = @"INSERT INTO [dbo].[frMasaTasiLog]
                                                   ([EskiMasaId]
                                                   ,[YeniMasaId]
                                                   ,[EskiFisNo]
                                                   ,[YeniFisNo]
                                                   ,[Aciklama])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.EskiMasaId, t.YeniMasaId, t.EskiFisNo, t.YeniFisNo, Format.Str(t.Aciklama));
                    // The identity produced by the INSERT is read back from the trailing SELECT in
                    // the same round trip.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region IptalSebep
        /// <summary>
        /// Saves one frIptalSebep row, which holds only Aktif and Ad, with the usual split between
        /// updating a positive Id and inserting with an identity returned.
        /// </summary>
        public static int IptalSebep(SqlConnection con, frIptalSebep t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Aktif passes through Format.Bit and Ad through Format.Str before Frmt places
                    // them. {2} is the Id in the WHERE clause.
                    var q = @"UPDATE [dbo].[frIptalSebep]
                                           SET [Aktif] = {0}
                                              ,[Ad] = {1}
                                     WHERE Id = {2}".Frmt(Format.Bit(t.Aktif), Format.Str(t.Ad), t.Id);

                    // The row count is ignored, so the return value does not prove that a row
                    // matched.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // A new row is always active: Aktif is the literal 1 and t.Aktif is not read.
                    // Saving a new inactive row therefore takes two calls, an insert and then an
                    // update carrying the returned Id with Aktif off.
                    var q = @"INSERT INTO [dbo].[frIptalSebep]
                                                   ([Aktif]
                                                   ,[Ad])
                                             VALUES
                                                   (1
                                                   ,{0}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.Ad));
                    // FirstOrDefault turns an empty result into 0, the same value the catch block
                    // returns.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region KullaniciLog
        /// <summary>
        /// Writes one frKullaniciLog row recording which user performed islem on row id of table
        /// tablo. User and machine details come from the static Login.Kullanicim and the branch
        /// from Ayar.SubeId. The result is the affected-row count from Execute, 1 when the row was
        /// written, and not a new Id. It is 0 when the user details are incomplete or the insert
        /// throws.
        /// </summary>
        public static int KullaniciLog(SqlConnection con, Islem islem, string tablo, int id)
        {
            try
            {
                // All four checks must pass before anything is written: a non-null
                // Login.Kullanicim plus non-empty LocalIp, PcAdi and PcKullanici. If any of them
                // is null or empty, control falls through to return 0 with no exception and no log
                // entry.
                if (Login.Kullanicim != null)
                {
                    if (!string.IsNullOrEmpty(Login.Kullanicim.LocalIp))
                    {
                        if (!string.IsNullOrEmpty(Login.Kullanicim.PcAdi))
                        {
                            if (!string.IsNullOrEmpty(Login.Kullanicim.PcKullanici))
                            {
                                // This object only gathers the values in one place. It is never
                                // passed to Dapper; its fields are read back one by one into the
                                // Frmt call below.
                                frKullaniciLog t = new frKullaniciLog
                                {
                                    Islem = islem.ToString(),
                                    KullaniciId = Login.Kullanicim.Id,
                                    LocalIp = Login.Kullanicim.LocalIp,
                                    PcAdi = Login.Kullanicim.PcAdi,
                                    PcKullanici = Login.Kullanicim.PcKullanici,
                                    Tablo = tablo,
                                    TabloId = id
                                };

                                // Islem is stored as the name that ToString gives the enum member,
                                // for example Kaydet or Güncelle as chosen by Cari. Tarih comes
                                // from GETDATE(), and {7} is Ayar.SubeId, not a field of t. The
                                // batch has no SELECT SCOPE_IDENTITY(), so the new row's Id is
                                // never available to the caller.
                                var q = @"INSERT INTO [dbo].[frKullaniciLog]
                                       ([KullaniciId]
                                       ,[Tablo]
                                       ,[Islem]
                                       ,[Tarih]
                                       ,[LocalIp]
                                       ,[TabloId]
                                       ,[PcAdi]
                                       ,[PcKullanici]
                                       ,[SubeId])
                                 VALUES
                                       ({0}
                                       ,{1}
                                       ,{2}
                                       ,GETDATE()
                                       ,{3}
                                       ,{4}
                                       ,{5}
                                       ,{6}
                                       ,{7}
                                       )".Frmt(t.KullaniciId, Format.Str(t.Tablo), Format.Str(t.Islem), Format.Str(t.LocalIp), t.TabloId, Format.Str(t.PcAdi), Format.Str(t.PcKullanici), Ayar.SubeId);

                                // For this single-row INSERT, Execute reports 1 when the row is
                                // written.
                                var tek = con.Execute(q);
                                return tek;
                            }
                        }
                    }
                }

                // Reached only when Login.Kullanicim is null or one of its three machine fields is
                // null or empty.
                return 0;

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. A caller such as Cari therefore carries
                // on with its own result even when the frKullaniciLog row was not written.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region Cari

        /// <summary>
        /// Saves an frCari entity through the stored procedure sp_EkleCari, which receives ent's
        /// properties as parameters and returns one int, then records the save through
        /// KullaniciLog. The result is the procedure's int, or 0 after an exception.
        /// </summary>
        public static int Cari(SqlConnection con, frCari ent)
        {
            try
            {
                // Dapper's positional arguments here are ent as the parameter object, no
                // transaction, buffered results, a command timeout of int.MaxValue seconds and
                // CommandType.StoredProcedure. FirstOrDefault yields 0 if the procedure returns no
                // row.
                int tek = con.Query<int>("sp_EkleCari", ent, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // The operation name comes from the incoming ent.Id, not from tek: a positive Id
                // logs Islem.Güncelle and zero or below logs Islem.Kaydet. TabloId is tek, so when
                // the procedure returns 0 the log row points at Id 0. KullaniciLog catches its own
                // exceptions, so it never stops tek from being returned.
                KullaniciLog(con, ent.Id > 0 ? Islem.Güncelle : Islem.Kaydet, "frCari", tek);
                return tek;
            }
            catch (Exception e)
            {
                // If sp_EkleCari throws, control leaves the try block before KullaniciLog runs, so
                // no frKullaniciLog row is written for the failed save.
                Log.Yzdb(con, e, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                // The caller sees 0 both when the procedure fails and when it returns no row.
                return 0;
            }
        }
        #endregion

        #region SayfaLog
        /// <summary>
        /// Adds one frSayfaLog row holding firmaId, the server time and the page text sayfa, and
        /// returns the new identity, or 0 on failure.
        /// </summary>
        public static int SayfaLog(SqlConnection con, int firmaId, string sayfa)
        {
            try
            {
                // firmaId is placed into the text as a plain number and sayfa through Format.Str.
                // There is no update branch, so every call adds a row, and calling twice for the
                // same page records two rows.
                var q = @"INSERT INTO [dbo].[frSayfaLog]
                                               ([FirmaId]
                                               ,[Tarih]
                                               ,[Sayfa])
                                         VALUES
                                               ({0}
                                               ,GETDATE()
                                               ,{1}) select SCOPE_IDENTITY()".Frmt(firmaId, Format.Str(sayfa));

                // The trailing SELECT returns the identity of the row this batch inserted.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception)
            {

                // Unlike the other methods, this catch neither names nor logs the exception, so
                // any failure becomes 0 and leaves no record anywhere.
                return 0;
            }
        }
        #endregion

        #region MobilDemoTalep
        /// <summary>
        /// Stores one wbDemoTalebi row from the four strings passed in, stamped with the server
        /// time, and returns the new identity, or 0 after an exception.
        /// </summary>
        public static int MobilDemoTalep(SqlConnection con, string adSoyad, string firmaAdi, string email, string telefon)
        {
            try
            {
                // All four values are bound as Dapper parameters rather than formatted into the
                // text. The names @adSoyad, @firmaAdi, @email and @telefon must therefore stay
                // identical to the property names of the anonymous object below; a renamed
                // property leaves its parameter undeclared and the command fails.
                var q = @"INSERT INTO [dbo].[wbDemoTalebi]
                                           ([Tarih]
                                           ,[AdSoyad]
                                           ,[FirmaAdi]
                                           ,[Email]
                                           ,[Telefon])
                                     VALUES
                                           (GETDATE()
                                           ,@adSoyad
                                           ,@firmaAdi
                                           ,@email
                                           ,@telefon) select SCOPE_IDENTITY()";

                // buffered: false makes Dapper stream rows instead of first filling a list.
                // FirstOrDefault reads the single identity row and ends the enumeration.
                var tek = con.Query<int>(q, new { adSoyad, firmaAdi, email, telefon }, buffered: false).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                // The failure is logged with this method's name, and 0 is returned as in the other
                // methods.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region FisTemps
        /// <summary>
        /// Inserts one frFisTemps row and returns its identity. An entity that already has a
        /// positive Id is handed back without any database call, so this method never changes an
        /// existing row in the table.
        /// </summary>
        public static int FisTemps(SqlConnection con, frFisTemps t)
        {
            try
            {
                // A positive Id counts as already saved; it is not updated and not checked against
                // the table.
                if (t.Id > 0)
                {
                    // This returns the caller's own Id unchanged, with no round trip.
                    return t.Id;
                }
                else
                {
                    // SilinmeTarihi is the only column filled by GETDATE(), and it follows
                    // SiparisTarihi ({7}). From that column on, the placeholders are one behind
                    // the columns, so {8} fills GarsonAdi and {18} fills PcKullanici: nineteen
                    // arguments for twenty columns. Fiyat and Miktar pass through Format.Dec, the
                    // flags Ikram, Iptal and Yazdirildi through Format.Bit, and FisId and FisNo go
                    // in as they are.
                    var q = @"INSERT INTO [dbo].[frFisTemps]
                                                   ([FisId]
                                                   ,[FisNo]
                                                   ,[Fiyat]
                                                   ,[UrunAdi]
                                                   ,[Birim]
                                                   ,[Miktar]
                                                   ,[SalonMasa]
                                                   ,[SiparisTarihi]
                                                   ,[SilinmeTarihi]
                                                   ,[GarsonAdi]
                                                   ,[SilenKasiyer]
                                                   ,[Aciklama]
                                                   ,[Ikram]
                                                   ,[Iptal]
                                                   ,[Yazdirildi]
                                                   ,[CariAdi]
                                                   ,[Tipi]
                                                   ,[PcAdi]
                                                   ,[LocalIp]
                                                   ,[PcKullanici])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}
                                                   ,GETDATE()
                                                   ,{8}
                                                   ,{9}
                                                   ,{10}
                                                   ,{11}
                                                   ,{12}
                                                   ,{13}
                                                   ,{14}
                                                   ,{15}
                                                   ,{16}
                                                   ,{17}
                                                   ,{18}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.FisId, t.FisNo, Format.Dec(t.Fiyat), Format.Str(t.UrunAdi), Format.Str(t.Birim), Format.Dec(t.Miktar), Format.Str(t.SalonMasa), Format.Trh(t.SiparisTarihi), Format.Str(t.GarsonAdi), Format.Str(t.SilenKasiyer), Format.Str(t.Aciklama), Format.Bit(t.Ikram), Format.Bit(t.Iptal), Format.Bit(t.Yazdirildi), Format.Str(t.CariAdi), Format.Str(t.Tipi), Format.Str(t.PcAdi), Format.Str(t.LocalIp), Format.Str(t.PcKullanici));

                    // The identity created by this insert is the result. A caller that keeps it in
                    // t.Id turns any later call into a no-op that just returns that Id.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // Any exception while building or running the insert ends up here and becomes 0.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region QRSiparis
        /// <summary>
        /// Saves one frQrSiparis row for MasaId and UrunId. A positive Id updates every column, the
        /// flags and OnayTarih included. Otherwise a row is inserted with both flags at 0 and its
        /// identity is returned; 0 is returned on any exception.
        /// </summary>
        public static int QRSiparis(SqlConnection con, frQRSiparis t)
        {
            try
            {
                // The branch depends only on the Id; neither flag value affects which statement
                // runs.
                if (t.Id > 0)
                {
                    // The update is the only path that writes OnayTarih. It also rewrites Tarih
                    // from t, so a caller changing Onaylandi must send back the original Tarih or
                    // that column changes too. Miktar goes to Frmt without a Format helper.
                    var q = @"UPDATE [dbo].[frQrSiparis]
                                               SET [MasaId] = {0}
                                                  ,[UrunId] = {1}
                                                  ,[Aciklama] = {2}
                                                  ,[Miktar] = {3}
                                                  ,[Onaylandi] = {4}
                                                  ,[Vazgecildi] = {5}
                                                  ,[Tarih] = {6}
                                                  ,[OnayTarih] = {7}
                                 WHERE Id = {8}".Frmt(t.MasaId, t.UrunId, Format.Str(t.Aciklama), t.Miktar, Format.Bit(t.Onaylandi), Format.Bit(t.Vazgecildi), Format.Trh(t.Tarih), Format.Trh(t.OnayTarih), t.Id);

                    // Whether the Id matched a row is not checked before t.Id is returned.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Onaylandi and Vazgecildi are fixed at 0 for a new row whatever t holds.
                    // OnayTarih is not listed, so it takes whatever the table gives an unlisted
                    // column. Five arguments fill {0} to {4}, and Tarih is the last of them.
                    var q = @"INSERT INTO [dbo].[frQrSiparis]
                                                   ([MasaId]
                                                   ,[UrunId]
                                                   ,[Aciklama]
                                                   ,[Miktar]
                                                   ,[Onaylandi]
                                                   ,[Vazgecildi]
                                                   ,[Tarih])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,0
                                                   ,0
                                                   ,{4}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.MasaId, t.UrunId, Format.Str(t.Aciklama), t.Miktar, Format.Trh(t.Tarih));
                    // The inserted row's identity becomes the return value.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region OmniSatis
        /// <summary>
        /// Saves one frOmniSatis row joining FisNo to document_number, long_id,
        /// shift_document_number and short_id. A positive Id updates the row; otherwise a row is
        /// inserted and its identity returned, and 0 is returned on failure.
        /// </summary>
        public static int OmniSatis(SqlConnection con, frOmniSatis t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Only long_id and short_id pass through Format.Str. FisNo, document_number
                    // and shift_document_number go into the text as they are, so changing the type
                    // of any of these fields changes what lands in the SQL.
                    var q = @"UPDATE [dbo].[frOmniSatis]
                                               SET [FisNo] = {0}
                                                  ,[document_number] = {1}
                                                  ,[long_id] = {2}
                                                  ,[shift_document_number] = {3}
                                                  ,[short_id] = {4}
                                 WHERE Id = {5}".Frmt(t.FisNo, t.document_number, Format.Str(t.long_id), t.shift_document_number, Format.Str(t.short_id), t.Id);

                    // The update's row count is not used; t.Id is returned regardless.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert takes the same five values in the same order as the update, {0}
                    // to {4}.
                    var q = @"INSERT INTO [dbo].[frOmniSatis]
                                                   ([FisNo]
                                                   ,[document_number]
                                                   ,[long_id]
                                                   ,[shift_document_number]
                                                   ,[short_id])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.FisNo, t.document_number, Format.Str(t.long_id), t.shift_document_number, Format.Str(t.short_id));
                    // The new identity is read from the SELECT that follows the INSERT in the same
                    // batch.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region DepoTransfer
        /// <summary>
        /// Saves one frDepoTransfer row holding SubeId, KaynakDepoId, HedefDepoId, Tarih,
        /// KullaniciId, UrunId and Miktar. A positive Id updates the row; otherwise a row is
        /// inserted and its identity returned, and 0 is returned after an exception.
        /// </summary>
        public static int DepoTransfer(SqlConnection con, frDepoTransfer t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // All seven data columns are rewritten from t. Tarih goes through Format.Trh
                    // and Miktar through Format.Dec, and {7} is the Id in the WHERE clause.
                    var q = @"UPDATE [dbo].[frDepoTransfer]
                                               SET [SubeId] = {0}
                                                  ,[KaynakDepoId] = {1}
                                                  ,[HedefDepoId] = {2}
                                                  ,[Tarih] = {3}
                                                  ,[KullaniciId] = {4}
                                                  ,[UrunId] = {5}
                                                  ,[Miktar] = {6}
                                 WHERE Id = {7}".Frmt(t.SubeId, t.KaynakDepoId, t.HedefDepoId, Format.Trh(t.Tarih), t.KullaniciId, t.UrunId, Format.Dec(t.Miktar), t.Id);

                    // A transfer row that no longer exists is not reported; t.Id comes back as
                    // though it had been saved.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Unlike several inserts here, Tarih is taken from t and not from GETDATE(),
                    // so the caller decides the stored time. Seven arguments fill {0} to {6} in
                    // column order.
                    var q = @"INSERT INTO [dbo].[frDepoTransfer]
                                                   ([SubeId]
                                                   ,[KaynakDepoId]
                                                   ,[HedefDepoId]
                                                   ,[Tarih]
                                                   ,[KullaniciId]
                                                   ,[UrunId]
                                                   ,[Miktar])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.SubeId, t.KaynakDepoId, t.HedefDepoId, Format.Trh(t.Tarih), t.KullaniciId, t.UrunId, Format.Dec(t.Miktar));
                    // SCOPE_IDENTITY() in the same batch returns this insert's identity, which is
                    // read as an int.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region OtelBonus
        /// <summary>
        /// Saves one frOtelBonus row. A positive Id updates all eleven data columns from t;
        /// otherwise a new active, unapproved row is inserted and its identity returned, and 0 is
        /// returned on any exception.
        /// </summary>
        public static int OtelBonus(SqlConnection con, frOtelBonus t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // This is the only path that writes Onaylandi, OnayTarih and GarsonId from the
                    // entity. Miktar, OdaId, UrunId, GarsonId, MasaId and FisNo go into the text
                    // without a Format helper, and {11} is the Id.
                    var q = @"UPDATE [dbo].[frOtelBonus]
                                               SET [Aktif] = {0}
                                                  ,[SubeId] = {1}
                                                  ,[KonakTarih] = {2}
                                                  ,[Miktar] = {3}
                                                  ,[OdaId] = {4}
                                                  ,[UrunId] = {5}
                                                  ,[Onaylandi] = {6}
                                                  ,[OnayTarih] = {7}
                                                  ,[GarsonId] = {8}
                                                  ,[MasaId] = {9}
                                                  ,[FisNo] = {10}
                                 WHERE Id = {11}".Frmt(Format.Bit(t.Aktif), t.SubeId, Format.Trh(t.KonakTarih), t.Miktar, t.OdaId, t.UrunId, Format.Bit(t.Onaylandi), Format.Trh(t.OnayTarih), t.GarsonId, t.MasaId, t.FisNo, t.Id);

                    // The affected-row count is dropped, so the return value does not confirm that
                    // a row matched.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // A new row gets fixed values Aktif = 1, Onaylandi = 0, OnayTarih = NULL and
                    // GarsonId = 0, ignoring those fields of t. The other seven columns take {0}
                    // to {6} in order: SubeId, KonakTarih, Miktar, OdaId, UrunId, MasaId and
                    // FisNo.
                    var q = @"INSERT INTO [dbo].[frOtelBonus]
                                                   ([Aktif]
                                                   ,[SubeId]
                                                   ,[KonakTarih]
                                                   ,[Miktar]
                                                   ,[OdaId]
                                                   ,[UrunId]
                                                   ,[Onaylandi]
                                                   ,[OnayTarih]
                                                   ,[GarsonId]
                                                   ,[MasaId]
                                                   ,[FisNo])
                                             VALUES
                                                   (1
                                                   ,{0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,0
                                                   ,NULL
                                                   ,0
                                                   ,{5}
                                                   ,{6}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.SubeId, Format.Trh(t.KonakTarih), t.Miktar, t.OdaId, t.UrunId, t.MasaId, t.FisNo);
                    // The returned identity is what a later update call needs in t.Id to reach the
                    // row.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region FisIlave
        /// <summary>
        /// Saves one frFisIlave row. A positive Id updates all eight data columns, Gon included;
        /// otherwise a row is inserted with Gon at 0 and its identity returned, and 0 is returned
        /// after any exception.
        /// </summary>
        public static int FisIlave(SqlConnection con, frFisIlave t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Fiyat passes through Format.Dec and Gon through Format.Bit. FisId, FisNo,
                    // UrunId, IlaveId, SubeId and Verilen go into the text as they are, and {8} is
                    // the Id.
                    var q = @"UPDATE [dbo].[frFisIlave]
                                               SET [FisId] = {0}
                                                  ,[FisNo] = {1}
                                                  ,[UrunId] = {2}
                                                  ,[Fiyat] = {3}
                                                  ,[IlaveId] = {4}
                                                  ,[SubeId] = {5}
                                                  ,[Gon] = {6}
                                                  ,[Verilen] = {7}
                                 WHERE Id = {8}".Frmt(t.FisId, t.FisNo, t.UrunId, Format.Dec(t.Fiyat), t.IlaveId, t.SubeId, Format.Bit(t.Gon), t.Verilen, t.Id);

                    // There is no check that the update touched a row.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Gon is the literal 0 on insert, so t.Gon is read only by the update. Because
                    // of that fixed column, Verilen is {6} even though it is the eighth column.
                    var q = @"INSERT INTO [dbo].[frFisIlave]
                                                       ([FisId]
                                                       ,[FisNo]
                                                       ,[UrunId]
                                                       ,[Fiyat]
                                                       ,[IlaveId]
                                                       ,[SubeId]
                                                       ,[Gon]
                                                       ,[Verilen])
                                                 VALUES
                                                       ({0}
                                                       ,{1}
                                                       ,{2}
                                                       ,{3}
                                                       ,{4}
                                                       ,{5}
                                                       ,0
                                                       ,{6}
                                                       ) SELECT SCOPE_IDENTITY()".Frmt(t.FisId, t.FisNo, t.UrunId, Format.Dec(t.Fiyat), t.IlaveId, t.SubeId, t.Verilen);
                    // The identity comes back from the SELECT in the same batch and is returned as
                    // an int.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region FisKuver
        /// <summary>
        /// Saves one frFisKuver row with SubeId, FisNo, Kuver and BolgeNo, updating by positive Id
        /// or inserting and returning the identity, with 0 after an exception.
        /// </summary>
        public static int FisKuver(SqlConnection con, frFisKuver t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // None of the four values passes through a Format helper; all reach Frmt as
                    // they are, and {4} is the Id.
                    var q = @"UPDATE [dbo].[frFisKuver]
                                               SET [SubeId] = {0}
                                                  ,[FisNo] = {1}
                                                  ,[Kuver] = {2}
                                                  ,[BolgeNo] = {3}
                                 WHERE Id = {4}".Frmt(t.SubeId, t.FisNo, t.Kuver, t.BolgeNo, t.Id);

                    // The update result is not checked before t.Id is returned.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert carries the same four values in the same order, {0} to {3}, and
                    // sets no other column.
                    var q = @"INSERT INTO [dbo].[frFisKuver]
                                                   ([SubeId]
                                                   ,[FisNo]
                                                   ,[Kuver]
                                                   ,[BolgeNo])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.SubeId, t.FisNo, t.Kuver, t.BolgeNo);
                    // FirstOrDefault reads the single identity row and returns 0 if the batch
                    // yields none.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region Rezervasyon
        /// <summary>
        /// Saves one frRezervasyon row. A positive Id rewrites fifteen columns from t; otherwise a
        /// new active row is inserted with its creation time set by the server and its identity
        /// returned. 0 is returned on failure.
        /// </summary>
        public static int Rezervasyon(SqlConnection con, frRezervasyon t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // GirisTarihi, GirisSaati, CikisTarihi and CikisSaati pass through Format.Str,
                    // not Format.Trh, so they are written as text values and not as dates.
                    // OlusturmaTarihi is not in the SET list, so the creation time from the insert
                    // survives every update. {15} is the Id.
                    var q = @"UPDATE [dbo].[frRezervasyon]
                                               SET [MasaId] = {0}
                                                  ,[Tarih] = {1}
                                                  ,[AdSoyad] = {2}
                                                  ,[Telefon] = {3}
                                                  ,[Aciklama] = {4}
                                                  ,[KullaniciId] = {5}
                                                  ,[Aktif] = {6}
                                                  ,[GirisTarihi] = {7}
                                                  ,[GirisSaati] = {8}
                                                  ,[CikisTarihi] = {9}
                                                  ,[CikisSaati] = {10}
                                                  ,[Kat] = {11}
                                                  ,[Oda] = {12}
                                                  ,[Seziya] = {13}
                                                  ,[Pin] = {14}
                                 WHERE Id = {15}".Frmt(t.MasaId, Format.Trh(t.Tarih), Format.Str(t.AdSoyad), Format.Str(t.Telefon), Format.Str(t.Aciklama), t.KullaniciId, Format.Bit(t.Aktif), Format.Str(t.GirisTarihi), Format.Str(t.GirisSaati), Format.Str(t.CikisTarihi), Format.Str(t.CikisSaati), Format.Str(t.Kat), Format.Str(t.Oda), Format.Str(t.Seziya), Format.Str(t.Pin), t.Id);

                    // The row count is ignored, so an Id of a removed row still returns t.Id.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // OlusturmaTarihi comes from GETDATE() and Aktif is the literal 1, so the
                    // placeholders skip those two columns: {6} fills GirisTarihi and {13} fills
                    // Pin, fourteen arguments for sixteen columns. Tarih still comes from t
                    // through Format.Trh.
                    var q = @"INSERT INTO [dbo].[frRezervasyon]
                                                   ([MasaId]
                                                   ,[Tarih]
                                                   ,[AdSoyad]
                                                   ,[Telefon]
                                                   ,[Aciklama]
                                                   ,[KullaniciId]
                                                   ,[OlusturmaTarihi]
                                                   ,[Aktif]
                                                   ,[GirisTarihi]
                                                   ,[GirisSaati]
                                                   ,[CikisTarihi]
                                                   ,[CikisSaati]
                                                   ,[Kat]
                                                   ,[Oda]
                                                   ,[Seziya]
                                                   ,[Pin])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,GETDATE()
                                                   ,1
                                                   ,{6}
                                                   ,{7}
                                                   ,{8}
                                                   ,{9}
                                                   ,{10}
                                                   ,{11}
                                                   ,{12}
                                                   ,{13}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.MasaId, Format.Trh(t.Tarih), Format.Str(t.AdSoyad), Format.Str(t.Telefon), Format.Str(t.Aciklama), t.KullaniciId, Format.Str(t.GirisTarihi), Format.Str(t.GirisSaati), Format.Str(t.CikisTarihi), Format.Str(t.CikisSaati), Format.Str(t.Kat), Format.Str(t.Oda), Format.Str(t.Seziya), Format.Str(t.Pin));
                    // The new identity is returned; callers can store it back into t.Id so the
                    // next save updates instead of inserting.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZSilinenFisMobil
        /// <summary>
        /// Inserts one frZSilinenFisMobil row carrying Bas, Bit, FirmaId and the details of a
        /// receipt line, and returns its identity or 0. The method has no Id check and no update
        /// path, so each call adds a new row even for identical data.
        /// </summary>
        public static int ZSilinenFisMobil(SqlConnection con, frZSilinenFisMobil t)
        {
            try
            {
                // Twenty-three columns take {0} to {22} one to one, with no server-side GETDATE().
                // Unlike FisTemps, SilinmeTarihi here comes from t through Format.Trh. Bas, Bit,
                // SiparisTarihi and SilinmeTarihi use Format.Trh, Fiyat and Miktar use Format.Dec,
                // the three flags use Format.Bit, and FirmaId, FisId and FisNo go in as they are.
                var q = @"INSERT INTO [dbo].[frZSilinenFisMobil]
                                               ([Bas]
                                               ,[Bit]
                                               ,[FirmaId]
                                               ,[FisId]
                                               ,[FisNo]
                                               ,[Fiyat]
                                               ,[UrunAdi]
                                               ,[Miktar]
                                               ,[Birim]
                                               ,[SalonMasa]
                                               ,[SiparisTarihi]
                                               ,[SilinmeTarihi]
                                               ,[GarsonAdi]
                                               ,[SilenKasiyer]
                                               ,[Aciklama]
                                               ,[Ikram]
                                               ,[Iptal]
                                               ,[Yazdirildi]
                                               ,[CariAdi]
                                               ,[Tipi]
                                               ,[PcAdi]
                                               ,[LocalIp]
                                               ,[PcKullanici])
                                         VALUES
                                               ({0}
                                               ,{1}
                                               ,{2}
                                               ,{3}
                                               ,{4}
                                               ,{5}
                                               ,{6}
                                               ,{7}
                                               ,{8}
                                               ,{9}
                                               ,{10}
                                               ,{11}
                                               ,{12}
                                               ,{13}
                                               ,{14}
                                               ,{15}
                                               ,{16}
                                               ,{17}
                                               ,{18}
                                               ,{19}
                                               ,{20}
                                               ,{21}
                                               ,{22}
                                               ) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, t.FisId, t.FisNo, Format.Dec(t.Fiyat), Format.Str(t.UrunAdi), Format.Dec(t.Miktar), Format.Str(t.Birim), Format.Str(t.SalonMasa), Format.Trh(t.SiparisTarihi), Format.Trh(t.SilinmeTarihi), Format.Str(t.GarsonAdi), Format.Str(t.SilenKasiyer), Format.Str(t.Aciklama), Format.Bit(t.Ikram), Format.Bit(t.Iptal), Format.Bit(t.Yazdirildi), Format.Str(t.CariAdi), Format.Str(t.Tipi), Format.Str(t.PcAdi), Format.Str(t.LocalIp), Format.Str(t.PcKullanici));

                // The identity of the row just inserted is read from the SELECT that follows in
                // the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region BktsGelenBildirim
        /// <summary>
        /// Saves one frBktsGelenBildirim row by mixing two mechanisms. Tarih is formatted into the
        /// SQL text as a quoted yyyy-MM-dd string, and every other column is bound as a Dapper
        /// parameter from the properties of t. A positive Id updates; otherwise the method inserts
        /// and returns the identity, and it returns 0 after an exception.
        /// </summary>
        public static int BktsGelenBildirim(SqlConnection con, frBktsGelenBildirim t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // The yyyy-MM-dd format drops the time of day, so a Tarih of 14:30 on some day
                    // is stored as that day with no time. The quotes around {0} are in the
                    // template itself. The @ names must match property names of t, and @Id in the
                    // WHERE clause is read from t.Id.
                    var q = @"UPDATE frBktsGelenBildirim
		                           SET [BaslikId] = @BaslikId
			                          ,[IslemiYapanGln] = @IslemiYapanGln
			                          ,[AliciGln] = @AliciGln
			                          ,[DokumanNo] = @DokumanNo
			                          ,[Tarih] = '{0}'
			                          ,[BaslikDurumu] = @BaslikDurumu
			                          ,[IslemTuru] = @IslemTuru
			                          ,[UrunSayisi] = @UrunSayisi
			                          ,[GonderenFirma] = @GonderenFirma
                                 WHERE Id = @Id".Frmt(t.Tarih.ToString("yyyy-MM-dd"));

                    // Passing t as the parameter object lets Dapper supply each @ value from the
                    // property of the same name.
                    con.Execute(q, t);
                    return t.Id;
                }
                else
                {
                    // The insert uses the same split: Tarih spliced in as a quoted date string and
                    // the other eight columns bound as parameters. A renamed property on the
                    // entity leaves its @ name undeclared and the command fails.
                    var q = @"INSERT INTO frBktsGelenBildirim
		                       ([BaslikId]
		                       ,[IslemiYapanGln]
		                       ,[AliciGln]
		                       ,[DokumanNo]
		                       ,[Tarih]
		                       ,[BaslikDurumu]
		                       ,[IslemTuru]
		                       ,[UrunSayisi]
		                       ,[GonderenFirma])
	                     VALUES
		                       (@BaslikId
		                       ,@IslemiYapanGln
		                       ,@AliciGln
		                       ,@DokumanNo
		                       ,'{0}'
		                       ,@BaslikDurumu
		                       ,@IslemTuru
		                       ,@UrunSayisi
		                       ,@GonderenFirma) SELECT SCOPE_IDENTITY()".Frmt(t.Tarih.ToString("yyyy-MM-dd"));
                    // t serves both as the parameter source and as the source of the formatted
                    // date. The trailing SELECT returns the new identity.
                    var tek = con.Query<int>(q, t).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region Lisans
        /// <summary>
        /// Inserts one frLisans row with KullaniciId, the server time, GelenLic, VerilenLic, SKT
        /// and Aciklama, and returns the new identity. There is no update branch, so every call
        /// adds a row.
        /// </summary>
        public static int Lisans(SqlConnection con, frLisans t)
        {
            try
            {
                // SKT is written as a quoted yyyy-MM-dd string, so any time of day in t.SKT is
                // dropped. The quotes around {3} come from the template, while GelenLic,
                // VerilenLic and Aciklama pass through Format.Str.
                var q = @"INSERT INTO [dbo].[frLisans]
                                               ([KullaniciId]
                                               ,[Tarih]
                                               ,[GelenLic]
                                               ,[VerilenLic]
                                               ,[SKT]
                                               ,[Aciklama])
                                         VALUES
                                               ({0}
                                               ,GETDATE()
                                               ,{1}
                                               ,{2}
                                               ,'{3}'
                                               ,{4}) SELECT SCOPE_IDENTITY()".Frmt(t.KullaniciId, Format.Str(t.GelenLic), Format.Str(t.VerilenLic), t.SKT.ToString("yyyy-MM-dd"), Format.Str(t.Aciklama));

                // The identity is read as an int from the SELECT in the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                // The exception variable is never used: nothing is logged and the failure is
                // visible only as the 0 result.
                return 0;
            }
        }
        #endregion

        #region ListCariMobil
        /// <summary>
        /// Inserts one frListCariMobil row with FirmaId, CariAdi, CariId, three balance values,
        /// SubeId and Tip, and returns the new identity or 0. Insert only, so calling it again with
        /// the same values adds a second row.
        /// </summary>
        public static int ListCariMobil(SqlConnection con, frListCariMobil t)
        {
            try
            {
                // Bakiye, BorcBakiye and AlacakBakiye pass through Format.Dec, CariAdi and Tip
                // through Format.Str, and FirmaId, CariId and SubeId go in as they are; eight
                // arguments fill {0} to {7}.
                var q = @"INSERT INTO [dbo].[frListCariMobil]
                                                   ([FirmaId]
                                                   ,[CariAdi]
                                                   ,[CariId]
                                                   ,[Bakiye]
                                                   ,[BorcBakiye]
                                                   ,[AlacakBakiye]
                                                   ,[SubeId]
                                                   ,[Tip])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Str(t.CariAdi), t.CariId, Format.Dec(t.Bakiye), Format.Dec(t.BorcBakiye), Format.Dec(t.AlacakBakiye), t.SubeId, Format.Str(t.Tip));

                // FirstOrDefault returns the identity, or 0 if the batch returns no row.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ListKasaMobil
        /// <summary>
        /// Inserts one frListKasaMobil row from thirteen fields of t and returns its identity, or 0
        /// after an exception. No Id check is made, so every call adds a row.
        /// </summary>
        public static int ListKasaMobil(SqlConnection con, frListKasaMobil t)
        {
            try
            {
                // Thirteen columns take {0} to {12} in order. Tarih uses Format.Trh and Tutar
                // Format.Dec, while TutarString, Saat, icon and renk are all text through
                // Format.Str. Sira is the only value besides FirmaId that goes in as it is.
                var q = @"INSERT INTO [dbo].[frListKasaMobil]
                                               ([FirmaId]
                                               ,[Tarih]
                                               ,[Kaynak]
                                               ,[Hedef]
                                               ,[Tutar]
                                               ,[GGTip]
                                               ,[Aciklama]
                                               ,[ParaTipi]
                                               ,[TutarString]
                                               ,[Sira]
                                               ,[Saat]
                                               ,[icon]
                                               ,[renk])
                                         VALUES
                                               ({0}
                                               ,{1}
                                               ,{2}
                                               ,{3}
                                               ,{4}
                                               ,{5}
                                               ,{6}
                                               ,{7}
                                               ,{8}
                                               ,{9}
                                               ,{10}
                                               ,{11}
                                               ,{12}
                                               ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Trh(t.Tarih), Format.Str(t.Kaynak), Format.Str(t.Hedef), Format.Dec(t.Tutar), Format.Str(t.GGTip), Format.Str(t.Aciklama), Format.Str(t.ParaTipi), Format.Str(t.TutarString), t.Sira, Format.Str(t.Saat), Format.Str(t.icon), Format.Str(t.renk));

                // The new identity from SCOPE_IDENTITY() is the result.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ListVarliklar
        /// <summary>
        /// Inserts one frListVarliklar row and returns its identity or 0. Like the other List
        /// inserts, it has no update path.
        /// </summary>
        public static int ListVarliklar(SqlConnection con, frListVarliklar t)
        {
            try
            {
                // Only Bakiye goes through Format.Dec. Yuzde, BakiyeStr and YuzdeStr all pass
                // through Format.Str, so Yuzde is written as text here. FirmaId and Sira go in as
                // they are, eight values for {0} to {7}.
                var q = @"INSERT INTO [dbo].[frListVarliklar]
                                                   ([FirmaId]
                                                   ,[Sira]
                                                   ,[icon]
                                                   ,[Ad]
                                                   ,[BakiyeStr]
                                                   ,[Yuzde]
                                                   ,[YuzdeStr]
                                                   ,[Bakiye])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, t.Sira, Format.Str(t.icon), Format.Str(t.Ad), Format.Str(t.BakiyeStr), Format.Str(t.Yuzde), Format.Str(t.YuzdeStr), Format.Dec(t.Bakiye));

                // The identity of the inserted row is read back in the same round trip.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region BktsGelenBildirimDetay
        /// <summary>
        /// Saves one frBktsGelenBildirimDetay row. UretimTarihi and SKT are formatted into the text
        /// as quoted yyyy-MM-dd strings, and the other columns are bound from t as Dapper
        /// parameters. A positive Id updates; otherwise the method inserts and returns the
        /// identity, and it returns 0 on failure.
        /// </summary>
        public static int BktsGelenBildirimDetay(SqlConnection con, frBktsGelenBildirimDetay t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // {0} receives UretimTarihi and {1} SKT, both without a time of day. @Id in
                    // the WHERE clause and the eleven other @ names are read from t by Dapper, so
                    // they must match its property names exactly.
                    var q = @"UPDATE frBktsGelenBildirimDetay
		                           SET [GelenBildirimId] = @GelenBildirimId
			                          ,[DetayId] = @DetayId
			                          ,[UrunKarekod] = @UrunKarekod
			                          ,[UrunGtin] = @UrunGtin
			                          ,[PartiNo] = @PartiNo
			                          ,[SeriNo] = @SeriNo
			                          ,[UretimTarihi] = '{0}'
			                          ,[SKT] = '{1}'
			                          ,[SonIslemTuru] = @SonIslemTuru
			                          ,[PaletNo] = @PaletNo
			                          ,[KoliNo] = @KoliNo
			                          ,[Durum] = @Durum
                                      ,[UrunId] = @UrunId
                                 WHERE Id = @Id".Frmt(t.UretimTarihi.ToString("yyyy-MM-dd"), t.SKT.ToString("yyyy-MM-dd"));

                    // t is passed as the parameter object, and Dapper fills each @ name from the
                    // property of the same name.
                    con.Execute(q, t);
                    return t.Id;
                }
                else
                {
                    // The insert keeps the same split and order, with the two dates spliced in as
                    // {0} and {1} between @SeriNo and @SonIslemTuru.
                    var q = @"INSERT INTO frBktsGelenBildirimDetay
                                       ([GelenBildirimId]
                                       ,[DetayId]
                                       ,[UrunKarekod]
                                       ,[UrunGtin]
                                       ,[PartiNo]
                                       ,[SeriNo]
                                       ,[UretimTarihi]
                                       ,[SKT]
                                       ,[SonIslemTuru]
                                       ,[PaletNo]
                                       ,[KoliNo]
                                       ,[Durum]
                                       ,[UrunId])
		                            VALUES
                                       (@GelenBildirimId
                                       ,@DetayId
                                       ,@UrunKarekod
                                       ,@UrunGtin
                                       ,@PartiNo
                                       ,@SeriNo
                                       ,'{0}'
                                       ,'{1}'
                                       ,@SonIslemTuru
                                       ,@PaletNo
                                       ,@KoliNo
                                       ,@Durum
                                       ,@UrunId) SELECT SCOPE_IDENTITY()".Frmt(t.UretimTarihi.ToString("yyyy-MM-dd"), t.SKT.ToString("yyyy-MM-dd"));
                    // The trailing SELECT returns the new row's identity, and FirstOrDefault turns
                    // no row into 0.
                    var tek = con.Query<int>(q, t).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region SubeKodsuz
        /// <summary>
        /// Deletes, updates or inserts frSubeKodsuzList rows, depending on sil and t.Id. The return
        /// value means different things by branch: the number of rows deleted, the existing Id
        /// after an update, or the new identity after an insert. It is 0 on failure.
        /// </summary>
        public static int SubeKodsuz(SqlConnection con, frSubeKodsuzList t, bool sil)
        {
            try
            {
                // sil is checked before the Id, so with sil true the Id is ignored. The delete
                // removes every row whose UrunId and SubeId match, and may remove several rows or
                // none.
                if (sil)
                {
                    // The filter uses UrunId and SubeId only. For example, two matching rows are
                    // both deleted and the method returns 2; no match returns 0, the same value as
                    // a failure.
                    var q = @"delete from frSubeKodsuzList where UrunId = {0} and SubeId = {1}".Frmt(t.UrunId, t.SubeId);

                    var tek = con.Execute(q);
                    return tek;
                }
                else if (t.Id > 0)
                {
                    // Every column is bound from t as a Dapper parameter, and @Id is read from
                    // t.Id.
                    var q = @"UPDATE [dbo].[frSubeKodsuzList]
                                   SET [UrunId] = @UrunId
                                      ,[Tip] = @Tip
                                      ,[TipDetay] = @TipDetay
                                      ,[Kod] = @Kod
                                      ,[Ad] = @Ad
                                      ,[SubeId] = @SubeId
                                 WHERE Id = @Id";

                    // The update's row count is not returned; the caller gets t.Id even if no row
                    // matched.
                    con.Execute(q, t);
                    return t.Id;
                }
                else
                {
                    // The insert uses the same six @ names, so all of them must exist as
                    // properties of t.
                    var q = @"INSERT INTO [dbo].[frSubeKodsuzList]
                                       ([UrunId]
                                       ,[Tip]
                                       ,[TipDetay]
                                       ,[Kod]
                                       ,[Ad]
                                       ,[SubeId])
                                 VALUES
                                       (@UrunId
                                       ,@Tip
                                       ,@TipDetay
                                       ,@Kod
                                       ,@Ad
                                       ,@SubeId) SELECT SCOPE_IDENTITY()";
                    // This branch alone returns a new identity, read from the SELECT in the same
                    // batch.
                    var tek = con.Query<int>(q, t).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region BarkodBas
        /// <summary>
        /// Inserts one frBarkodBas row with UrunAdi, Fiyat and Barkod and returns its identity, or
        /// 0 after an exception. It has no update path.
        /// </summary>
        public static int BarkodBas(SqlConnection con, frBarkodBas t)
        {
            try
            {
                // Fiyat goes through Format.Str like the other two values, not through Format.Dec
                // or Format.Fyt as prices do elsewhere, so it is written as text.
                var q = @"INSERT INTO [dbo].[frBarkodBas]
                                   ([UrunAdi]
                                   ,[Fiyat]
                                   ,[Barkod])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.UrunAdi), Format.Str(t.Fiyat), Format.Str(t.Barkod));

                // FirstOrDefault yields the identity produced by this insert.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region SubeFiyat
        /// <summary>
        /// Saves one frSubeFiyat row holding a product's TezgahFiyat, MasaFiyat and PaketFiyat for
        /// a SubeId. A positive Id updates and returns the Id; otherwise the method inserts and
        /// returns the identity, and it returns 0 on failure.
        /// </summary>
        public static int SubeFiyat(SqlConnection con, frSubeFiyat t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // The three prices use Format.Fyt, not the Format.Dec used for amounts in most
                    // other methods. UrunId and SubeId go in as they are, and {5} is the Id.
                    var q = @"UPDATE [dbo].[frSubeFiyat]
                                   SET [UrunId] = {0}
                                      ,[TezgahFiyat] = {1}
                                      ,[MasaFiyat] = {2}
                                      ,[PaketFiyat] = {3}
                                      ,[SubeId] = {4}
                                 WHERE Id = {5}".Frmt(t.UrunId, Format.Fyt(t.TezgahFiyat), Format.Fyt(t.MasaFiyat), Format.Fyt(t.PaketFiyat),
  t.SubeId, t.Id);

                    // No check confirms that a row with this Id exists.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert takes the same five values, reordered so that UrunId comes first
                    // and SubeId last, {0} to {4}.
                    var q = @"INSERT INTO [dbo].[frSubeFiyat]
                                       ([UrunId]
                                       ,[TezgahFiyat]
                                       ,[MasaFiyat]
                                       ,[PaketFiyat]
                                       ,[SubeId])
                                 VALUES
                                       ({0}
                                       ,{1}
                                       ,{2}
                                       ,{3}
                                       ,{4}) SELECT SCOPE_IDENTITY()".Frmt(t.UrunId, Format.Fyt(t.TezgahFiyat), Format.Fyt(t.MasaFiyat), Format.Fyt(t.PaketFiyat), t.SubeId);
                    // The new identity is read as an int and returned.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region GonderimSaat
        /// <summary>
        /// Saves one frGonderimSaat row with a GonderimSaat text, Aktif and SubeId. A positive Id
        /// updates; otherwise the method inserts an active row and returns its identity, and it
        /// returns 0 on failure.
        /// </summary>
        public static int GonderimSaat(SqlConnection con, frGonderimSaat t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // GonderimSaat passes through Format.Str and so is written as text, not as a
                    // time. Aktif uses Format.Bit, and {3} is the Id.
                    var q = @"UPDATE [dbo].[frGonderimSaat]
                                           SET [GonderimSaat] = {0}
                                              ,[Aktif] = {1}
                                              ,[SubeId] = {2}
                                 WHERE Id = {3}".Frmt(Format.Str(t.GonderimSaat), Format.Bit(t.Aktif), t.SubeId, t.Id);

                    // t.Id is returned whether or not the update matched a row.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Aktif is fixed at 1 for a new row and t.Aktif is ignored, so only {0}
                    // GonderimSaat and {1} SubeId come from t.
                    var q = @"INSERT INTO [dbo].[frGonderimSaat]
                                                   ([GonderimSaat]
                                                   ,[Aktif]
                                                   ,[SubeId])
                                             VALUES
                                                   ({0}
                                                   ,1
                                                   ,{1}) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.GonderimSaat), t.SubeId);
                    // The identity from the same batch is returned to the caller.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region Gorev
        /// <summary>
        /// Saves one frGorev row. A positive Id rewrites all eight data columns, YapilisTarihi
        /// included; otherwise the method inserts a row with YapilisTarihi left NULL and returns
        /// the identity. It returns 0 on failure.
        /// </summary>
        public static int Gorev(SqlConnection con, frGorev t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Yapildi and Surekli use Format.Bit, Tarih and YapilisTarihi use Format.Trh,
                    // and FirmaId goes in as it is. The update is the only place that writes
                    // YapilisTarihi, so marking Yapildi without also setting that field leaves it
                    // as t holds it.
                    var q = @"UPDATE [dbo].[frGorev]
                                               SET [Yapildi] = {0}
                                                  ,[Tarih] = {1}
                                                  ,[YapilisTarihi] = {2}
                                                  ,[Tip] = {3}
                                                  ,[Aciklama] = {4}
                                                  ,[Surekli] = {5}
                                                  ,[FirmaId] = {6}
                                                  ,[DataAdi] = {7}
                                 WHERE Id = {8}".Frmt(Format.Bit(t.Yapildi), Format.Trh(t.Tarih), Format.Trh(t.YapilisTarihi), Format.Str(t.Tip), Format.Str(t.Aciklama), Format.Bit(t.Surekli), t.FirmaId,
           Format.Str(t.DataAdi), t.Id);

                    // The affected-row count is discarded.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // YapilisTarihi is the literal NULL, so after Tarih the placeholders fall one
                    // behind the columns: {2} is Tip and {6} is DataAdi, seven arguments for eight
                    // columns.
                    var q = @"INSERT INTO [dbo].[frGorev]
                                                   ([Yapildi]
                                                   ,[Tarih]
                                                   ,[YapilisTarihi]
                                                   ,[Tip]
                                                   ,[Aciklama]
                                                   ,[Surekli]
                                                   ,[FirmaId]
                                                   ,[DataAdi])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,NULL
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Bit(t.Yapildi), Format.Trh(t.Tarih), Format.Str(t.Tip), Format.Str(t.Aciklama), Format.Bit(t.Surekli), t.FirmaId,
                   Format.Str(t.DataAdi));
                    // The new row's identity is the return value.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region LogMobil
        /// <summary>
        /// Inserts one frLog row built from the fields of t and returns its identity, or 0 after an
        /// exception, which is itself passed to Log.Yzdb. It has no update path.
        /// </summary>
        public static int LogMobil(SqlConnection con, frLog t)
        {
            try
            {
                // Tarih comes from t through Format.Trh and not from GETDATE(), so the stored time
                // is the caller's. Kullanici, SubeId and FirmaId go in as they are, and the other
                // eight values pass through Format.Str or Format.Trh; eleven arguments fill {0} to
                // {10}.
                var q = @"INSERT INTO [dbo].[frLog]
                                               ([Detay]
                                               ,[Form]
                                               ,[Tarih]
                                               ,[Kullanici]
                                               ,[Islem]
                                               ,[Exc]
                                               ,[FirmaAdi]
                                               ,[LocalIp]
                                               ,[SubeId]
                                               ,[SubeAdi]
                                               ,[FirmaId])
                                         VALUES
                                               ({0}
                                               ,{1}
                                               ,{2}
                                               ,{3}
                                               ,{4}
                                               ,{5}
                                               ,{6}
                                               ,{7}
                                               ,{8}
                                               ,{9}
                                               ,{10}) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.Detay), Format.Str(t.Form), Format.Trh(t.Tarih), t.Kullanici, Format.Str(t.Islem), Format.Str(t.Exc), Format.Str(t.FirmaAdi), Format.Str(t.LocalIp), t.SubeId,
                   Format.Str(t.SubeAdi), t.FirmaId);

                // FirstOrDefault returns the identity read from the SELECT in the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region AzMasa
        /// <summary>
        /// Saves one azMasa row with FirmaId, Masa, Salon and EpId. A positive Id updates;
        /// otherwise the method inserts and returns the identity. Errors go to Log.AzLog instead of
        /// Log.Yzdb.
        /// </summary>
        public static int AzMasa(SqlConnection con, azMasa t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Masa and Salon pass through Format.Str; FirmaId and EpId go in as they are,
                    // and {4} is the Id.
                    var q = @"UPDATE [dbo].[azMasa]
                                               SET [FirmaId] = {0}
                                                  ,[Masa] = {1}
                                                  ,[Salon] = {2}
                                                  ,[EpId] = {3}
                                 WHERE Id = {4}".Frmt(t.FirmaId, Format.Str(t.Masa), Format.Str(t.Salon), t.EpId, t.Id);

                    // No check confirms that a row was updated.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert uses the same four values in the same order, {0} to {3}.
                    var q = @"INSERT INTO [dbo].[azMasa]
                                                   ([FirmaId]
                                                   ,[Masa]
                                                   ,[Salon]
                                                   ,[EpId])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Str(t.Masa), Format.Str(t.Salon), t.EpId);
                    // The new identity is returned as an int.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // Log.AzLog receives the class and method names joined with " - " and the entity's
                // FirmaId. The catch reads t.FirmaId, so it relies on t being non-null.
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - " + MethodBase.GetCurrentMethod().Name, t.FirmaId);
                return 0;
            }
        }
        #endregion

        #region azUrun
        /// <summary>
        /// Saves one azUrun row with names and descriptions in several variants. A positive Id
        /// updates sixteen columns; otherwise the method inserts with fixed defaults for the image,
        /// dates, Opsiyon and SiraNo and returns the identity. It returns 0 on failure, after
        /// Log.AzLog.
        /// </summary>
        public static int AzUrun(SqlConnection con, azUrun t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Every text value, Fiyat and PisirmeZamani included, passes through
                    // Format.StrDil rather than Format.Str. KategoriId, FirmaId, SiraNo and EpId
                    // go in as they are, and {16} is the Id. Resim, Olusturma, SonGuncelleme and
                    // Opsiyon are not in the SET list and keep their inserted values.
                    var q = @"UPDATE [dbo].[azUrun]
                                               SET [UrunAdi] = {0}
                                                  ,[Fiyat] = {1}
                                                  ,[KategoriId] = {2}
                                                  ,[PisirmeZamani] = {3}
                                                  ,[Aciklama] = {4}
                                                  ,[FirmaId] = {5}
                                                  ,[UrunAdiEng] = {6}
                                                  ,[UrunAdiRus] = {7}
                                                  ,[AciklamaEng] = {8}
                                                  ,[AciklamaRus] = {9}
                                                  ,[SiraNo] = {10}
                                                  ,[UrunAdiAz] = {11}
                                                  ,[UrunAdiAr] = {12}
                                                  ,[AciklamaAz] = {13}
                                                  ,[AciklamaAr] = {14}
                                                  ,[EpId] = {15}
                                 WHERE Id = {16}".Frmt(Format.StrDil(t.UrunAdi), Format.StrDil(t.Fiyat), t.KategoriId, Format.StrDil(t.PisirmeZamani), Format.StrDil(t.Aciklama), t.FirmaId, Format.StrDil(t.UrunAdiEng), Format.StrDil(t.UrunAdiRus), Format.StrDil(t.AciklamaEng), Format.StrDil(t.AciklamaRus), t.SiraNo, Format.StrDil(t.UrunAdiAz), Format.StrDil(t.UrunAdiAr), Format.StrDil(t.AciklamaAz), Format.StrDil(t.AciklamaAr), t.EpId, t.Id);

                    // The update's row count is ignored before t.Id is returned.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Fixed values fill Resim ('NoImage.jpg'), Olusturma and SonGuncelleme
                    // (GETDATE()), Opsiyon (0) and SiraNo (99), so t.SiraNo is used only by the
                    // update. After Aciklama, {5} is FirmaId, and after the five fixed columns,
                    // {10} to {14} fill UrunAdiAz, UrunAdiAr, AciklamaAz, AciklamaAr and EpId:
                    // fifteen arguments for twenty columns.
                    var q = @"INSERT INTO [dbo].[azUrun]
                                                   ([UrunAdi]
                                                   ,[Fiyat]
                                                   ,[KategoriId]
                                                   ,[PisirmeZamani]
                                                   ,[Aciklama]
                                                   ,[Resim]
                                                   ,[FirmaId]
                                                   ,[UrunAdiEng]
                                                   ,[UrunAdiRus]
                                                   ,[AciklamaEng]
                                                   ,[AciklamaRus]
                                                   ,[Olusturma]
                                                   ,[SonGuncelleme]
                                                   ,[Opsiyon]
                                                   ,[SiraNo]
                                                   ,[UrunAdiAz]
                                                   ,[UrunAdiAr]
                                                   ,[AciklamaAz]
                                                   ,[AciklamaAr]
                                                   ,[EpId])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,'NoImage.jpg'
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}
                                                   ,{8}
                                                   ,{9}
                                                   ,GETDATE()
                                                   ,GETDATE()
                                                   ,0
                                                   ,99
                                                   ,{10}
                                                   ,{11}
                                                   ,{12}
                                                   ,{13}
                                                   ,{14}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.StrDil(t.UrunAdi), Format.StrDil(t.Fiyat), t.KategoriId, Format.StrDil(t.PisirmeZamani), Format.StrDil(t.Aciklama), t.FirmaId, Format.StrDil(t.UrunAdiEng), Format.StrDil(t.UrunAdiRus), Format.StrDil(t.AciklamaEng), Format.StrDil(t.AciklamaRus), Format.StrDil(t.UrunAdiAz), Format.StrDil(t.UrunAdiAr), Format.StrDil(t.AciklamaAz), Format.StrDil(t.AciklamaAr), t.EpId);
                    // The identity produced by this insert becomes the result.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // FirmaId from t is passed to Log.AzLog with the joined class and method names.
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - " + MethodBase.GetCurrentMethod().Name, t.FirmaId);
                return 0;
            }
        }
        #endregion

        #region AzKategori
        /// <summary>
        /// Saves one azKategori row. A positive Id updates eight columns; otherwise the method
        /// inserts with a fixed image name and server-stamped dates and returns the identity. It
        /// returns 0 on failure, after Log.AzLog.
        /// </summary>
        public static int AzKategori(SqlConnection con, azKategori t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // The name variants pass through Format.StrDil, while FirmaId, SiraNo and EpId
                    // go in as they are. Resim, Olusturma and SonGuncelleme are left untouched by
                    // the update, so SonGuncelleme does not move when a row is edited here.
                    var q = @"UPDATE [dbo].[azKategori]
                                               SET [Kategori] = {0}
                                                  ,[FirmaId] = {1}
                                                  ,[KategoriEng] = {2}
                                                  ,[KategoriRus] = {3}
                                                  ,[SiraNo] = {4}
                                                  ,[KategoriAz] = {5}
                                                  ,[KategoriAr] = {6}
                                                  ,[EpId] = {7}
                                 WHERE Id = {8}".Frmt(Format.StrDil(t.Kategori), t.FirmaId, Format.StrDil(t.KategoriEng), Format.StrDil(t.KategoriRus), t.SiraNo, Format.StrDil(t.KategoriAz), Format.StrDil(t.KategoriAr), t.EpId, t.Id);

                    // t.Id is returned without checking the row count.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // Resim is 'NoImage.jpg', and Olusturma and SonGuncelleme come from GETDATE().
                    // Unlike AzUrun, SiraNo is taken from t as {4}. The eight arguments {0} to {7}
                    // fill the eleven columns around those three fixed ones.
                    var q = @"INSERT INTO [dbo].[azKategori]
                                                   ([Kategori]
                                                   ,[Resim]
                                                   ,[FirmaId]
                                                   ,[KategoriEng]
                                                   ,[KategoriRus]
                                                   ,[SiraNo]
                                                   ,[Olusturma]
                                                   ,[SonGuncelleme]
                                                   ,[KategoriAz]
                                                   ,[KategoriAr]
                                                   ,[EpId])
                                             VALUES
                                                   ({0}
                                                   ,'NoImage.jpg'
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,GETDATE()
                                                   ,GETDATE()
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.StrDil(t.Kategori), t.FirmaId, Format.StrDil(t.KategoriEng), Format.StrDil(t.KategoriRus), t.SiraNo, Format.StrDil(t.KategoriAz), Format.StrDil(t.KategoriAr), t.EpId);
                    // The new identity is returned to the caller.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - " + MethodBase.GetCurrentMethod().Name, t.FirmaId);
                return 0;
            }
        }
        #endregion

        #region apiFirma
        /// <summary>
        /// Saves one frApiFirma row. A positive Id updates it and stamps SonGuncelleme with the
        /// server time. Otherwise the method first looks for a row with the same SqlData and
        /// inserts only if none exists, returning the new identity. A match returns 0 without
        /// writing, the same value an exception produces.
        /// </summary>
        public static int ApiFirma(SqlConnection con, frApiFirma t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Fifteen columns are written from t, and SonGuncelleme is set by GETDATE()
                    // without a placeholder, so {13} is VeriAl, {14} GecmisGunSayisi and {15} the
                    // Id. OtoGuncelle is not in this list, so only the insert ever sets it.
                    var q = @"UPDATE [dbo].[frApiFirma]
                                               SET [FirmaAdi] = {0}
                                                  ,[SunucuAdresi] = {1}
                                                  ,[SqlParola] = {2}
                                                  ,[SqlData] = {3}
                                                  ,[FirmaLogo] = {4}
                                                  ,[Aktif] = {5}
                                                  ,[Gsm] = {6}
                                                  ,[Email] = {7}
                                                  ,[Parola] = {8}
                                                  ,[ApiYol] = {9}
                                                  ,[GosterStok] = {10}
                                                  ,[AcilisSaati] = {11}
                                                  ,[SubeId] = {12}
                                                  ,[SonGuncelleme] = GETDATE()
                                                  ,[VeriAl] = {13}
                                                  ,[GecmisGunSayisi] = {14}
                                 WHERE Id = {15}".Frmt(Format.Str(t.FirmaAdi), Format.Str(t.SunucuAdresi), Format.Str(t.SqlParola), Format.Str(t.SqlData), Format.Str(t.FirmaLogo), Format.Bit(t.Aktif), Format.Str(t.Gsm), Format.Str(t.Email), Format.Str(t.Parola), Format.Str(t.ApiYol), Format.Bit(t.GosterStok), Format.Str(t.AcilisSaati), t.SubeId, Format.Bit(t.VeriAl), t.GecmisGunSayisi, t.Id);

                    // The Id is returned whether or not the update matched a row.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // SqlData acts as the uniqueness key for new rows: this lookup reads any
                    // existing row with the same value before the insert.
                    var q = @"select * from frApiFirma where SqlData = {0}".Frmt(Format.Str(t.SqlData));

                    var mevcutFirma = con.Query<frApiFirma>(q).FirstOrDefault();

                    // Only a missing row leads to the insert; a found row skips it and falls to
                    // return 0.
                    if (mevcutFirma == null)
                    {
                        // A new row gets fixed values Aktif = 1, GosterStok = 0, VeriAl = 1 and
                        // GecmisGunSayisi = 3, with SonGuncelleme from GETDATE(); those fields of
                        // t are ignored. The twelve arguments fill {0} to {11} in column order,
                        // ending with SubeId ({10}) and OtoGuncelle ({11}).
                        var q1 = @"INSERT INTO [dbo].[frApiFirma]
                                                       ([FirmaAdi]
                                                       ,[SunucuAdresi]
                                                       ,[SqlParola]
                                                       ,[SqlData]
                                                       ,[FirmaLogo]
                                                       ,[Aktif]
                                                       ,[Gsm]
                                                       ,[Email]
                                                       ,[Parola]
                                                       ,[ApiYol]
                                                       ,[GosterStok]
                                                       ,[AcilisSaati]
                                                       ,[SubeId]
                                                       ,[SonGuncelleme]
                                                       ,[VeriAl]
                                                       ,[GecmisGunSayisi]
                                                       ,[OtoGuncelle])
                                                 VALUES
                                                       ({0}
                                                       ,{1}
                                                       ,{2}
                                                       ,{3}
                                                       ,{4}
                                                       ,1
                                                       ,{5}
                                                       ,{6}
                                                       ,{7}
                                                       ,{8}
                                                       ,0
                                                       ,{9}
                                                       ,{10}
                                                       ,GETDATE()
                                                       ,1
                                                       ,3
                                                       ,{11}
                                                       ) SELECT SCOPE_IDENTITY()".Frmt(Format.Str(t.FirmaAdi), Format.Str(t.SunucuAdresi), Format.Str(t.SqlParola), Format.Str(t.SqlData), Format.Str(t.FirmaLogo), Format.Str(t.Gsm), Format.Str(t.Email), Format.Str(t.Parola), Format.Str(t.ApiYol),
                   Format.Str(t.AcilisSaati), t.SubeId, Format.Bit(t.OtoGuncelle));
                        // The identity of the row just inserted is returned from the same batch.
                        var tek1 = con.Query<int>(q1).FirstOrDefault();
                        return tek1;
                    }

                    // This is reached when a row with the same SqlData already exists. The
                    // existing row's Id is not returned, so a caller sees 0 here exactly as it
                    // would after a failure.
                    return 0;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZGarsonFaiz
        /// <summary>
        /// Inserts one frZGarsonFaiz row with Bas, Bit, FirmaId, Garson and Toplam, and returns its
        /// identity or 0. There is no update path, so each call adds a row.
        /// </summary>
        public static int ZGarsonFaiz(SqlConnection con, frZGarsonFaiz t)
        {
            try
            {
                // Bas and Bit pass through Format.Trh, Garson through Format.Str and Toplam
                // through Format.Dec; FirmaId goes in as it is, five values for {0} to {4}.
                var q = @"INSERT INTO [dbo].[frZGarsonFaiz]
                                           ([Bas]
                                           ,[Bit]
                                           ,[FirmaId]
                                           ,[Garson]
                                           ,[Toplam])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4}
                                           ) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Garson), Format.Dec(t.Toplam));

                // The identity from the same batch is returned.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZKuver
        /// <summary>
        /// Inserts one frZKuverMobil row and returns its identity, or 0 after an exception. It has
        /// no Id check, so each call adds a row.
        /// </summary>
        public static int ZKuver(SqlConnection con, frZKuverMobil t)
        {
            try
            {
                // Nine columns take {0} to {8} in order. Bas, Bit and Tarih use Format.Trh, FisNo
                // and Kuver go in as they are, and Garson, SalonMasa and Aciklama use Format.Str.
                var q = @"INSERT INTO [dbo].[frZKuverMobil]
                                               ([Bas]
                                               ,[Bit]
                                               ,[FirmaId]
                                               ,[Tarih]
                                               ,[FisNo]
                                               ,[Kuver]
                                               ,[Garson]
                                               ,[SalonMasa]
                                               ,[Aciklama])
                                         VALUES
                                               ({0}
                                               ,{1}
                                               ,{2}
                                               ,{3}
                                               ,{4}
                                               ,{5}
                                               ,{6}
                                               ,{7}
                                               ,{8}
                                               ) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Trh(t.Tarih), t.FisNo, t.Kuver, Format.Str(t.Garson), Format.Str(t.SalonMasa), Format.Str(t.Aciklama));

                // FirstOrDefault reads the new identity.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZMasalarSatis
        /// <summary>
        /// Inserts one frZMasalarSatis row and returns its identity, or 0 after an exception.
        /// </summary>
        public static int ZMasalarSatis(SqlConnection con, frZMasalarSatis t)
        {
            try
            {
                // Here FirmaId comes before Bas and Bit, the reverse of several other Z inserts,
                // so {0} is FirmaId. Sayi goes in as it is, Masa through Format.Str and Toplam
                // through Format.Dec.
                var q = @"INSERT INTO [dbo].[frZMasalarSatis]
                                           ([FirmaId]
                                           ,[Bas]
                                           ,[Bit]
                                           ,[Sayi]
                                           ,[Masa]
                                           ,[Toplam])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4}
                                           ,{5}
                                           ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Trh(t.Bas), Format.Trh(t.Bit), t.Sayi, Format.Str(t.Masa), Format.Dec(t.Toplam));

                // The identity of the inserted row is the result.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZPaketciRaporuMobil
        /// <summary>
        /// Inserts one frZPaketciRaporuMobil row and returns its identity or 0; it has no update
        /// branch.
        /// </summary>
        public static int ZPaketciRaporu(SqlConnection con, frZPaketciRaporuMobil t)
        {
            try
            {
                // FirmaId leads at {0}, then Bas and Bit through Format.Trh. Sayi goes in as it
                // is, Tutar, Nakit and Kart pass through Format.Dec, and Paketci through
                // Format.Str.
                var q = @"INSERT INTO [dbo].[frZPaketciRaporuMobil]
                                               ([FirmaId]
                                               ,[Bas]
                                               ,[Bit]
                                               ,[Sayi]
                                               ,[Tutar]
                                               ,[Nakit]
                                               ,[Kart]
                                               ,[Paketci])
                                         VALUES
                                               ({0}
                                               ,{1}
                                               ,{2}
                                               ,{3}
                                               ,{4}
                                               ,{5}
                                               ,{6}
                                               ,{7}
                                               ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Trh(t.Bas), Format.Trh(t.Bit), t.Sayi, Format.Dec(t.Tutar), Format.Dec(t.Nakit), Format.Dec(t.Kart), Format.Str(t.Paketci));

                // The new identity is read from the trailing SELECT.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZStokHareket
        /// <summary>
        /// Inserts one frZStokHareket row and returns its identity, or 0 after an exception.
        /// </summary>
        public static int ZStokHareket(SqlConnection con, frZStokHareket t)
        {
            try
            {
                // FirmaId is {0}, Bas and Bit {1} and {2}, Tip and UrunAdi are text through
                // Format.Str, and Miktar goes through Format.Dec.
                var q = @"INSERT INTO [dbo].[frZStokHareket]
                                           ([FirmaId]
                                           ,[Bas]
                                           ,[Bit]
                                           ,[Tip]
                                           ,[UrunAdi]
                                           ,[Miktar])
                                     VALUES
                                           ({0}
                                           ,{1}
                                           ,{2}
                                           ,{3}
                                           ,{4}
                                           ,{5}
                                           ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Trh(t.Bas), Format.Trh(t.Bit), Format.Str(t.Tip), Format.Str(t.UrunAdi), Format.Dec(t.Miktar));

                // FirstOrDefault yields the identity or 0.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZUrunler
        /// <summary>
        /// Inserts one frZUrunler row and returns its identity or 0. Unlike the other Z inserts,
        /// this table receives no Bas or Bit values.
        /// </summary>
        public static int ZUrunler(SqlConnection con, frZUrunler t)
        {
            try
            {
                // Five values fill {0} to {4}: FirmaId as it is, UrunAdi and Kategori through
                // Format.Str, and Fiyat and Stok through Format.Dec.
                var q = @"INSERT INTO [dbo].[frZUrunler]
                                       ([FirmaId]
                                       ,[UrunAdi]
                                       ,[Fiyat]
                                       ,[Kategori]
                                       ,[Stok])
                                 VALUES
                                       ({0}
                                       ,{1}
                                       ,{2}
                                       ,{3}
                                       ,{4}
                                       ) SELECT SCOPE_IDENTITY()".Frmt(t.FirmaId, Format.Str(t.UrunAdi), Format.Dec(t.Fiyat), Format.Str(t.Kategori), Format.Dec(t.Stok));

                // The identity of this insert is returned.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZAcikHesapSatislarMobil
        /// <summary>
        /// Inserts one frZAcikHesapSatislarMobil row and returns its identity, or 0 after an
        /// exception.
        /// </summary>
        public static int ZAcikHesapSatislarMobil(SqlConnection con, frZAcikHesapSatislarMobil t)
        {
            try
            {
                // Bas, Bit and Tarih all pass through Format.Trh, Tutar through Format.Dec, and
                // CariAdi and UrunAdi through Format.Str, seven values for {0} to {6}.
                var q = @"INSERT INTO [dbo].[frZAcikHesapSatislarMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[CariAdi]
                                                   ,[Tutar]
                                                   ,[Tarih]
                                                   ,[UrunAdi])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.CariAdi), Format.Dec(t.Tutar), Format.Trh(t.Tarih), Format.Str(t.UrunAdi));

                // The new identity comes back from the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZCariGelirlerMobil
        /// <summary>
        /// Inserts one frZCariGelirlerMobil row and returns its identity or 0; it has no update
        /// path.
        /// </summary>
        public static int ZCariGelirlerMobil(SqlConnection con, frZCariGelirlerMobil t)
        {
            try
            {
                // Eight values fill {0} to {7}: Bas, Bit and Tarih by Format.Trh, FirmaId as it
                // is, Tutar by Format.Dec, and CariAdi, Aciklama and Tip by Format.Str.
                var q = @"INSERT INTO [dbo].[frZCariGelirlerMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tarih]
                                                   ,[CariAdi]
                                                   ,[Tutar]
                                                   ,[Aciklama]
                                                   ,[Tip])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Trh(t.Tarih), Format.Str(t.CariAdi), Format.Dec(t.Tutar), Format.Str(t.Aciklama), Format.Str(t.Tip));

                // FirstOrDefault returns the new identity.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZCariGiderlerMobil
        /// <summary>
        /// Inserts one frZCariGiderlerMobil row and returns its identity, or 0 after an exception.
        /// </summary>
        public static int ZCariGiderlerMobil(SqlConnection con, frZCariGiderlerMobil t)
        {
            try
            {
                // This matches the ZCariGelirlerMobil column set without Tip, so seven values fill
                // {0} to {6}.
                var q = @"INSERT INTO [dbo].[frZCariGiderlerMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tarih]
                                                   ,[CariAdi]
                                                   ,[Tutar]
                                                   ,[Aciklama])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Trh(t.Tarih), Format.Str(t.CariAdi), Format.Dec(t.Tutar), Format.Str(t.Aciklama));

                // The identity of the inserted row is returned.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZGarsonMobil
        /// <summary>
        /// Inserts one frZGarsonMobil row and returns its identity or 0.
        /// </summary>
        public static int ZGarsonMobil(SqlConnection con, frZGarsonMobil t)
        {
            try
            {
                // Sayi goes in as it is while Tutar and Oran pass through Format.Dec. Garson is
                // text, and Bas and Bit are dates through Format.Trh.
                var q = @"INSERT INTO [dbo].[frZGarsonMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Garson]
                                                   ,[Sayi]
                                                   ,[Tutar]
                                                   ,[Oran])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Garson), t.Sayi, Format.Dec(t.Tutar), Format.Dec(t.Oran));

                // The new identity comes from SCOPE_IDENTITY() in the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZGelirlerMobil
        /// <summary>
        /// Inserts one frZGelirlerMobil row and returns its identity, or 0 after an exception.
        /// </summary>
        public static int ZGelirlerMobil(SqlConnection con, frZGelirlerMobil t)
        {
            try
            {
                // Tip is text, Oran and Tutar pass through Format.Dec, and SiraNo goes in as it is
                // as the last value, {6}.
                var q = @"INSERT INTO [dbo].[frZGelirlerMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tip]
                                                   ,[Oran]
                                                   ,[Tutar]
                                                   ,[SiraNo])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Tip), Format.Dec(t.Oran), Format.Dec(t.Tutar), t.SiraNo);

                // FirstOrDefault reads the identity.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZIptalIkramMobil
        /// <summary>
        /// Inserts one frZIptalIkramMobil row and returns its identity or 0.
        /// </summary>
        public static int ZIptalIkramMobil(SqlConnection con, frZIptalIkramMobil t)
        {
            try
            {
                // Eleven columns take {0} to {10} in order. Bas, Bit and Tarih use Format.Trh,
                // Tutar uses Format.Dec, FirmaId goes in as it is, and the six text values use
                // Format.Str.
                var q = @"INSERT INTO [dbo].[frZIptalIkramMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tip]
                                                   ,[UrunAdi]
                                                   ,[Tarih]
                                                   ,[Aciklama]
                                                   ,[Tutar]
                                                   ,[SalonMasa]
                                                   ,[KasiyerAdi]
                                                   ,[GarsonAdi])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}
                                                   ,{8}
                                                   ,{9}
                                                   ,{10}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Tip), Format.Str(t.UrunAdi), Format.Trh(t.Tarih), Format.Str(t.Aciklama), Format.Dec(t.Tutar), Format.Str(t.SalonMasa), Format.Str(t.KasiyerAdi), Format.Str(t.GarsonAdi));

                // The identity from this insert is the return value.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZKategoriCirolarMobil
        /// <summary>
        /// Inserts one frZKategoriCirolarMobil row and returns its identity, or 0 after an
        /// exception.
        /// </summary>
        public static int ZKategoriCirolarMobil(SqlConnection con, frZKategoriCirolarMobil t)
        {
            try
            {
                // Kategori is text, and Tutar and Oran pass through Format.Dec; six values fill
                // {0} to {5}.
                var q = @"INSERT INTO [dbo].[frZKategoriCirolarMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Kategori]
                                                   ,[Tutar]
                                                   ,[Oran])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Kategori), Format.Dec(t.Tutar), Format.Dec(t.Oran));

                // The new identity is returned.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZMasrafDetaylarMobil
        /// <summary>
        /// Inserts one frZMasrafDetaylarMobil row and returns its identity or 0.
        /// </summary>
        public static int ZMasrafDetaylarMobil(SqlConnection con, frZMasrafDetaylarMobil t)
        {
            try
            {
                // Tarih is the last value, {7}, after MasrafTipi. Tip, Aciklama and MasrafTipi go
                // through Format.Str, and Tutar through Format.Dec.
                var q = @"INSERT INTO [dbo].[frZMasrafDetaylarMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tip]
                                                   ,[Aciklama]
                                                   ,[Tutar]
                                                   ,[MasrafTipi]
                                                   ,[Tarih])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.Tip), Format.Str(t.Aciklama), Format.Dec(t.Tutar), Format.Str(t.MasrafTipi), Format.Trh(t.Tarih));

                // FirstOrDefault reads the identity of this insert.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZUrunSatisDetaylarMobil
        /// <summary>
        /// Inserts one frZUrunSatisDetaylarMobil row and returns its identity, or 0 after an
        /// exception.
        /// </summary>
        public static int ZUrunSatisDetaylarMobil(SqlConnection con, frZUrunSatisDetaylarMobil t)
        {
            try
            {
                // Miktar and Tutar pass through Format.Dec, and UrunAdi and Birim through
                // Format.Str, seven values for {0} to {6}.
                var q = @"INSERT INTO [dbo].[frZUrunSatisDetaylarMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[UrunAdi]
                                                   ,[Miktar]
                                                   ,[Tutar]
                                                   ,[Birim])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Str(t.UrunAdi), Format.Dec(t.Miktar), Format.Dec(t.Tutar), Format.Str(t.Birim));

                // The new identity comes back from the same batch.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ZMobil
        /// <summary>
        /// Inserts one frZMobil row holding twenty-four totals and counts for FirmaId between Bas
        /// and Bit, and returns its identity or 0. It has no update path.
        /// </summary>
        public static int ZMobil(SqlConnection con, frZMobil t)
        {
            try
            {
                // Twenty-four columns map one to one onto {0} to {23}. The four count values
                // FisSayisi ({8}), IkramSayisi ({10}), IptalSayisi ({11}) and AcikFisSayisi ({13})
                // go in as they are, and every other amount passes through Format.Dec. Adding a
                // column means inserting a placeholder and an argument at the same position.
                var q = @"INSERT INTO [dbo].[frZMobil]
                                                   ([Bas]
                                                   ,[Bit]
                                                   ,[FirmaId]
                                                   ,[Tezgah]
                                                   ,[Masa]
                                                   ,[Paket]
                                                   ,[Iskonto]
                                                   ,[Toplam]
                                                   ,[FisSayisi]
                                                   ,[CiroFis]
                                                   ,[IkramSayisi]
                                                   ,[IptalSayisi]
                                                   ,[IptalTutari]
                                                   ,[AcikFisSayisi]
                                                   ,[AcikFisTutari]
                                                   ,[Masraf]
                                                   ,[AcikHesap]
                                                   ,[CariNakitGelir]
                                                   ,[CariBankaGelir]
                                                   ,[CariGider]
                                                   ,[NakitGelir]
                                                   ,[NakitGider]
                                                   ,[NakitKalan]
                                                   ,[IkramToplam])
                                             VALUES
                                                   ({0}
                                                   ,{1}
                                                   ,{2}
                                                   ,{3}
                                                   ,{4}
                                                   ,{5}
                                                   ,{6}
                                                   ,{7}
                                                   ,{8}
                                                   ,{9}
                                                   ,{10}
                                                   ,{11}
                                                   ,{12}
                                                   ,{13}
                                                   ,{14}
                                                   ,{15}
                                                   ,{16}
                                                   ,{17}
                                                   ,{18}
                                                   ,{19}
                                                   ,{20}
                                                   ,{21}
                                                   ,{22}
                                                   ,{23}
                                                   ) SELECT SCOPE_IDENTITY()".Frmt(Format.Trh(t.Bas), Format.Trh(t.Bit), t.FirmaId, Format.Dec(t.Tezgah), Format.Dec(t.Masa), Format.Dec(t.Paket), Format.Dec(t.Iskonto), Format.Dec(t.Toplam), t.FisSayisi, Format.Dec(t.CiroFis), t.IkramSayisi,
                   t.IptalSayisi, Format.Dec(t.IptalTutari), t.AcikFisSayisi, Format.Dec(t.AcikFisTutari), Format.Dec(t.Masraf), Format.Dec(t.AcikHesap), Format.Dec(t.CariNakitGelir), Format.Dec(t.CariBankaGelir), Format.Dec(t.CariGider), Format.Dec(t.NakitGelir), Format.Dec(t.NakitGider), Format.Dec(t.NakitKalan), Format.Dec(t.IkramToplam));

                // The identity of the inserted row is returned.
                var tek = con.Query<int>(q).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region ApiPushBildirim
        /// <summary>
        /// Inserts one frApiPushBildirim row with FirmaId and ExpoId and returns its identity, or 0
        /// after an exception. It checks for no existing pair, so calling it twice with the same
        /// values stores two rows.
        /// </summary>
        public static int ApiPushBildirim(SqlConnection con, frApiPushBildirim t)
        {
            try
            {
                // Both values are bound as Dapper parameters read from t, so t must have
                // properties named FirmaId and ExpoId.
                var q = @"INSERT INTO [dbo].[frApiPushBildirim]
                                   ([FirmaId]
                                   ,[ExpoId])
                             VALUES
                                   (@FirmaId
                                   ,@ExpoId) SELECT SCOPE_IDENTITY()";

                // t is the parameter object, and the trailing SELECT returns the new identity.
                var tek = con.Query<int>(q, t).FirstOrDefault();
                return tek;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region AracSatis
        /// <summary>
        /// Saves one frAracSatis row with FisNo, Tarih, UrunId, Miktar and Fiyat. A positive Id
        /// updates; otherwise the method inserts and returns the identity, and it returns 0 on
        /// failure.
        /// </summary>
        public static int AracSatis(SqlConnection con, frAracSatis t)
        {
            try
            {
                if (t.Id > 0)
                {
                    // Tarih is written as a quoted yyyy-MM-dd HH:mm:ss string with a 24-hour
                    // clock, so seconds are kept and fractions dropped; for example 14:05:09.750
                    // is stored as 14:05:09. Fiyat uses Format.Fyt, and Miktar goes in as it is.
                    var q = @"UPDATE [dbo].[frAracSatis]
                                   SET [FisNo] = {0}
                                      ,[Tarih] = '{1}'
                                      ,[UrunId] = {2}
                                      ,[Miktar] = {3}
                                      ,[Fiyat] = {4}
                                 WHERE Id = {5}".Frmt(t.FisNo, t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"), t.UrunId, t.Miktar, Format.Fyt(t.Fiyat), t.Id);

                    // t.Id is returned even if no row had that Id.
                    con.Execute(q);
                    return t.Id;
                }
                else
                {
                    // The insert formats Tarih the same way and uses the same five values in the
                    // same order, {0} to {4}.
                    var q = @"INSERT INTO [dbo].[frAracSatis]
                                           ([FisNo]
                                           ,[Tarih]
                                           ,[UrunId]
                                           ,[Miktar]
                                           ,[Fiyat])
                                     VALUES
                                           ({0}
                                           ,'{1}'
                                           ,{2}
                                           ,{3}
                                           ,{4}) SELECT SCOPE_IDENTITY()".Frmt(t.FisNo, t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"), t.UrunId, t.Miktar, Format.Fyt(t.Fiyat));
                    // The identity from the same batch is read as an int and returned.
                    var tek = con.Query<int>(q).FirstOrDefault();
                    return tek;
                }

            }
            catch (Exception ex)
            {
                // The failure is logged under this class and method name, and the caller receives
                // 0.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion
    }
}
