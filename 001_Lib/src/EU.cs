/*
 * Saves three kinds of rows through Dapper, each with SQL text built by string.Format and each
 * returning the saved row's Id. KasaDevir and AcilisBakiye first look for an existing row and
 * update it, inserting otherwise; SmsLog lets t.Id decide instead. Inserts end with SELECT
 * SCOPE_IDENTITY() so the same batch returns the new Id, while updates return the Id already
 * known. Decimals pass through Format.Dec and flags through Format.Bit, giving dot-separated
 * numbers and 1 or 0 whatever the culture. Every method catches any exception, hands it with the
 * class and method names to Log.Yzdb, and returns 0.
 */
using Dapper;
using System;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;

namespace Lib
{
    public class EU
    {
        /// <summary>
        /// The existing row is found by trh's date part and t.SubeId, not by t.Tarih, so trh picks
        /// which day's row is replaced while t.Tarih, time of day included, is what gets written.
        /// </summary>
        public static int KasaDevir(SqlConnection con, frKasaDevir t, DateTime trh)
        {
            try
            {
                string qry_Var = string.Format("select * from frKasaDevir where Tarih = '{0}' and SubeId = {1}", trh.ToString("yyyy-MM-dd"), t.SubeId);
                // FirstOrDefault: no match gives null and so an insert; if several rows match,
                // only the first one returned is updated.
                frKasaDevir d = con.Query<frKasaDevir>(qry_Var).FirstOrDefault();
                string qry;
                int res;
                if (d == null)
                {
                    qry = string.Format(@"INSERT INTO [dbo].[frKasaDevir]
                                       ([Tarih]
                                       ,[NakitGelir]
                                       ,[NakitGider]
                                       ,[BankaGelir]
                                       ,[BankaGider]
                                       ,[SubeId])
                                 VALUES
                                       ('{0}'
                                       ,{1}
                                       ,{2}
                                       ,{3}
                                       ,{4}
                                       ,{5}
                                        ) SELECT SCOPE_IDENTITY()",
                                          t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                                          Format.Dec(t.NakitGelir),
                                          Format.Dec(t.NakitGider),
                                          Format.Dec(t.BankaGelir),
                                          Format.Dec(t.BankaGider),
                                          t.SubeId
                  );
                    // FirstOrDefault turns an empty result into 0, the same value the catch
                    // returns.
                    res = con.Query<int>(qry).FirstOrDefault();
                    return res;
                }

                else
                {
                    // Every column, Tarih and SubeId included, is overwritten from t, keyed only
                    // by the found row's Id; t.Id plays no part.
                    qry = string.Format(@"UPDATE [dbo].[frKasaDevir]
                                   SET [Tarih] = '{0}'
                                      ,[NakitGelir] = {1}
                                      ,[NakitGider] = {2}
                                      ,[BankaGelir] = {3}
                                      ,[BankaGider] = {4}
                                      ,[SubeId] = {5}
                                 WHERE Id = {6}",
                                          t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                                          Format.Dec(t.NakitGelir),
                                          Format.Dec(t.NakitGider),
                                          Format.Dec(t.BankaGelir),
                                          Format.Dec(t.BankaGider),
                                          t.SubeId,
                                          d.Id
                                      );
                    con.Execute(qry);
                    // An UPDATE yields no identity, so the found row's Id is returned.
                    return d.Id;
                }
            }
            catch (Exception exc)
            {
                // A null t also ends here, since t.SubeId throws in the first format call;
                // Log.Yzdb then gets "EU" and "KasaDevir" and the caller gets 0.
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Upserts the frAcilisBakiye row for cariId and subeId and, only after a successful write,
        /// refreshes that one account through VT.CariListYenileTek.
        /// </summary>
        public static int AcilisBakiye(SqlConnection con, int subeId, int cariId, decimal acilisBorc, decimal acilisAlacak)
        {
            try
            {
                // Amounts are stored as absolute values: an acilisBorc of -250.5 is written as
                // 250.5, so a negative sign never moves an amount into the other column.
                if (acilisBorc < 0)
                {
                    acilisBorc *= -1;
                }
                if (acilisAlacak < 0)
                {
                    acilisAlacak *= -1;
                }


                // Matched on cariId and subeId only; when several rows match, the first one
                // returned is the one updated.
                string qry_Var = string.Format("select * from frAcilisBakiye where CariId = {0} and SubeId = {1}", cariId, subeId);
                frAcilisBakiye d = con.Query<frAcilisBakiye>(qry_Var).FirstOrDefault();
                string qry;
                int res;
                if (d == null)
                {
                    qry = string.Format(@"INSERT INTO [dbo].[frAcilisBakiye]
                                   ([SubeId]
                                   ,[CariId]
                                   ,[AcilisBorc]
                                   ,[AcilisAlacak])
                             VALUES
                                   ({0}
                                   ,{1}
                                   ,{2}
                                   ,{3}
                                                ) SELECT SCOPE_IDENTITY()",
                                          subeId,
                                          cariId,
                                          Format.Dec(acilisBorc),
                                          Format.Dec(acilisAlacak)
                  );
                    // The insert trigger is off only around this insert, and the single-account
                    // list refresh below runs in its place. If the insert throws, the trigger is
                    // still turned back on.
                    VT.Exec(con, "ALTER TABLE frAcilisBakiye DISABLE TRIGGER trg_ListCari_frAcilisBakiye_Insert");
                    // An exception from the insert passes through the finally to the outer catch,
                    // so the single-account refresh is skipped and 0 is returned.
                    try
                    {
                        res = con.Query<int>(qry).FirstOrDefault();
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frAcilisBakiye ENABLE TRIGGER trg_ListCari_frAcilisBakiye_Insert");
                    }
                    VT.CariListYenileTek(con, cariId);
                    return res;
                }

                else
                {
                    // SubeId and CariId are rewritten with the values they were matched on, so
                    // only the two absolute amounts can change.
                    qry = string.Format(@"UPDATE [dbo].[frAcilisBakiye]
                                   SET [SubeId] = {0}
                                      ,[CariId] = {1}
                                      ,[AcilisBorc] = {2}
                                      ,[AcilisAlacak] = {3}
                                 WHERE Id = {4}",
                                          subeId,
                                          cariId,
                                          Format.Dec(acilisBorc),
                                          Format.Dec(acilisAlacak),
                                          d.Id
                                      );
                    // Same pattern for the update trigger, turned back on after a failing update too.
                    VT.Exec(con, "ALTER TABLE frAcilisBakiye DISABLE TRIGGER trg_ListCari_frAcilisBakiye_Update");
                    // As with the insert, a failing update skips the refresh and makes the method
                    // return 0.
                    try
                    {
                        con.Execute(qry);
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frAcilisBakiye ENABLE TRIGGER trg_ListCari_frAcilisBakiye_Update");
                    }
                    VT.CariListYenileTek(con, cariId);
                    return d.Id;
                }
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves t as a frSmsLog row and returns its Id, or 0 after logging any failure.
        /// </summary>
        public static int SmsLog(SqlConnection con, frSmsLog t)
        {
            try
            {
                string qry;
                // Text columns go as Dapper parameters whose names match @Telefon, @Mesaj,
                // @SmsKimlik and @Tipi, with null Telefon, SmsKimlik and Tipi sent as "". Mesaj
                // has no null check, so a null Mesaj throws and the method returns 0; its
                // apostrophes are removed, so "it's" is stored as "its".
                var prm = new
                {
                    Telefon = t.Telefon ?? "",
                    Mesaj = t.Mesaj.Replace("'", ""),
                    SmsKimlik = t.SmsKimlik ?? "",
                    Tipi = t.Tipi ?? ""
                };
                // No lookup is made: an Id above 0 updates that row, while 0 or a negative Id
                // inserts a new one.
                if (t.Id > 0)
                {
                    // Tarih, CariId, Iletildi and KullaniciId are inlined as text; the other four
                    // columns come from prm.
                    qry = string.Format(@"UPDATE [dbo].[frSmsLog]
                               SET [Tarih] = '{0}'
                                  ,[CariId] = {1}
                                  ,[Telefon] = @Telefon
                                  ,[Mesaj] = @Mesaj
                                  ,[Iletildi] = {2}
                                  ,[KullaniciId] = {3}
                                  ,[SmsKimlik] = @SmsKimlik
                                  ,[Tipi] = @Tipi
                                     WHERE Id = {4}",
                      t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                      t.CariId,
                      Format.Bit(t.Iletildi),
                      t.KullaniciId,
                      t.Id
                  );
                    con.Execute(qry, prm);
                    // t.Id is returned whether or not the UPDATE matched a row, because the
                    // affected count from Execute is not checked.
                    return t.Id;
                }
                else
                {
                    qry = string.Format(@"INSERT INTO [dbo].[frSmsLog]
                                               ([Tarih]
                                               ,[CariId]
                                               ,[Telefon]
                                               ,[Mesaj]
                                               ,[Iletildi]
                                               ,[KullaniciId]
                                               ,[SmsKimlik]
                                               ,[Tipi])
                                         VALUES
                                               ('{0}'
                                               ,{1}
                                               ,@Telefon
                                               ,@Mesaj
                                               ,{2}
                                               ,{3}
                                               ,@SmsKimlik
                                               ,@Tipi
                                                )
                                                    SELECT SCOPE_IDENTITY()",
                      t.Tarih.ToString("yyyy-MM-dd HH:mm:ss"),
                      t.CariId,
                      Format.Bit(t.Iletildi),
                      t.KullaniciId
                  );
                    // The new row's identity, or 0 if the query returns no value.
                    int id = con.Query<int>(qry, prm).FirstOrDefault();
                    return id;
                }

            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
    }
}
