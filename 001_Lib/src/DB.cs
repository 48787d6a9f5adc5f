/*
 * Static data-access helpers that turn entity objects and ids into SQL text and run it through
 * Dapper on a SqlConnection the caller supplies. Most save methods share one shape: a positive Id
 * (in a few methods, any non-zero Id) selects an UPDATE that returns the same Id, otherwise an
 * INSERT returns the new identity read back in the same batch. Every public method catches its own
 * exceptions, reports them through Log.Yzdb with the class and method name, and returns 0, false
 * or an empty list, so failures surface only as those sentinel values. Writes to frFatura, frFis,
 * frKasaHareket and frBankaHareket are wrapped in ALTER TABLE DISABLE/ENABLE TRIGGER pairs, with
 * VT.CariListYenileTek called for the affected account ids. Global state is read from Ayar.SubeId
 * and the Modul flags, and composite flows call each other: SilEntity delegates to SilFis, and
 * both invoice savers call EkleFaturaDetay once per line.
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
    /// <summary>
    /// Stateless class with only static members, so every call depends only on its arguments, the
    /// open connection and the global Ayar and Modul settings; nothing is cached between calls.
    /// </summary>
    public class DB
    {
        /// <summary>
        /// Runs SP_PaketFisDoldur for a table and branch and maps each result row to frPaketFis.
        /// Because the error path also returns an empty list, callers cannot tell "no rows" apart
        /// from "the call failed" without checking the log.
        /// </summary>
        public static List<frPaketFis> PaketFisDoldur(SqlConnection con, int masaId,int subeId,int bolgeId)
        {
            // Dapper turns each property of the anonymous object into a named procedure parameter,
            // so the property names must match the procedure's @MasaId and @SubeId parameters
            // exactly.
            var d = new
            {
                MasaId = masaId,
                SubeId = subeId
            };
            try
            {
                // A timeout of int.MaxValue seconds means the client waits for as long as the
                // procedure runs. ToList forces the whole result to be read before the method
                // returns.
                var l = con.Query<frPaketFis>("SP_PaketFisDoldur", d, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return l;
            }
            catch (Exception hata)
            {
                // The class and method names are found by reflection at run time, so the log entry
                // follows any rename of this method without further edits.
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // A new empty list rather than null lets callers bind or enumerate the result
                // without a null check.
                return new List<frPaketFis>();
            }
        }
        /// <summary>
        /// Deletes one invoice and its detail lines for a branch, logs the action, detaches POS
        /// receipts and shipments that carried the invoice's series and sequence number, then
        /// refreshes the account summary. It returns true once all steps have run, and false if any
        /// step throws. Steps completed before the throw are not rolled back, because no
        /// transaction is used.
        /// </summary>
        public static bool FaturaSil(SqlConnection con, int id, string seri, string sira, int subeId)
        {
            try
            {
                // The header is read before the delete so that its CariId is still known
                // afterwards, when the account list is refreshed. If no row has this id, fatura is
                // null and the refresh is skipped.
                var fatura = con.Query<frFatura>($"select * from frFatura where Id = {id}").FirstOrDefault();


                // Detail lines are removed only when the header with this id also belongs to
                // subeId, so a mismatched branch deletes nothing in either statement. Lines go
                // first and the header second, in one batch.
                string sqlSt = $@"delete from frFaturaDetay where FaturaId = {id} and FaturaId in (select Id from frFatura where Id = {id} and SubeId = {subeId})
                                delete from frFatura where Id = {id} and SubeId = {subeId}";
                // The user log entry is written before the delete runs, so it exists even if the
                // delete later fails.
                Lib.Ekle.KullaniciLog(con, Islem.Sil, $"frFatura Seri : {seri + " Sira: " + sira + " SubeId: " + subeId}", id);

                // The delete trigger is switched off for the duration of the delete. The
                // try/finally below re-enables it even when the delete throws, so the table is
                // never left with the trigger disabled by this method.
                VT.Exec(con, "ALTER TABLE frFatura DISABLE TRIGGER trg_ListCari_frFatura_Delete");
                try
                {
                    con.Execute(sqlSt);
                }
                finally
                {
                    VT.Exec(con, "ALTER TABLE frFatura ENABLE TRIGGER trg_ListCari_frFatura_Delete");
                }

                // The POS step runs only when Modul.Pos is set. It blanks Seri and Sira on every
                // receipt row of this branch that still holds the deleted invoice's pair, so those
                // receipts no longer point at it.
                if (Modul.Pos)
                {
                    string sqlPos = $"update frFis set Seri = '', Sira = '' where Seri = @Seri and Sira = @Sira and SubeId = {subeId}";
                    Lib.Ekle.KullaniciLog(con, Islem.Güncelle, $"frFis Seri : {seri + " Sira: " + sira + " SubeId: " + subeId}", id);
                    // Null series or sequence values are sent as empty strings. This keeps the
                    // parameter types stable, and means a null pair matches receipts whose Seri
                    // and Sira are already empty.
                    con.Execute(sqlPos, new { Seri = seri ?? "", Sira = sira ?? "" });
                }

                // The shipment step runs only when Modul.Sevkiyat is set. Unlike the POS step it
                // has no SubeId condition, so it clears the matching FaturaSeri/FaturaSira pair on
                // shipment rows of every branch.
                if (Modul.Sevkiyat)
                {
                    string sqlsvk = "update frSevkiyat set FaturaSeri = '', FaturaSira = '' where FaturaSeri = @Seri and FaturaSira = @Sira";
                    con.Execute(sqlsvk, new { Seri = seri ?? "", Sira = sira ?? "" });
                    Lib.Ekle.KullaniciLog(con, Islem.Güncelle, $"frSevkiyat Seri : {seri + " Sira: " + sira + " SubeId: " + subeId}", id);
                }
                

                // The refresh runs only when the pre-delete read found a header with a positive
                // CariId. An invoice with CariId 0 triggers no account refresh.
                if (fatura != null)
                {
                    if (fatura.CariId > 0)
                    {
                        VT.CariListYenileTek(con, fatura.CariId);
                    }
                }

                return true;
            }
            catch (Exception hata) { Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ""); return false; }
        }
        /// <summary>
        /// Returns the product list from SP_ListeleUrun, or an empty list after logging when the
        /// call fails. The procedure takes no parameters, so any filtering (branch, active flag) is
        /// decided inside it.
        /// </summary>
        public static List<frUrunList> ListUrun(SqlConnection con)
        {
            try
            {
               
                // As in PaketFisDoldur, the timeout of int.MaxValue lets a long listing run to
                // completion, and ToList materialises every row before the connection is handed
                // back.
                List<frUrunList> ld = con.Query<frUrunList>("SP_ListeleUrun", commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return ld;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrunList>();
            }

        }

        /// <summary>
        /// Removes a receipt (all frFis rows with this FisNo in the branch) together with its side
        /// rows in one batch of statements. It returns true if the batch ran and false if it threw.
        /// Without a transaction, a failure part-way leaves the statements before it applied.
        /// </summary>
        public static bool SilFis(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                // The log entry is written first, passing fisNo as the record id, so the action is
                // recorded even if the deletes fail.
                Lib.Ekle.KullaniciLog(con, Islem.Sil, $"frFis FisNo : {fisNo + " SubeId: " + subeId}", fisNo);
                // Statement order matters. The frFis rows go first, so that the later "not exists"
                // and "not in" subqueries see the receipt as gone. Trays are detached by resetting
                // FisId and FisNo to 0 rather than deleted. frFisAdisyon rows are removed only
                // once no frFis row with that FisNo remains in any branch. Kitchen-tablet rows go
                // only when their FisId no longer matches a remaining frFis row with that number.
                // Add-ons, discounts, delivery rows and payments are deleted for this branch.
                string sqlSt = $@"delete from frFis where FisNo = {fisNo} and SubeId = {subeId}
                                    update frTepsi set FisId = 0, FisNo = 0 where FisNo = {fisNo} and SubeId = {subeId}
                                    delete from frFisAdisyon where FisNo = {fisNo} and not exists (select Id from frFis where FisNo = {fisNo})
                                    delete from frFisIlave where FisNo = {fisNo} and SubeId = {subeId}
                                    delete from frFisIskonto where FisNo = {fisNo} and SubeId = {subeId}
                                    delete from frPaketFis where FisNo = {fisNo} and SubeId = {subeId}
                                    delete from frTabletMutfak where FisNo = {fisNo} and FisId not in (select Id from frFis where FisNo = {fisNo})
                                    delete from frOdeme where FisNo = {fisNo} and SubeId = {subeId}
                                    ";
                con.Execute(sqlSt);
                return true;
            }
            catch(Exception hata) {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false; }
        }

        /// <summary>
        /// Generic delete by table name and id. Each known table has its own branch with its own
        /// rules, and any other table gets a soft delete (Aktif = 0) after its name is resolved in
        /// the database. The result is true when the chosen branch reports at least one affected
        /// row in dd. Branches that never set dd return false even if their work succeeded.
        /// </summary>
        public static bool SilEntity(SqlConnection con, string tableName, int id)
        {
            try
            {
                // dd collects the affected-row count of the statement that decides success.
                // Branches that find nothing to do leave it at 0, so the method returns false.
                int dd = 0;
                string sqlSt = "";
                // Products that were ever sold or invoiced are only deactivated, and unused
                // products are removed outright. Example: 3 matching frFis rows and 0 matching
                // frFaturaDetay rows give 3 + 0 > 0, so Aktif is set to 0; 0 + 0 takes the
                // hard-delete path.
                if(tableName == "frUrun")
                {
                    sqlSt = $"select count(Id) from frFis where UrunId = {id} ";
                    var fisSayisi = con.Query<int>(sqlSt).FirstOrDefault();
                    var detaySayisi = con.Query<int>($"select count(Id) from frFaturaDetay where UrunId = {id}").FirstOrDefault();
                    if(fisSayisi+detaySayisi > 0)
                    {
                        dd = con.Execute($"update frUrun set Aktif = 0 where Id = {id}");
                    }
                    else
                    {
                        dd = con.Execute($"delete from frUrun where Id = {id}");
                    }
                    // The product log entry is written in both the deactivate and the delete case,
                    // with the current Ayar.SubeId appended to the table name.
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: " }" + Ayar.SubeId, id);
                    

                }
                else if (tableName == "frIlave")
                {
                    // Add-ons are deleted by id alone, with no branch condition.
                    sqlSt = $"delete from {tableName} where Id = {id}";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else if (tableName == "frFatura")
                {
                    // This branch repeats FaturaSil's two-statement delete, but takes the branch
                    // from the global Ayar.SubeId instead of a parameter. It does not touch
                    // triggers, POS receipts or the account list.
                    sqlSt = $@"delete from frFaturaDetay where FaturaId = {id} and FaturaId in (select Id from frFatura where Id = {id} and SubeId = {Ayar.SubeId})
                                delete from frFatura where Id = {id} and SubeId = {Ayar.SubeId}";
                    string s = $"select * from frFatura where Id = {id} and SubeId = {Ayar.SubeId}";

                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                    // The header is fetched before the delete, because its SeriNo and SiraNo are
                    // needed to detach shipments. A header from another branch is not found, and
                    // then the shipment step is skipped.
                    var fatura = con.Query<frFatura>(s).FirstOrDefault();
                    if(fatura != null)
                    {
                        // Shipments are cleared only when both numbers are non-empty. A null value
                        // passes the != "" test and is then sent as "" by the ?? below.
                        if(fatura.SeriNo != "" && fatura.SiraNo != "")
                        {
                            string sqlsvk = "update frSevkiyat set FaturaSeri = '', FaturaSira = '' where FaturaSeri = @Seri and FaturaSira = @Sira";
                            con.Execute(sqlsvk, new { Seri = fatura.SeriNo ?? "", Sira = fatura.SiraNo ?? "" });
                        }
                    }
                    

                    // The delete runs last, so the shipment rows have already been detached. dd
                    // holds the affected count of the whole batch as Dapper reports it.
                    dd = con.Execute(sqlSt);
                }
                else if (tableName == "frFaturaDetay")
                {
                    // All lines of the parent invoice are loaded before the target line is
                    // deleted, so fd still includes the line being removed. If the id matches no
                    // line, the subquery yields NULL and fd is empty.
                    var fd = con.Query<frFaturaDetay>($"select * from frFaturaDetay where FaturaId = (select FaturaId from frFaturaDetay where Id = {id})").ToList();
                    sqlSt = $"delete from frFaturaDetay where Id = {id}";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                    // Count 1 means the deleted line was the invoice's only line, so the now-empty
                    // header is deleted as well. Example: an invoice with 3 lines gives Count 3
                    // and keeps its header; one with a single line loses both line and header.
                    if(fd.Count == 1)
                    {
                        sqlSt = $"delete from frFatura where Id = {fd.FirstOrDefault().FaturaId}";
                        dd = con.Execute(sqlSt);
                    }
                    
                }
                else if (tableName == "frFis")
                {
                    // Receipts reuse SilFis, passing the id as the receipt number (FisNo), not as
                    // a row Id. dd is set to 1 only on success, because SilFis returns no row
                    // count.
                    bool silindi = SilFis(con, id, Ayar.SubeId);
                    if (silindi)
                    {
                        dd = 1;
                    }
                }
                else if (tableName == "frKasaHareket")
                {
                    // Cash movements are deleted only in the current branch. No trigger handling
                    // or account refresh is done here, unlike the bank-movement branch below.
                    sqlSt = $"delete from frKasaHareket where Id = {id} and SubeId = {Ayar.SubeId}";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else if (tableName == "frBankaHareket")
                {
                    sqlSt = $"delete from frBankaHareket where Id = {id} and SubeId = {Ayar.SubeId}";
                    // The movement is loaded first, because its KaynakId and HedefId accounts must
                    // be refreshed after it is gone. When no row is found, nothing is deleted and
                    // dd stays 0.
                    frBankaHareket hareket = VT.BankaHareketBilgi(con, id);
                    if(hareket!=null)
                    {
                        // The delete trigger is disabled around the delete and both refreshes. The
                        // finally re-enables it even when one of them throws.
                        VT.Exec(con, "ALTER TABLE frBankaHareket DISABLE TRIGGER trg_ListCari_frBankaHareket_Delete");
                        try
                        {
                            dd = con.Execute(sqlSt);
                            // Each side is refreshed only when its id is positive, so a movement
                            // with one side 0 refreshes one account.
                            if (hareket.KaynakId > 0) VT.CariListYenileTek(con, hareket.KaynakId);
                            if (hareket.HedefId > 0) VT.CariListYenileTek(con, hareket.HedefId);
                        }
                        finally
                        {
                            VT.Exec(con, "ALTER TABLE frBankaHareket ENABLE TRIGGER trg_ListCari_frBankaHareket_Delete");
                        }
                    }
                   
                    // This log call sits outside the null check, so it is written even when no
                    // movement was found and nothing was deleted.
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else if (tableName == "frReceteDetay")
                {
                    sqlSt = $"delete from frReceteDetay where Id = {id}";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else if (tableName == "frTepsi")
                {
                    // The tray is loaded first, because its Barkod is written into the log text
                    // instead of the branch id. A missing tray skips both the delete and the log,
                    // and the result is false.
                    frTepsi tepsi = Bilgi.Tepsi(con, id);
                    if(tepsi != null)
                    {
                        sqlSt = $"delete from frTepsi where Id = {id}";
                        dd = con.Execute(sqlSt);
                        Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " "}" + tepsi.Barkod, id);
                    }
                }
                else if (tableName == "frKoli")
                {
                    // The box row is deleted for the current branch. Its content rows
                    // (frKoliDetay) go only if no frKoli row with that id remains. A box from
                    // another branch therefore keeps both itself and its contents.
                    sqlSt = $@"delete from frKoli where Id = {id} and SubeId = {Ayar.SubeId}
                             delete from frKoliDetay where KoliId = {id} and not exists (select Id from frKoli where Id = {id})";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else if (tableName == "frBesinOgeTablosu")
                {
                    sqlSt = $@"delete from frBesinOgeTablosu where Id = {id}";
                    dd = con.Execute(sqlSt);
                    Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                }
                else
                {
                    // Any other table name is checked against the database. OBJECT_ID with type
                    // 'U' matches only user tables. For an unknown name it gives NULL, which makes
                    // the concatenated string NULL, so tablo is null and nothing runs. For a known
                    // name the result is the schema-qualified name with both parts bracketed by
                    // QUOTENAME.
                    string tablo = con.Query<string>("select QUOTENAME(OBJECT_SCHEMA_NAME(OBJECT_ID(@Ad, 'U'))) + '.' + QUOTENAME(OBJECT_NAME(OBJECT_ID(@Ad, 'U')))", new { Ad = tableName ?? "" }).FirstOrDefault();
                    if (tablo != null)
                    {
                        // Unlisted tables are never hard-deleted, only marked inactive. The update
                        // fails with an error, which is then logged, if the table has no Aktif or
                        // Id column.
                        sqlSt = $"update {tablo} set Aktif = 0 where Id = {id}";
                        dd = con.Execute(sqlSt);
                        Lib.Ekle.KullaniciLog(con, Islem.Sil, $"{tableName + " SubeId: "}" + Ayar.SubeId, id);
                    }
                }

                // Success means at least one affected row was recorded in dd by the chosen branch.
                return dd > 0;
            }
            catch (Exception hata) { Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ""); return false; }

        }


        /// <summary>
        /// Saves one recipe line, which links an original product and unit to an ingredient
        /// product, unit and quantity. A positive Id updates that row and returns the same Id;
        /// otherwise a new row is inserted and its identity returned. 0 means failure.
        /// </summary>
        public static int EkleReceteDetay(SqlConnection con,frReceteDetay t)
        {
            try
            {
                string sqlSt;
                // An Id of 0 or below is treated as a new row. Callers must therefore keep the Id
                // they get back, or a second save inserts a duplicate.
                if(t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frReceteDetay]
                                   SET [OrjUrunId] = {t.OrjUrunId}
                                      ,[OrjBirimId] = {t.OrjBirimId}
                                      ,[OrjMiktar] = {Format.Dec(t.OrjMiktar)}
                                      ,[KullanilanUrunId] = {t.KullanilanUrunId}
                                      ,[KullanilanBirimId] = {t.KullanilanBirimId}
                                      ,[KullanilanMiktar] = {Format.Dec(t.KullanilanMiktar)}
                                     WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frReceteDetay]
                                                       ([OrjUrunId]
                                                       ,[OrjBirimId]
                                                       ,[OrjMiktar]
                                                       ,[KullanilanUrunId]
                                                       ,[KullanilanBirimId]
                                                       ,[KullanilanMiktar])
                                                 VALUES
                                                       ({t.OrjUrunId}
                                                       ,{t.OrjBirimId}
                                                       ,{Format.Dec(t.OrjMiktar)}
                                                       ,{t.KullanilanUrunId}
                                                       ,{t.KullanilanBirimId}
                                                       ,{Format.Dec(t.KullanilanMiktar)})
                                                    SELECT SCOPE_IDENTITY()
                                                ";
                    // SCOPE_IDENTITY runs in the same batch as the INSERT, so it returns the
                    // identity created by this statement. Dapper maps that single value to int,
                    // and FirstOrDefault yields 0 if nothing comes back.
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }
               
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a bank movement between a source account and a target account (KaynakId, HedefId).
        /// Only the insert path switches off the insert trigger and refreshes both accounts; the
        /// update path writes the row and returns its Id without either step.
        /// </summary>
        public static int EkleBankaHareket(SqlConnection con, frBankaHareket t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    // Tarih is written as a quoted 'yyyy-MM-dd HH:mm:ss' literal, so the seconds
                    // are kept. Masraf, Tutar and Aciklama go through the Format helpers like the
                    // rest of the class.
                    sqlSt = $@"UPDATE [dbo].[frBankaHareket]
                               SET [Tutar] = {Format.Fyt(t.Tutar)}
                                  ,[KullaniciId] = {t.KullaniciId}
                                  ,[Aciklama] = {Format.Str(t.Aciklama)}
                                  ,[SubeId] ={t.SubeId}
                                  ,[KaynakId] = {t.KaynakId}
                                  ,[HedefId] = {t.HedefId}
                                  ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                  ,[Masraf] = {Format.Bit(t.Masraf)}
                             WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frBankaHareket]
                                       ([Tutar]
                                       ,[KullaniciId]
                                       ,[Aciklama]
                                       ,[SubeId]
                                       ,[KaynakId]
                                       ,[HedefId]
                                       ,[Tarih]
                                       ,[Masraf])
                                 VALUES
                                       ({Format.Fyt(t.Tutar)}
                                       ,{t.KullaniciId}
                                       ,{Format.Str(t.Aciklama)}
                                       ,{t.SubeId}
                                       ,{t.KaynakId}
                                       ,{t.HedefId}
                                       ,'{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                       ,{Format.Bit(t.Masraf)}
                                       ) select SCOPE_IDENTITY()";
                    // The trigger is disabled before the insert, and the matching ENABLE in the
                    // finally restores it even if the insert or a refresh throws.
                    VT.Exec(con, "ALTER TABLE frBankaHareket DISABLE TRIGGER trg_ListCari_frBankaHareket_Insert");
                    int dd = 0;
                    try
                    {
                        dd = con.Query<int>(sqlSt).FirstOrDefault();
                        // The refreshes run inside the try, after the new row exists. An account
                        // with id 0 is skipped. If the insert threw, neither refresh runs.
                        if (t.KaynakId > 0) VT.CariListYenileTek(con, t.KaynakId);
                        if (t.HedefId > 0) VT.CariListYenileTek(con, t.HedefId);
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frBankaHareket ENABLE TRIGGER trg_ListCari_frBankaHareket_Insert");
                    }
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves one permission row (a named right with read and write flags for a user). The name
        /// is sent as a parameter instead of being placed into the SQL text.
        /// </summary>
        public static int EkleYetki(SqlConnection con, frKullaniciYetki t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frKullaniciYetki]
                                   SET [YetkiAdi] = @YetkiAdi
                                      ,[KullaniciId] = {t.KullaniciId}
                                      ,[Okuma] = {Format.Bit(t.Okuma)}
                                      ,[Yazma] = {Format.Bit(t.Yazma)}
                                 WHERE Id = {t.Id}";
                    // Interpolating the value into a string turns a null YetkiAdi into an empty
                    // string, so the parameter is never DBNull.
                    con.Execute(sqlSt, new { YetkiAdi = $"{t.YetkiAdi}" });
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frKullaniciYetki]
                       ([YetkiAdi]
                       ,[KullaniciId]
                       ,[Okuma]
                       ,[Yazma])
                        VALUES
                       (@YetkiAdi
                       ,{t.KullaniciId}
                       ,{Format.Bit(t.Okuma)}
                       ,{Format.Bit(t.Yazma)} ) select SCOPE_IDENTITY()";
                    // The new id comes from SCOPE_IDENTITY in the same batch, and 0 is returned if
                    // no row came back.
                    int dd = con.Query<int>(sqlSt, new { YetkiAdi = $"{t.YetkiAdi}" }).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves an expense type. New rows are always created active, whatever t.Aktif says; only
        /// updates write the caller's Aktif value.
        /// </summary>
        public static int EkleMasrafTipi(SqlConnection con, frMasrafTipi t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frMasrafTipi]
                           SET [MasrafTipi] = {Format.Str(t.MasrafTipi)}
                              ,[Aktif] = {Format.Bit(t.Aktif)}
                         WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    // The literal 1 forces Aktif on for every newly inserted expense type.
                    sqlSt = $@"INSERT INTO [dbo].[frMasrafTipi]
                                   ([MasrafTipi]
                                   ,[Aktif])
                             VALUES
                                   ({Format.Str(t.MasrafTipi)}
                                   ,1) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a table (seat). Update and insert write different column sets, so the two paths
        /// are not symmetric.
        /// </summary>
        public static int EkleMasa(SqlConnection con, frMasa t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    // On update, Genislik and Yukseklik are always reset to 0. GeciciAd is written
                    // only here, as a parameter, where interpolation turns null into "".
                    sqlSt = $@"UPDATE [dbo].[frMasa]
                                   SET [Masa] = {Format.Str(t.Masa)}
                                      ,[SalonId] = {t.SalonId}
                                      ,[Genislik] = 0
                                      ,[Yukseklik] = 0
                                      ,[SubeId] = {t.SubeId}
                                      ,[Gon] = {Format.Bit(t.Gon)}
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                      ,[GeciciAd] = @GeciciAd
                                      ,[Kilitli] = {Format.Bit(t.Kilitli)}
                                      ,[DurumId] = {t.DurumId}
                                      ,[AtananGarsonId] = {t.AtananGarsonId}
                                      ,[Kuversiz] = {Format.Bit(t.Kuversiz)}
                                     WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { GeciciAd = $"{t.GeciciAd}" });
                    return t.Id;
                }
                else
                {
                    // On insert, Genislik, Gon and DurumId are fixed at 0 and Aktif at 1, so a new
                    // table always starts active with status 0. Kilitli and GeciciAd are not part
                    // of the insert.
                    sqlSt = $@"INSERT INTO [dbo].[frMasa]
                                                   ([Masa]
                                                   ,[SalonId]
                                                   ,[Genislik]
                                                   ,[Yukseklik]
                                                   ,[SubeId]
                                                   ,[Gon]
                                                   ,[Aktif]
                                                   ,[DurumId]
                                                   ,[AtananGarsonId]
                                                   ,[Kuversiz])
                                             VALUES
                                                   ({Format.Str(t.Masa)}
                                                   ,{t.SalonId}
                                                   ,0
                                                   ,{t.Yukseklik}
                                                   ,{t.SubeId}
                                                   ,0
                                                   ,1
                                                   ,0
                                                   ,{t.AtananGarsonId}
                                                   ,{Format.Bit(t.Kuversiz)}
                                                ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a category. New categories take their SiraNo from VT.Max over frKategori.SiraNo
        /// instead of t.SiraNo, while updates write t.SiraNo as given.
        /// </summary>
        public static int EkleKategori(SqlConnection con, frKategori t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frKategori]
                               SET [Kategori] = {Format.Str(t.Kategori)}
                                  ,[SiraNo] = {t.SiraNo}
                                  ,[Aktif] = {Format.Bit(t.Aktif)}
                                  ,[Renk] = {Format.Str(t.Renk)}
                                  ,[GarsonGormesin] = {Format.Bit(t.GarsonGormesin)}
                             WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    // VT.Max is called before the INSERT, so two saves running at the same moment
                    // can read the same value.
                    int sira = VT.Max(con, "frKategori", "SiraNo");
                    sqlSt = $@"INSERT INTO [dbo].[frKategori]
                                           ([Kategori]
                                           ,[SiraNo]
                                           ,[Aktif]
                                           ,[Renk]
                                           ,[GarsonGormesin])
                                     VALUES
                                           (
                                              {Format.Str(t.Kategori)},
                                              {sira},
                                              1,
                                              {Format.Str(t.Renk)},
                                              {Format.Bit(t.GarsonGormesin)}
                                           )";
                    // @@identity is appended to the INSERT here, unlike the SCOPE_IDENTITY used by
                    // most methods. @@IDENTITY returns the last identity created in the session in
                    // any scope, including identities created by triggers.
                    int dd = con.Query<int>(sqlSt + $" select @@identity").FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a receipt discount. The update leaves Gon unchanged; the insert always starts it
        /// at 0.
        /// </summary>
        public static int EkleFisIskonto(SqlConnection con, frFisIskonto t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frFisIskonto]
                                       SET [FisNo] = {t.FisNo}
                                          ,[Yuzde] = {Format.Bit(t.Yuzde)}
                                          ,[SubeId] = {t.SubeId}
                                          ,[Tutar] = {Format.Fyt(t.Tutar)}
                                     WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    // Yuzde is written with Format.Bit, so it acts as a flag telling whether Tutar
                    // is a percentage or a fixed amount.
                    sqlSt = $@"INSERT INTO [dbo].[frFisIskonto]
                                           ([FisNo]
                                           ,[Yuzde]
                                           ,[SubeId]
                                           ,[Gon]
                                           ,[Tutar])
                                     VALUES
                                           ({t.FisNo}
                                           ,{Format.Bit(t.Yuzde)}
                                           ,{t.SubeId}
                                           ,0
                                           ,{Format.Fyt(t.Tutar)}
                                            ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a product add-on. Unlike most savers, the update path returns the affected-row
        /// count (1 for a matched row, 0 otherwise) instead of the Id, so callers should check the
        /// result only for being greater than 0.
        /// </summary>
        public static int EkleUrunIlave(SqlConnection con, frIlave f)
        {
            try
            {
                string sqlSt = "";
                if (f.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frIlave]
                               SET [IlaveAdi] = {Format.Str(f.IlaveAdi)}
                                  ,[Fiyat] = {Format.Fyt(f.Fiyat)}
                                  ,[Sabit] = {Format.Bit(f.Sabit)}
                                  ,[Arti] = {Format.Bit(f.Arti)}
                                  ,[Eksi] = {Format.Bit(f.Eksi)}
                                  ,[YaziciId] = {f.YaziciId}
                                  ,[IlaveUrunId] = {f.IlaveUrunId}
                                  ,[Limit] = {f.Limit}
                             WHERE Id = {f.Id}";
                    // dd is the number of rows updated, not an id.
                    int dd = con.Execute(sqlSt);
                    return dd;
                }
                else
                {
                    // On insert, Fiyat is written with its default ToString and every comma
                    // replaced by a dot, whereas the update uses Format.Fyt. Under a culture with
                    // a comma decimal separator, 12,5 becomes 12.5. The default ToString adds no
                    // group separators, so 1234,5 becomes 1234.5. UrunId is written only on insert
                    // and is never changed by an update.
                    sqlSt = $@"INSERT INTO [dbo].[frIlave]
                                       ([UrunId]
                                       ,[IlaveAdi]
                                       ,[Fiyat]
                                       ,[Sabit]
                                       ,[Arti]
                                       ,[Eksi]
                                       ,[YaziciId]
                                       ,[IlaveUrunId]
                                       ,[Limit])
                                 VALUES
                                       ({f.UrunId}
                                       ,{Format.Str(f.IlaveAdi)}
                                       ,{f.Fiyat.ToString().Replace(",", ".")}
                                       ,{Format.Bit(f.Sabit)}
                                       ,{Format.Bit(f.Arti)}
                                       ,{Format.Bit(f.Eksi)}
                                       ,{f.YaziciId}
                                       ,{f.IlaveUrunId}
                                       ,{f.Limit}
                                       ) select @@identity";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        public static int EkleBesinOgeTablosu(SqlConnection con, frBesinOgeTablosu f)
        {
            try
            {
                string sqlSt = "";
                // The three text fields are prepared once and sent as parameters by both paths.
                // Interpolation turns any null value into "".
                var p = new
                {
                    Cinsi = $"{f.Cinsi}",
                    Per100g = $"{f.Per100g}",
                    Yuzde = $"{f.Yuzde}"
                };
                if (f.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frBesinOgeTablosu]
                               SET [UrunId] = {f.UrunId}
                                  ,[Cinsi] = @Cinsi
                                  ,[Per100g] = @Per100g
                                  ,[Yuzde] = @Yuzde
                             WHERE Id = {f.Id}";
                    // dd holds the update's affected-row count: 1 if the Id matched a row, 0 if it
                    // did not.
                    int dd = con.Execute(sqlSt, p);
                    return dd;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frBesinOgeTablosu]
                                   ([UrunId]
                                   ,[Cinsi]
                                   ,[Per100g]
                                   ,[Yuzde])
                             VALUES
                                   ({f.UrunId}
                                   ,@Cinsi
                                   ,@Per100g
                                   ,@Yuzde) select @@identity";
                    int dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves an add-on attached to a receipt line. Inserts fix Gon at 0, while updates write
        /// the caller's Gon.
        /// </summary>
        public static int EkleFisIlave(SqlConnection con, frFisIlave t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frFisIlave]
                                   SET [FisId] = {t.FisId}
                                      ,[FisNo] = {t.FisNo}
                                      ,[UrunId] = {t.UrunId}
                                      ,[Fiyat] = {Format.Fyt(t.Fiyat)}
                                      ,[IlaveId] = {t.IlaveId}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Gon] = {Format.Bit(t.Gon)}
                                      ,[IlaveUrunId] = {t.IlaveUrunId}
                                      ,[Verilen] = {t.Verilen}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frFisIlave]
                                   ([FisId]
                                   ,[FisNo]
                                   ,[UrunId]
                                   ,[Fiyat]
                                   ,[IlaveId]
                                   ,[SubeId]
                                   ,[Gon]
                                   ,[IlaveUrunId]
                                   ,[Verilen])
                             VALUES
                                   ({t.FisId}
                                   ,{t.FisNo}
                                   ,{t.UrunId}
                                   , {Format.Fyt(t.Fiyat)}
                                   ,{t.IlaveId}
                                   ,{t.SubeId}
                                   ,0
                                   ,{t.IlaveUrunId}
                                   ,{t.Verilen}
                                   ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves one receipt line. When the line has an account (CariId &gt; 0), the matching
        /// insert or update trigger of frFis is switched off during the write and that account is
        /// refreshed afterwards. Lines without an account are written with the trigger left on.
        /// </summary>
        public static int EkleFis(SqlConnection con, frFis t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frFis]
                                   SET [UrunId] = {t.UrunId}
                                      ,[SatisFiyat] = {Format.Fyt(t.SatisFiyat)}
                                      ,[FisNo] = {t.FisNo}
                                      ,[Miktar] = {Format.Fyt(t.Miktar)}
                                      ,[MasaId] = {t.MasaId}
                                      ,[Tarih] = {Format.Trh(t.Tarih, true)}
                                      ,[GarsonId] = {t.GarsonId}
                                      ,[KasiyerId] = {t.KasiyerId}
                                      ,[Aciklama] = {Format.Str(t.Aciklama)}
                                      ,[Kuver] = {t.Kuver}
                                      ,[Alindi] = {Format.Bit(t.Alindi)}
                                      ,[Ikram] = {Format.Bit(t.Ikram)}
                                      ,[Iptal] = {Format.Bit(t.Iptal)}
                                      ,[Yazdirildi] = {Format.Bit(t.Yazdirildi)}
                                      ,[CariId] = {t.CariId}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Gon] = {Format.Bit(t.Gon)}
                                      ,[Seri] = {Format.Str(t.Seri)}
                                      ,[Sira] = {Format.Str(t.Sira)}
                                      ,[KdvDahil] = {Format.Bit(t.KdvDahil)}
                                 WHERE Id = {t.Id}";
                    // The same CariId test guards both the DISABLE here and the ENABLE in the
                    // finally, so a trigger is re-enabled only when this call disabled it.
                    if (t.CariId > 0)
                    {
                        VT.Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                    }
                    try
                    {
                        con.Execute(sqlSt);
                    }
                    finally
                    {
                        // The re-enable and the refresh sit in the finally, so they run even when
                        // the UPDATE throws. The exception then continues to the outer catch,
                        // which logs it and returns 0.
                        if (t.CariId > 0)
                        {
                            VT.Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                            VT.CariListYenileTek(con, t.CariId);
                        }
                    }
                    return t.Id;
                }
                else
                {
                    // The insert writes every caller value as given, including Gon, and the new
                    // identity comes back through SCOPE_IDENTITY in the same batch.
                    sqlSt = $@"INSERT INTO [dbo].[frFis]
                                   ([UrunId]
                                   ,[SatisFiyat]
                                   ,[FisNo]
                                   ,[Miktar]
                                   ,[MasaId]
                                   ,[Tarih]
                                   ,[GarsonId]
                                   ,[KasiyerId]
                                   ,[Aciklama]
                                   ,[Kuver]
                                   ,[Alindi]
                                   ,[Ikram]
                                   ,[Iptal]
                                   ,[Yazdirildi]
                                   ,[CariId]
                                   ,[SubeId]
                                   ,[Gon]
                                   ,[Seri]
                                   ,[Sira]
                                   ,[KdvDahil])
                             VALUES
                                   ({t.UrunId}
                                   ,{Format.Fyt(t.SatisFiyat)}
                                   ,{t.FisNo}
                                   ,{Format.Fyt(t.Miktar)}
                                   ,{t.MasaId}
                                   ,{Format.Trh(t.Tarih, true)}
                                   ,{t.GarsonId}
                                   ,{t.KasiyerId}
                                   ,{Format.Str(t.Aciklama)}
                                   ,{t.Kuver}
                                   ,{Format.Bit(t.Alindi)}
                                   ,{Format.Bit(t.Ikram)}
                                   ,{Format.Bit(t.Iptal)}
                                   ,{Format.Bit(t.Yazdirildi)}
                                   ,{t.CariId}
                                   ,{t.SubeId}
                                   ,{Format.Bit(t.Gon)}
                                   ,{Format.Str(t.Seri)}
                                   ,{Format.Str(t.Sira)}
                                   ,{Format.Bit(t.KdvDahil)}
                                   ) select SCOPE_IDENTITY()";
                    // The insert trigger is disabled only when the line has an account. The
                    // finally below re-enables it and refreshes that account, whether or not the
                    // insert succeeded.
                    if (t.CariId > 0)
                    {
                        VT.Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Insert");
                    }
                    int dd = 0;
                    try
                    {
                        dd = con.Query<int>(sqlSt).FirstOrDefault();
                    }
                    finally
                    {
                        if (t.CariId > 0)
                        {
                            VT.Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Insert");
                            VT.CariListYenileTek(con, t.CariId);
                        }
                    }
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a payment. Tarih is written as a quoted 'yyyy-MM-dd HH:mm:ss' literal on both
        /// paths. No trigger or account refresh is involved, even when CariId is set.
        /// </summary>
        public static int EkleOdeme(SqlConnection con, frOdeme t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frOdeme]
                                   SET [OdemeTipiId] = {t.OdemeTipiId}
                                      ,[Tutar] = {Format.Fyt(t.Tutar)}
                                      ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                      ,[FisNo] = {t.FisNo}
                                      ,[DovizTipiId] = {t.DovizTipiId}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Gon] = {Format.Bit(t.Gon)}
                                      ,[CariId] = {t.CariId}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frOdeme]
                                   ([OdemeTipiId]
                                   ,[Tutar]
                                   ,[Tarih]
                                   ,[FisNo]
                                   ,[DovizTipiId]
                                   ,[SubeId]
                                   ,[Gon]
                                   ,[CariId])
                             VALUES
                                   ({t.OdemeTipiId}
                                   ,{Format.Fyt(t.Tutar)}
                                   ,'{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                   ,{t.FisNo}
                                   ,{t.DovizTipiId}
                                   ,{t.SubeId}
                                   ,{Format.Bit(t.Gon)}
                                   ,{t.CariId}) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a stock-count row, holding the old and the new quantity of a product. It returns
        /// the Id on update, the new identity on insert, and 0 on failure.
        /// </summary>
        public static int EkleSayim(SqlConnection con, frSayim t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    // The date format used here has a fixed last component in place of the seconds
                    // field, so every stored Tarih from this method carries that same seconds
                    // value.
                    sqlSt = $@"UPDATE [dbo].[frSayim]
                                               SET [UrunId] = {t.UrunId}
                                                  ,[EskiMiktar] = {Format.Dec(t.EskiMiktar)}
                                                  ,[YeniMiktar] = {Format.Dec(t.YeniMiktar)}
                                                  ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd HH:mm:15")}'
                                                  ,[SubeId] = {t.SubeId}
                                             WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frSayim]
                                                   ([UrunId]
                                                   ,[EskiMiktar]
                                                   ,[YeniMiktar]
                                                   ,[Tarih]
                                                   ,[SubeId])
                                             VALUES
                                                   ({t.UrunId}
                                                   ,{Format.Dec(t.EskiMiktar)}
                                                   ,{Format.Dec(t.YeniMiktar)}
                                                   ,'{t.Tarih.ToString("yyyy-MM-dd HH:mm:15")}'
                                                   ,{t.SubeId}
                                                   ) select SCOPE_IDENTITY()";

                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a production record. The update path also writes Gon; the insert leaves Gon out,
        /// so new rows get the column's database default.
        /// </summary>
        public static int EkleUretim(SqlConnection con, frUretim t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    // Tarih is stored from its date part only, and the time of day is dropped on
                    // both paths.
                    sqlSt = $@"UPDATE [dbo].[frUretim]
                                       SET [Tarih] = '{t.Tarih.ToString("yyy-MM-dd")}'
                                          ,[UrunId] = {t.UrunId}
                                          ,[Miktar] = {Format.Dec(t.Miktar)}
                                          ,[Fire] = {Format.Dec(t.Fire)}
                                          ,[OlusturanId] = {t.OlusturanId}
                                          ,[Personel] = {Format.Dec(t.Personel)}
                                          ,[Kalan] = {Format.Dec(t.Kalan)}
                                          ,[SubeId] = {t.SubeId}
                                          ,[Gon] = {Format.Bit(t.Gon)}
                                     WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frUretim]
                                                           ([Tarih]
                                                           ,[UrunId]
                                                           ,[Miktar]
                                                           ,[Fire]
                                                           ,[OlusturanId]
                                                           ,[Personel]
                                                           ,[Kalan]
                                                           ,[SubeId])
                                                     VALUES
                                                           ('{t.Tarih.ToString("yyy-MM-dd")}'
                                                           ,{t.UrunId}
                                                           ,{Format.Dec(t.Miktar)}
                                                           ,{Format.Dec(t.Fire)}
                                                           ,{t.OlusturanId}
                                                           ,{Format.Dec(t.Personel)}
                                                           ,{Format.Dec(t.Kalan)}
                                                           ,{t.SubeId}
                                                   ) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Upserts a customer-specific product price keyed on the pair (CariId, UrunId) rather than
        /// on t.Id. An existing pair is updated; a new pair is inserted and its identity returned.
        /// </summary>
        public static int EkleCariFiyat(SqlConnection con, frCariFiyat t)
        {
            try
            {
                // The lookup decides between update and insert. A second caller inserting the same
                // pair between this read and the INSERT would produce two rows for it.
                frCariFiyat mevcut = con.Query<frCariFiyat>($"select * from frCariFiyat where CariId = {t.CariId} and UrunId = {t.UrunId}").FirstOrDefault();
                string sqlSt;
                if (mevcut != null)
                {
                    // The WHERE clause uses the same pair as the lookup, so every row with that
                    // pair is rewritten.
                    sqlSt = $@"UPDATE [dbo].[frCariFiyat]
                                   SET [CariId] = {t.CariId}
                                      ,[UrunId] = {t.UrunId}
                                      ,[Fiyat] = {Format.Dec(t.Fiyat)}
                                      ,[KdvDahil] = {Format.Bit(t.KdvDahil)}
                                     WHERE CariId = {t.CariId} and UrunId = {t.UrunId}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frCariFiyat]
                                       ([CariId]
                                       ,[UrunId]
                                       ,[Fiyat]
                                       ,[KdvDahil])
                                 VALUES
                                       ({t.CariId}
                                       ,{t.UrunId}
                                       ,{Format.Dec(t.Fiyat)}
                                       ,{Format.Bit(t.KdvDahil)}) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a delivery order. Only Id == 0 creates one, through the SP_EklePaketFis procedure;
        /// any other Id, including a negative one, takes the direct UPDATE path.
        /// </summary>
        public static int EklePaketFis(SqlConnection con, frPaketFis t)
        {
            try
            {
                if(t.Id == 0)
                {
                    // The procedure receives the branch from the global Ayar.SubeId, not from
                    // t.SubeId. FisNo is not passed, so the new order's receipt number is whatever
                    // the procedure sets.
                    var d = new
                    {
                        SiparisNot = t.SiparisNot,
                        CariId = t.CariId,
                        OdemeTipiId = t.OdemeTipiId,
                        PaketciId = t.PaketciId,
                        SubeId = Ayar.SubeId,
                        GonderimSaatId = t.GonderimSaatId,
                        GonderimTarihi = t.GonderimTarihi,
                        GelAl = t.GelAl,
                        Gonderildi = t.Gonderildi
                    };
                    // The returned number is whatever VT.ExecProcInt reads back from the
                    // procedure, and it is passed to the caller unchanged.
                    int dd = VT.ExecProcInt(con, "SP_EklePaketFis", d);
                    return dd;
                }
                else
                {
                    // The update writes t.SubeId and FisNo from the object, unlike the insert
                    // path. GonderimTarihi goes through Format.Trh with the same flag used for
                    // receipt dates.
                    string sqlSt = $@"UPDATE [dbo].[frPaketFis]
                                           SET [FisNo] = {t.FisNo}
                                              ,[SiparisNot] = {Format.Str(t.SiparisNot)}
                                              ,[CariId] = {t.CariId}
                                              ,[OdemeTipiId] = {t.OdemeTipiId}
                                              ,[PaketciId] = {t.PaketciId}
                                              ,[SubeId] = {t.SubeId}
                                              ,[Gon] = {Format.Bit(t.Gon)}
                                              ,[GonderimSaatId] = {t.GonderimSaatId}
                                              ,[GonderimTarihi] = {Format.Trh(t.GonderimTarihi, true)}
                                              ,[GelAl] = {Format.Bit(t.GelAl)}
                                              ,[Gonderildi] = {Format.Bit(t.Gonderildi)}
                                         WHERE ID = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }


        /// <summary>
        /// Saves an account (customer, supplier or staff record). The update returns t.Id only when
        /// a row was affected, and writes a user log entry in that case. The insert always writes a
        /// log entry with the new id.
        /// </summary>
        public static int EkleCari(SqlConnection con, frCari t)
        {
            try
            {
                // WebSifre is normalised from null to "" on the object itself before the SQL is
                // built, so the caller's object is changed as a side effect.
                if (t.WebSifre == null) t.WebSifre = "";
                int dd = 0;
                
                if (t.Id > 0)
                {
                    // Maas and RiskLimiti are wrapped in quotes around Format.Fyt, unlike the
                    // other numeric fields, so they reach SQL Server as string literals and are
                    // converted to the column type there.
                    string sqlSt = $@"UPDATE [dbo].[frCari]
                                           SET [Ad] = {Format.Str(t.Ad)}
                                              ,[Kod] = {Format.Str(t.Kod)}
                                              ,[Unvan] = {Format.Str(t.Unvan)}
                                              ,[VD] = {Format.Str(t.VD)}
                                              ,[VN] = {Format.Str(t.VN)}
                                              ,[FaturaAdresi] = {Format.Str(t.FaturaAdresi)}
                                              ,[IrsaliyeAdresi] = {Format.Str(t.IrsaliyeAdresi)}
                                              ,[Il] = {Format.Str(t.Il)}
                                              ,[Ilce] = {Format.Str(t.Ilce)}
                                              ,[Gsm1] = {Format.Str(t.Gsm1)}
                                              ,[Gsm2] = {Format.Str(t.Gsm2)}
                                              ,[Gsm3] = {Format.Str(t.Gsm3)}
                                              ,[Tel1] = {Format.Str(t.Tel1)}
                                              ,[Tel2] = {Format.Str(t.Tel2)}
                                              ,[Tel3] = {Format.Str(t.Tel3)}
                                              ,[Mail1] = {Format.Str(t.Mail1)}
                                              ,[Mail2] = {Format.Str(t.Mail2)}
                                              ,[Mail3] = {Format.Str(t.Mail3)}
                                              ,[Web] = {Format.Str(t.Web)}
                                              ,[Iban] = {Format.Str(t.Iban)}
                                              ,[SubeKodu] = {Format.Str(t.SubeKodu)}
                                              ,[SubeAdi] = {Format.Str(t.SubeAdi)}
                                              ,[HesapNo] = {Format.Str(t.HesapNo)}
                                              ,[Yetkili] = {Format.Str(t.Yetkili)}
                                              ,[KullaniciAdi] = {Format.Str(t.KullaniciAdi)}
                                              ,[Parola] = {Format.Str(t.Parola)}
                                              ,[Tip] = {t.Tip}
                                              ,[Aktif] = {Format.Bit(t.Aktif)}
                                              ,[Adres] = {Format.Str(t.Adres)}
                                              ,[SiraNo] = {t.SiraNo}
                                              ,[UstCari] = {t.UstCari}
                                              ,[PosOdemeTipi] = {Format.Bit(t.PosOdemeTipi)}
                                              ,[TicaretSicilNo] = {Format.Str(t.TicaretSicilNo)}
                                              ,[MersisNo] = {Format.Str(t.MersisNo)}
                                              ,[VergiTipi] = {t.VergiTipi}
                                              ,[Maas] = '{Format.Fyt(t.Maas)}'
                                              ,[MaasHesabi] = {Format.Bit(t.MaasHesabi)}
                                              ,[Plaka] = {Format.Str(t.Plaka)}
                                              ,[RiskLimiti] = '{Format.Fyt(t.RiskLimiti)}'
                                              ,[SubeId] = {t.SubeId}
                                              ,[WebSifre] = {Format.Str(t.WebSifre)}
                                     WHERE Id = {t.Id}";
                    dd = con.Execute(sqlSt);
                    // A zero row count means no account has this Id. The method then returns 0 and
                    // writes no log entry.
                    if(dd > 0)
                    {
                        Lib.Ekle.KullaniciLog(con, t.Id > 0 ? Islem.Düzenle : Islem.Yeni, $"frCari", t.Id);
                        return t.Id;
                    }
                    return 0;
                }
                else
                {
                    // On insert, Aktif is fixed at 1, and EkFiyatTipi is written here but is not
                    // part of the update. The new id is read back with @@IDENTITY, which also
                    // counts identities created by triggers in the same session.
                    string sql = $@"INSERT INTO [dbo].[frCari]
                                                       ([Ad]
                                                       ,[Kod]
                                                       ,[Unvan]
                                                       ,[VD]
                                                       ,[VN]
                                                       ,[FaturaAdresi]
                                                       ,[IrsaliyeAdresi]
                                                       ,[Il]
                                                       ,[Ilce]
                                                       ,[Gsm1]
                                                       ,[Gsm2]
                                                       ,[Gsm3]
                                                       ,[Tel1]
                                                       ,[Tel2]
                                                       ,[Tel3]
                                                       ,[Mail1]
                                                       ,[Mail2]
                                                       ,[Mail3]
                                                       ,[Web]
                                                       ,[Iban]
                                                       ,[SubeKodu]
                                                       ,[SubeAdi]
                                                       ,[HesapNo]
                                                       ,[Yetkili]
                                                       ,[KullaniciAdi]
                                                       ,[Parola]
                                                       ,[Tip]
                                                       ,[Aktif]
                                                       ,[Adres]
                                                       ,[SiraNo]
                                                       ,[UstCari]
                                                       ,[PosOdemeTipi]
                                                       ,[EkFiyatTipi]
                                                       ,[TicaretSicilNo]
                                                       ,[MersisNo]
                                                       ,[VergiTipi]
                                                       ,[Maas]
                                                       ,[MaasHesabi]
                                                       ,[Plaka]
                                                       ,[RiskLimiti]
                                                       ,[SubeId]
                                                       ,[WebSifre])
                                                 VALUES
                                                       ({Format.Str(t.Ad)}
                                                       ,{Format.Str(t.Kod)}
                                                       ,{Format.Str(t.Unvan)}
                                                       ,{Format.Str(t.VD)}
                                                       ,{Format.Str(t.VN)}
                                                       ,{Format.Str(t.FaturaAdresi)}
                                                       ,{Format.Str(t.IrsaliyeAdresi)}
                                                       ,{Format.Str(t.Il)}
                                                       ,{Format.Str(t.Ilce)}
                                                       ,{Format.Str(t.Gsm1)}
                                                       ,{Format.Str(t.Gsm2)}
                                                       ,{Format.Str(t.Gsm3)}
                                                        ,{Format.Str(t.Tel1)}
                                                        ,{Format.Str(t.Tel2)}
                                                        ,{Format.Str(t.Tel3)}
                                                        ,{Format.Str(t.Mail1)}
                                                        ,{Format.Str(t.Mail2)}
                                                        ,{Format.Str(t.Mail3)}
                                                        ,{Format.Str(t.Web)}
                                                        ,{Format.Str(t.Iban)}
                                                        ,{Format.Str(t.SubeKodu)}
                                                        ,{Format.Str(t.SubeAdi)}
                                                        ,{Format.Str(t.HesapNo)}
                                                        ,{Format.Str(t.Yetkili)}
                                                        ,{Format.Str(t.KullaniciAdi)}
                                                        ,{Format.Str(t.Parola)}
                                                        ,{t.Tip}
                                                        ,1
                                                        ,{Format.Str(t.Adres)}
                                                        ,{t.SiraNo}
                                                        ,{t.UstCari}
                                                        ,{Format.Bit(t.PosOdemeTipi)}
                                                        ,{t.EkFiyatTipi}
                                                        ,{Format.Str(t.TicaretSicilNo)}
                                                        ,{Format.Str(t.MersisNo)}
                                                        ,{t.VergiTipi}
                                                        ,'{Format.Fyt(t.Maas)}'
                                                        ,{Format.Bit(t.MaasHesabi)}
                                                        ,{Format.Str(t.Plaka)}
                                                        ,'{Format.Fyt(t.RiskLimiti)}'
                                                        ,{t.SubeId}
                                                        ,{Format.Str(t.WebSifre)}
                                                        )
                                               select @@IDENTITY";
                    // If the insert returns no value, dd is 0 and the log entry is still written,
                    // with id 0.
                    dd = con.Query<int>(sql).FirstOrDefault();
                    Lib.Ekle.KullaniciLog(con, t.Id > 0 ? Islem.Düzenle : Islem.Yeni, $"frCari", dd);
                    return dd;

                }


            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Always inserts a unit conversion (product, from-unit, to-unit, factor) and returns its
        /// identity. There is no update path, so saving the same conversion twice creates two rows.
        /// </summary>
        public static int EkleBirimCevirme(SqlConnection con, frBirimCevirme t)
        {
            try
            {
                // Katsayi is written with its default ToString and commas turned into dots.
                // Example: under a comma culture, 2,5 becomes 2.5 in the SQL text.
                string sqlSt = $@"INSERT INTO [dbo].[frBirimCevirme]
                                                       ([UrunId]
                                                       ,[Birim1]
                                                       ,[Birim2]
                                                       ,[Katsayi])
                                                 VALUES
                                                       ({t.UrunId}
                                                       ,{t.Birim1}
                                                       ,{t.Birim2}
                                                       ,{t.Katsayi.ToString().Replace(",",".")}) select SCOPE_IDENTITY()";
                int dd = con.Query<int>(sqlSt).FirstOrDefault();
                return dd;

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a cash movement. Both paths switch off the matching frKasaHareket trigger for the
        /// write, then refresh the accounts held in KaynakId and OdemeTipiId.
        /// </summary>
        public static int EkleKasaHareket(SqlConnection con, frKasaHareket t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    // Aciklama is upper-cased with the current culture before it is stored, so
                    // under a Turkish culture "i" becomes "İ". A null Aciklama throws here; the
                    // catch then logs it and returns 0 before any trigger is touched. Gon is reset
                    // to 0 on every update.
                    sqlSt = $@"UPDATE [dbo].[frKasaHareket]
                               SET [Tarih] = {Format.Trh(t.Tarih, true)}
                                  ,[KullaniciId] = {t.KullaniciId}
                                  ,[Tutar] = {Format.Dec(t.Tutar)}
                                  ,[Aciklama] = {Format.Str(t.Aciklama.ToUpper())}
                                  ,[OdemeTipiId] = {t.OdemeTipiId}
                                  ,[IsGiris] = {Format.Bit(t.IsGiris)}
                                  ,[FisTipiId] = {t.FisTipiId}
                                  ,[KaynakId] = {t.KaynakId}
                                  ,[SubeId] = {t.SubeId}
                                  ,[Gon] = 0
                             WHERE Id = {t.Id}";
                    // The update trigger is off only around the UPDATE itself. The finally
                    // re-enables it even when the UPDATE throws.
                    VT.Exec(con, "ALTER TABLE frKasaHareket DISABLE TRIGGER trg_ListCari_frKasaHareket_Update");
                    try
                    {
                        con.Execute(sqlSt);
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frKasaHareket ENABLE TRIGGER trg_ListCari_frKasaHareket_Update");
                    }
                    // Both refreshes run after the trigger is back on. They pass KaynakId and
                    // OdemeTipiId without the > 0 test used in EkleBankaHareket, so an id of 0 is
                    // also passed to VT.CariListYenileTek.
                    VT.CariListYenileTek(con, t.KaynakId);
                    VT.CariListYenileTek(con, t.OdemeTipiId);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frKasaHareket]
                                               ([Tarih]
                                               ,[KullaniciId]
                                               ,[Tutar]
                                               ,[Aciklama]
                                               ,[OdemeTipiId]
                                               ,[IsGiris]
                                               ,[FisTipiId]
                                               ,[KaynakId]
                                               ,[SubeId]
                                               ,[Gon])
                                         VALUES
                                               ({Format.Trh(t.Tarih, true)}
                                               ,{t.KullaniciId}
                                               ,{Format.Dec(t.Tutar)}
                                               ,{Format.Str(t.Aciklama.ToUpper())}
                                               ,{t.OdemeTipiId}
                                               ,{Format.Bit(t.IsGiris)}
                                               ,{t.FisTipiId}
                                               ,{t.KaynakId}
                                               ,{t.SubeId}
                                               ,0
                                                ) SELECT SCOPE_IDENTITY()";
                    // As on the update path, only the INSERT is bracketed by the trigger toggle.
                    // The two refreshes below run only if the insert did not throw.
                    VT.Exec(con, "ALTER TABLE frKasaHareket DISABLE TRIGGER trg_ListCari_frKasaHareket_Insert");
                    int dd = 0;
                    try
                    {
                        dd = con.Query<int>(sqlSt).FirstOrDefault();
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frKasaHareket ENABLE TRIGGER trg_ListCari_frKasaHareket_Insert");
                    }
                    VT.CariListYenileTek(con, t.KaynakId);
                    VT.CariListYenileTek(con, t.OdemeTipiId);
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a warehouse. Tip is forced to 1 on both paths, and new warehouses always start
        /// active.
        /// </summary>
        public static int EkleDepo(SqlConnection con, frDepo t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frDepo]
                                   SET [DepoAdi] = {Format.Str(t.DepoAdi)}
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                      ,[Tip] = 1
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frDepo]
                                   ([DepoAdi]
                                   ,[Aktif]
                                   ,[Tip])
                             VALUES
                                   ({Format.Str(t.DepoAdi)}
                                   ,1
                                   ,1
                                   ) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a cheque. The three free-text fields are sent as parameters, the dates go through
        /// Format.Trh without the time flag, and Tutar is quoted around Format.Dec.
        /// </summary>
        public static int EkleCek(SqlConnection con, frCek t)
        {
            try
            {
                string sqlSt;
                // The parameter object is built once and shared by both statements; interpolation
                // turns null texts into "".
                var p = new
                {
                    Keside = $"{t.Keside}",
                    AlinanBanka = $"{t.AlinanBanka}",
                    AlinanSube = $"{t.AlinanSube}"
                };
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frCek]
                               SET [DurumId] = {t.DurumId}
                                  ,[TipId] = {t.TipId}
                                  ,[CariId] = {t.CariId}
                                  ,[BankaId] = {t.BankaId}
                                  ,[VadeTarih] = {Format.Trh(t.VadeTarih, false)}
                                  ,[CiroTarih] = {Format.Trh(t.CiroTarih, false)}
                                  ,[Tutar] = '{Format.Dec(t.Tutar)}'
                                  ,[Keside] = @Keside
                                  ,[Numara] = {t.Numara}
                                  ,[AlinanBanka] = @AlinanBanka
                                  ,[AlinanSube] = @AlinanSube
                                  ,[CiroCariId] = {t.CiroCariId}
                                  ,[AlinanTarih] = {Format.Trh(t.AlinanTarih, false)}
                                  ,[SubeId] = {t.SubeId}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, p);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frCek]
                                           ([DurumId]
                                           ,[TipId]
                                           ,[CariId]
                                           ,[BankaId]
                                           ,[VadeTarih]
                                           ,[CiroTarih]
                                           ,[Tutar]
                                           ,[Keside]
                                           ,[Numara]
                                           ,[AlinanBanka]
                                           ,[AlinanSube]
                                           ,[CiroCariId]
                                           ,[AlinanTarih]
                                           ,[SubeId])
                                     VALUES
                                           ({t.DurumId}
                                           ,{t.TipId}
                                           ,{t.CariId}
                                           ,{t.BankaId}
                                           ,{Format.Trh(t.VadeTarih, false)}
                                           ,{Format.Trh(t.CiroTarih, false)}
                                           ,'{Format.Dec(t.Tutar)}'
                                           ,@Keside
                                           ,{t.Numara}
                                           ,@AlinanBanka
                                           ,@AlinanSube
                                           ,{t.CiroCariId}
                                           ,{Format.Trh(t.AlinanTarih, false)}
                                           ,{t.SubeId}
                                           )
                                            SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a cheque payment. The update always resets Taksit to 0, while the insert writes
        /// t.Taksit, so editing a payment drops its instalment number.
        /// </summary>
        public static int EkleCekOdeme(SqlConnection con, frCekOdeme t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frCekOdeme]
                                   SET [CekId] = {t.CekId}
                                      ,[Tutar] = '{Format.Dec(t.Tutar)}'
                                      ,[Tarih] = {Format.Trh(t.Tarih, false)}
                                      ,[Taksit] = 0
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frCekOdeme]
                                           ([CekId]
                                           ,[Tutar]
                                           ,[Tarih]
                                           ,[Taksit])
                                     VALUES
                                           ({t.CekId}
                                           ,'{Format.Dec(t.Tutar)}'
                                           ,{Format.Trh(t.Tarih, false)}
                                           ,{t.Taksit}
                                           )
                                            SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Updates an existing menu row only. Format.StrDil is used for Menu instead of Format.Str.
        /// An Id of 0 or less writes nothing and returns 0, the same value as a failure.
        /// </summary>
        public static int EkleMenu(SqlConnection con, frMenu t)
        {
            try
            {
                if (t.Id > 0)
                {
                    string sqlSt = $@"UPDATE [dbo].[frMenu]
                                   SET [Menu] = {Format.StrDil(t.Menu)}
                                      ,[UserId] = {t.UserId}
                                      ,[Durum] = {Format.Bit(t.Durum)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Updates the stored balance row of one account in one branch, matched on the pair
        /// (CariId, SubeId), and returns the affected-row count. A missing row is not created, so
        /// the result is 0 in that case.
        /// </summary>
        public static int EkleListCari(SqlConnection con, frListCari t)
        {
            try
            {
                // Each balance is quoted around Format.Dec, so SQL Server converts the text to the
                // column type. Rewriting CariId and SubeId with their own values leaves the key
                // unchanged.
                string sqlSt = $@"UPDATE [dbo].[frListCari]
                                   SET [CariId] = {t.CariId}
                                      ,[Bakiye] = '{Format.Dec(t.Bakiye)}'
                                      ,[BorcBakiye] = '{Format.Dec(t.BorcBakiye)}'
                                      ,[AlacakBakiye] = '{Format.Dec(t.AlacakBakiye)}'
                                      ,[SubeId] = {t.SubeId}
                                 WHERE CariId = {t.CariId} and SubeId = {t.SubeId}";
                int dd = con.Execute(sqlSt);
                return dd;

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a subcategory. A new one gets its SiraNo from VT.Max over frAltKategori, Aktif 1
        /// and an empty Renk, whatever the caller supplied for those fields.
        /// </summary>
        public static int EkleAltKategori(SqlConnection con, frAltKategori t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frAltKategori]
                                   SET [AltKategori] = {Format.Str(t.AltKategori)}
                                      ,[KategoriId] = {t.KategoriId}
                                      ,[SiraNo] = {t.SiraNo}
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                      ,[Renk] = {Format.Str(t.Renk)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    // The order number is read before the INSERT. Two inserts running at the same
                    // moment can therefore receive the same SiraNo.
                    int sira = VT.Max(con, "frAltKategori", "SiraNo");
                    sqlSt = $@"INSERT INTO [dbo].[frAltKategori]
                                       ([AltKategori]
                                       ,[KategoriId]
                                       ,[SiraNo]
                                       ,[Aktif]
                                       ,[Renk])
                                 VALUES
                                       ({Format.Str(t.AltKategori)}
                                       ,{t.KategoriId}
                                       ,{sira}
                                       ,1
                                       ,''
                                       ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a VAT rate. Oran is written with its default ToString, without the comma-to-dot
        /// conversion used elsewhere, and new rates always start active.
        /// </summary>
        public static int EkleKdv(SqlConnection con, frKdv t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frKdv]
                                   SET [Oran] = {t.Oran}
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frKdv]
                                           ([Oran]
                                           ,[Aktif])
                                     VALUES
                                           ({t.Oran}
                                           ,1) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a shelf. The name goes through a parameter (null becomes ""). Unlike most inserts
        /// here, a new shelf takes Aktif from the caller rather than a fixed 1.
        /// </summary>
        public static int EkleRaf(SqlConnection con, frRaf t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frRaf]
                                    SET [RafAdi] = @RafAdi
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { RafAdi = $"{t.RafAdi}" });
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frRaf]
                                           ([RafAdi]
                                           ,[Aktif])
                                     VALUES
                                           (@RafAdi
                                           ,{Format.Bit(t.Aktif)})
                                        SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, new { RafAdi = $"{t.RafAdi}" }).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a route/service name for sales staff. The name goes through a parameter, and new
        /// entries always start active.
        /// </summary>
        public static int EklePlasiyerServis(SqlConnection con, frPlasiyerServis t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frPlasiyerServis]
                                    SET [Servis] = @Servis
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { Servis = $"{t.Servis}" });
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frPlasiyerServis]
                                               ([Servis]
                                               ,[Aktif])
                                         VALUES
                                               (@Servis
                                               ,1)
                                        SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, new { Servis = $"{t.Servis}" }).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Records an incoming call or changes its active flag. Id == 0 inserts the call with its
        /// time and phone number and returns the new identity. Any other Id updates only Aktif and
        /// returns the affected-row count instead of the Id.
        /// </summary>
        public static int EkleCallerLog(SqlConnection con, frCallerLog t)
        {
            try
            {
                string sqlSt;
                if(t.Id == 0)
                {
                    sqlSt = $@"INSERT INTO [dbo].[frCallerLog]
                                       ([Tarih]
                                       ,[Telefon]
                                       ,[Aktif])
                                 VALUES
                                       ('{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                       ,@Telefon
                                       ,1) SELECT SCOPE_IDENTITY()";
                    // Telefon is interpolated into a string, so a null number is stored as "". The
                    // new row always starts active.
                    int id = con.Query<int>(sqlSt, new { Telefon = $"{t.Telefon}" }).FirstOrDefault();
                    return id;
                }
                else
                {
                    sqlSt = $@"UPDATE [dbo].[frCallerLog]
                                   SET [Aktif] = {Format.Bit(t.Aktif)}
                                 WHERE Id = {t.Id}";
                    int dd = con.Execute(sqlSt);
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a box (barcode, warehouse, branch, date). Tarih is stored from its date part only,
        /// and the barcode is sent as a parameter.
        /// </summary>
        public static int EkleKoli(SqlConnection con, frKoli t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frKoli]
                                   SET [Barkod] = @Barkod
                                      ,[DepoId] = {t.DepoId}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd")}'
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { Barkod = $"{t.Barkod}" });
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frKoli]
                                       ([Barkod]
                                       ,[DepoId]
                                       ,[SubeId]
                                       ,[Tarih])
                                 VALUES
                                       (@Barkod
                                       ,{t.DepoId}
                                       ,{t.SubeId}
                                       ,'{t.Tarih.ToString("yyyy-MM-dd")}'
                                        ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, new { Barkod = $"{t.Barkod}" }).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves the link between a box and a tray. An update rewrites both ids. An insert first
        /// checks for an existing link with the same pair, so calling it twice returns the first
        /// row's Id instead of adding a duplicate.
        /// </summary>
        public static int EkleKoliDetay(SqlConnection con, frKoliDetay t)
        {
            try
            {
                if(t.Id > 0)
                {
                    string sqlSt = $@"UPDATE [dbo].[frKoliDetay]
                                       SET [KoliId] = {t.KoliId}
                                          ,[TepsiId] = {t.TepsiId}
                                            WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    // The existence check uses both TepsiId and KoliId. The same tray can still be
                    // linked to several boxes through separate calls.
                    string sqlD = $"select * from frKoliDetay where TepsiId = {t.TepsiId} and KoliId = {t.KoliId}";
                    frKoliDetay fd = con.Query<frKoliDetay>(sqlD).FirstOrDefault();
                    if(fd == null)
                    {
                        string sqlSt = $@"INSERT INTO [dbo].[frKoliDetay]
                                       ([KoliId]
                                       ,[TepsiId])
                                 VALUES
                                       ({t.KoliId}
                                       ,{t.TepsiId}) SELECT SCOPE_IDENTITY()";
                        int dd = con.Query<int>(sqlSt).FirstOrDefault();
                        return dd;
                    }
                    return fd.Id;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a tray. SKT and Tarih are stored as date-only literals, the barcode goes through a
        /// parameter, and FisId/FisNo link the tray to a receipt. SilFis resets those two fields to
        /// 0 when the receipt is deleted.
        /// </summary>
        public static int EkleTepsi(SqlConnection con, frTepsi t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frTepsi]
                                   SET [UrunId] = {t.UrunId}
                                      ,[BirimId] = {t.BirimId}
                                      ,[Miktar] = {Format.Dec(t.Miktar)}
                                      ,[Barkod] = @Barkod
                                      ,[SKT] = '{t.SKT.ToString("yyyy-MM-dd")}'
                                      ,[DepoId] = {t.DepoId}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd")}'
                                      ,[FisId] = {t.FisId}
                                      ,[FisNo] = {t.FisNo}
                                      ,[Ihracat] = {Format.Bit(t.Ihracat)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { Barkod = $"{t.Barkod}" });
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frTepsi]
                                           ([UrunId]
                                           ,[BirimId]
                                           ,[Miktar]
                                           ,[Barkod]
                                           ,[SKT]
                                           ,[DepoId]
                                           ,[SubeId]
                                           ,[Tarih]
                                           ,[FisId]
                                           ,[FisNo]
                                           ,[Ihracat])
                                     VALUES
                                           ({t.UrunId}
                                           ,{t.BirimId}
                                           ,{Format.Dec(t.Miktar)}
                                           ,@Barkod
                                           ,'{t.SKT.ToString("yyyy-MM-dd")}'
                                           ,{t.DepoId}
                                           ,{t.SubeId}
                                           ,'{t.Tarih.ToString("yyyy-MM-dd")}'
                                           ,{t.FisId}
                                           ,{t.FisNo}
                                           ,{Format.Bit(t.Ihracat)}
                                            ) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, new { Barkod = $"{t.Barkod}" }).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a hall or seating area. The insert fixes Gon at 0, and the update writes the
        /// caller's Gon.
        /// </summary>
        public static int EkleSalon(SqlConnection con, frSalon t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frSalon]
                                   SET [Salon] = {Format.Str(t.Salon)}
                                      ,[Tip] = {t.Tip}
                                      ,[SiraNo] = {t.SiraNo}
                                      ,[SubeId] = {t.SubeId}
                                      ,[Gon] = {Format.Bit(t.Gon)}
                                      ,[GarsonGormesin] = {Format.Bit(t.GarsonGormesin)}
                                      ,[Otel] = {Format.Bit(t.Otel)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frSalon]
                                               ([Salon]
                                               ,[Tip]
                                               ,[SiraNo]
                                               ,[SubeId]
                                               ,[Gon]
                                               ,[GarsonGormesin]
                                               ,[Otel])
                                         VALUES
                                               ({Format.Str(t.Salon)}
                                               ,{t.Tip}
                                               ,{t.SiraNo}
                                               ,{t.SubeId}
                                               ,0
                                               ,{Format.Bit(t.GarsonGormesin)}
                                               ,{Format.Bit(t.Otel)}
                                               ) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a unit name. New units always start active; updates write the caller's Aktif.
        /// </summary>
        public static int EkleBirim(SqlConnection con, frBirim t)
        {
            try
            {
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frBirim]
                                   SET [Birim] = {Format.Str(t.Birim)}
                                      ,[Aktif] = {Format.Bit(t.Aktif)}
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frBirim]
                                           ([Birim]
                                           ,[Aktif])
                                     VALUES
                                           ({Format.Str(t.Birim)}
                                           ,1) SELECT SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;

                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Always inserts a printer, with Aktif 1 and an empty YaziciYolu, and returns its
        /// identity. There is no update path, so each call adds a row.
        /// </summary>
        public static int EkleYazici(SqlConnection con, frYazici t)
        {
            try
            {
                string sqlSt = $@"INSERT INTO [dbo].[frYazici]
                                       ([YaziciAdi]
                                       ,[Aktif]
                                       ,[YaziciYolu])
                                 VALUES
                                       ({Format.Str(t.YaziciAdi)}
                                       ,1
                                       ,'') SELECT SCOPE_IDENTITY()";
                int dd = con.Query<int>(sqlSt).FirstOrDefault();
                return dd;

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a payroll entitlement row. Unlike most savers, Id == 0 inserts and any other Id
        /// updates. The three money amounts are quoted around Format.Fyt.
        /// </summary>
        public static int EklePersonelHakedis(SqlConnection con, frPersonelHakedis t)
        {
            try
            {
                string sqlSt;
                if (t.Id == 0)
                {
                    sqlSt = $@"INSERT INTO [dbo].[frPersonelHakedis]
                                       ([Tarih]
                                       ,[AyId]
                                       ,[CariId]
                                       ,[Tahakkuk]
                                       ,[Odeme]
                                       ,[BankaId]
                                       ,[BankaOdeme])
                                 VALUES
                                       ('{t.Tarih.ToString("yyyy-MM-dd")}'
                                       ,{t.AyId}
                                       ,{t.CariId}
                                       ,'{Format.Fyt(t.Tahakkuk)}'
                                       ,'{Format.Fyt(t.Odeme)}'
                                       ,{t.BankaId}
                                       ,'{Format.Fyt(t.BankaOdeme)}') select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }
                else
                {
                    sqlSt = $@"UPDATE [dbo].[frPersonelHakedis]
                               SET [Tarih] = '{t.Tarih.ToString("yyyy-MM-dd")}'
                                  ,[AyId] = {t.AyId}
                                  ,[CariId] = {t.CariId}
                                  ,[Tahakkuk] = '{Format.Fyt(t.Tahakkuk)}'  
                                  ,[Odeme] = '{Format.Fyt(t.Odeme)}'
                                  ,[BankaId] = {t.BankaId}
                                  ,[BankaOdeme] = '{Format.Fyt(t.BankaOdeme)}'
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt);
                    return t.Id;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves an incoming e-invoice record. Id == 0 inserts; any other Id updates. All text
        /// fields travel as parameters from one shared object, while Tarih (date only) and Tutar
        /// (quoted Format.Fyt) are placed into the SQL text.
        /// </summary>
        public static int EkleGelenEfat(SqlConnection con, frGelenEfat t)
        {
            try
            {
                string sqlSt;
                var p = new
                {
                    GuidNo = $"{t.GuidNo}",
                    FatNo = $"{t.FatNo}",
                    DurumAciklama = $"{t.DurumAciklama}",
                    DurumKodu = $"{t.DurumKodu}",
                    Cari = $"{t.Cari}",
                    Pk = $"{t.Pk}",
                    KaynakVN = $"{t.KaynakVN}",
                    HedefVN = $"{t.HedefVN}"
                };
                if (t.Id == 0)
                {
                    sqlSt = $@"INSERT INTO [dbo].[frGelenEfat]
                                       ([GuidNo]
                                       ,[FatNo]
                                       ,[DurumAciklama]
                                       ,[DurumKodu]
                                       ,[Tarih]
                                       ,[Cari]
                                       ,[Tutar]
                                       ,[Pk]
                                       ,[KaynakVN]
                                       ,[HedefVN])
                                 VALUES
                                       (@GuidNo
                                       ,@FatNo
                                       ,@DurumAciklama
                                       ,@DurumKodu
                                       ,'{t.Tarih.ToString("yyyy-MM-dd")}'
                                       ,@Cari
                                       ,'{Format.Fyt(t.Tutar)}'
                                       ,@Pk
                                       ,@KaynakVN
                                       ,@HedefVN) select SCOPE_IDENTITY()";
                    int dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                    return dd;
                }
                else
                {
                    sqlSt = $@"UPDATE [dbo].[frGelenEfat]
                           SET [GuidNo] = @GuidNo
                              ,[FatNo] = @FatNo
                              ,[DurumAciklama] = @DurumAciklama
                              ,[DurumKodu] = @DurumKodu
                              ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd")}'
                              ,[Cari] = @Cari
                              ,[Tutar] = '{Format.Fyt(t.Tutar)}'
                              ,[Pk] = @Pk
                              ,[KaynakVN] = @KaynakVN
                              ,[HedefVN] = @HedefVN
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, p);
                    return t.Id;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a product barcode. An update by Id writes the given values. A new barcode (Id ==
        /// 0) reuses an existing row found by VT.BarkodBilgi: that row is pointed at t.UrunId and
        /// its Id returned, so no second row is inserted for that barcode.
        /// </summary>
        public static int EkleBarkod(SqlConnection con, frBarkod t)
        {
            try
            {
                string sqlSt;
                if (t.Id == 0)
                {
                    // If a row is found, the branch below moves the barcode to t.UrunId, taking it
                    // away from any product it was attached to before.
                    var mevcut = VT.BarkodBilgi(con, t.Barkod);
                    if (mevcut == null)
                    {
                        sqlSt = $@"INSERT INTO [dbo].[frBarkod]
                                           ([UrunId]
                                           ,[Barkod])
                                     VALUES
                                           ({t.UrunId}
                                           ,@Barkod) select SCOPE_IDENTITY()";
                        // A null barcode is stored as "", which keeps the parameter typed as a
                        // string.
                        int dd = con.Query<int>(sqlSt, new { Barkod = t.Barkod ?? "" }).FirstOrDefault();
                        return dd;
                    }
                    else
                    {
                        string sqlSt1 = $"update frBarkod set Barkod = @Barkod, UrunId = {t.UrunId} where Id = {mevcut.Id}";
                        con.Execute(sqlSt1, new { Barkod = t.Barkod ?? "" });
                        return mevcut.Id;
                    }
                   
                }
                else
                {
                    sqlSt = $@"UPDATE [dbo].[frBarkod]
                                   SET [UrunId] = {t.UrunId}
                                      ,[Barkod] = @Barkod
                                 WHERE Id = {t.Id}";
                    con.Execute(sqlSt, new { Barkod = t.Barkod ?? "" });
                    return t.Id;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Adds a barcode to a product unless the exact pair (urunId, barcode) already exists. It
        /// returns true in both cases, and false only when a statement throws.
        /// </summary>
        public static bool BarkodEkle(SqlConnection con, int urunId, string barkod)
        {
            try
            {
                string sqlSt = $"select * from frBarkod where UrunId = {urunId} and Barkod = @Barkod";
                // The pair check does not look at other products, so the same barcode can end up
                // attached to several products through this method.
                frBarkod brk = con.Query<frBarkod>(sqlSt, new { Barkod = barkod ?? "" }).FirstOrDefault();
                if(brk != null)
                {
                    return true;
                }

                 sqlSt = $@"INSERT INTO [dbo].[frBarkod]
                                               ([UrunId]
                                               ,[Barkod])
                                         VALUES
                                               ({urunId}
                                               ,@Barkod)";
                con.Execute(sqlSt, new { Barkod = barkod ?? "" });
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }
        /// <summary>
        /// Adds to one product every non-empty barcode from the list that the product does not
        /// already have. Existing barcodes are loaded once and compared in memory; nothing is ever
        /// removed.
        /// </summary>
        public static bool BarkodlariCak(SqlConnection con, long urunId,List<string> barkodlar)
        {
            try
            {
                // Convert.ToInt32 throws OverflowException for an id outside the int range. The
                // catch then logs it and returns false before anything is inserted.
                List<frBarkod> lst = VT.UrunBarkodlari(con,Convert.ToInt32(urunId));


                foreach (var item in barkodlar)
                {
                    // Empty strings are skipped. A null entry throws at Length; the catch then
                    // returns false, and barcodes inserted earlier in the loop stay in place.
                    if(item.Length > 0)
                    {
                        // The comparison is an exact, case-sensitive string match against the list
                        // loaded before the loop. Barcodes inserted during this call are not added
                        // to that list.
                        var brk = lst.Where(u => u.Barkod == item).FirstOrDefault();
                        if(brk == null)
                        {
                            string sqlSt = $@"INSERT INTO [dbo].[frBarkod]
                                               ([UrunId]
                                               ,[Barkod])
                                         VALUES
                                               ({urunId}
                                               ,@Barkod)";
                            con.Execute(sqlSt, new { Barkod = item });
                        }
                    }
                    
                }

                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return false;
            }
        }
        /// <summary>
        /// Saves a user or staff record. Entry and exit dates become SQL NULL unless they are
        /// recent, text fields go through parameters, and the update returns t.Id only when a row
        /// was actually changed.
        /// </summary>
        public static int EkleKullanici(SqlConnection con, frKullanici t)
        {
            try
            {
                string girisTarihi = "NULL";
                string cikisTarihi = "NULL";
                // Only dates later than sixty years before today are written. A default DateTime
                // (MinValue) fails the test and is stored as NULL. Seconds are always written as
                // 00.
                if (t.GirisTarihi > DateTime.Today.AddYears(-60))
                {
                    girisTarihi = $"'{t.GirisTarihi.ToString("yyyy-MM-dd HH:mm:00")}'";
                }
                if (t.CikisTarihi > DateTime.Today.AddYears(-60))
                {
                    cikisTarihi = $"'{t.CikisTarihi.ToString("yyyy-MM-dd HH:mm:00")}'";
                }
                // All free-text fields, including Parola, are sent as parameters. Interpolation
                // turns null into "", so these columns never receive NULL from this method.
                var p = new
                {
                    Parola = $"{t.Parola}",
                    KartNo = $"{t.KartNo}",
                    Gorevi = $"{t.Gorevi}",
                    Telefon = $"{t.Telefon}",
                    Gsm = $"{t.Gsm}",
                    Mail = $"{t.Mail}",
                    Adres = $"{t.Adres}",
                    TcNo = $"{t.TcNo}",
                    SigortaNo = $"{t.SigortaNo}",
                    BedenOlcusu = $"{t.BedenOlcusu}",
                    AyakOlcusu = $"{t.AyakOlcusu}",
                    Aciklama = $"{t.Aciklama}"
                };
                int dd = 0;
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frKullanici]
                                           SET [Ad] = {Format.Str(t.Ad)}
                                              ,[Parola] = @Parola
                                              ,[YetkiTipi] = {t.YetkiTipi}
                                              ,[Aktif] = {Format.Bit(t.Aktif)}
                                              ,[AcilisForm] = {t.AcilisForm}
                                              ,[DilTercih] = {t.DilTercih}
                                              ,[SubeId] = {t.SubeId}
                                              ,[KartNo] = @KartNo
                                              ,[IptalSuresi] = {t.IptalSuresi}
                                              ,[HesapAlabilir] = {Format.Bit(t.HesapAlabilir)}
                                              ,[Maas] = {Format.Dec(t.Maas)}
                                              ,[MaasTipi] = {t.MaasTipi}
                                              ,[Gorevi] = @Gorevi
                                              ,[GirisTarihi] = {girisTarihi}
                                              ,[CikisTarihi] = {cikisTarihi}
                                              ,[IzinGunu] = {t.IzinGunu}
                                              ,[Telefon] = @Telefon
                                              ,[Gsm] = @Gsm
                                              ,[Mail] = @Mail
                                              ,[Adres] = @Adres
                                              ,[TcNo] = @TcNo
                                              ,[SigortaNo] = @SigortaNo
                                              ,[BedenOlcusu] = @BedenOlcusu
                                              ,[AyakOlcusu] = @AyakOlcusu
                                              ,[Aciklama] = @Aciklama
                                              ,[DepoId] = {t.DepoId}
                                              ,[KuverFaiz] = {t.KuverFaiz}
                                     WHERE Id = {t.Id}";
                    dd = con.Execute(sqlSt, p);
                    // An update that matches no row returns 0, the same value as a failure.
                    return dd > 0 ? t.Id : 0;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frKullanici]
                                               ([Ad]
                                               ,[Parola]
                                               ,[YetkiTipi]
                                               ,[Aktif]
                                               ,[AcilisForm]
                                               ,[DilTercih]
                                               ,[SubeId]
                                               ,[KartNo]
                                               ,[IptalSuresi]
                                               ,[HesapAlabilir]
                                               ,[Maas]
                                               ,[MaasTipi]
                                               ,[Gorevi]
                                               ,[GirisTarihi]
                                               ,[CikisTarihi]
                                               ,[IzinGunu]
                                               ,[Telefon]
                                               ,[Gsm]
                                               ,[Mail]
                                               ,[Adres]
                                               ,[TcNo]
                                               ,[SigortaNo]
                                               ,[BedenOlcusu]
                                               ,[AyakOlcusu]
                                               ,[Aciklama]
                                               ,[DepoId]
                                               ,[KuverFaiz])
                                         VALUES
                                               ({Format.Str(t.Ad)}
                                               ,@Parola
                                               ,{t.YetkiTipi}
                                               ,{Format.Bit(t.Aktif)}
                                               ,{t.AcilisForm}
                                               ,{t.DilTercih}
                                               ,{t.SubeId}
                                               ,@KartNo
                                               ,{t.IptalSuresi}
                                               ,{Format.Bit(t.HesapAlabilir)}
                                               ,{Format.Dec(t.Maas)}
                                               ,{t.MaasTipi}
                                               ,@Gorevi
                                               ,{girisTarihi}
                                               ,{cikisTarihi}
                                               ,{t.IzinGunu}
                                               ,@Telefon
                                               ,@Gsm
                                               ,@Mail
                                               ,@Adres
                                               ,@TcNo
                                               ,@SigortaNo
                                               ,@BedenOlcusu
                                               ,@AyakOlcusu
                                               ,@Aciklama
                                               ,{t.DepoId}
                                               ,{t.KuverFaiz}
                                               ) select @@IDENTITY";
                    dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                       
                    return dd;
                }


            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Maintains the link between a salesperson and an account, together with its visit order.
        /// Without edit, it only creates a missing link with SiraNo 0. With edit, secili decides
        /// between removing the link and creating or updating it with siraNo. It returns the
        /// affected-row count, which stays 0 on the delete path and when nothing needed doing.
        /// </summary>
        public static int EklePlasiyerSira(SqlConnection con, int plasiyerId, int cariId, int siraNo, bool secili, bool edit)
        {
            try
            {
                int dd = 0;

                // The existing links for this pair are loaded once. Both the create-only and the
                // edit branch use the count to choose between INSERT and UPDATE.
                List<frPlasiyerSira> mevcutSiralar = con.Query<frPlasiyerSira>($"select * from frPlasiyerSira where CariId = {cariId} and plasiyerId = {plasiyerId}").ToList();

                // The non-edit path never changes an existing link and ignores siraNo and secili.
                // A plasiyerId of 0 or below inserts nothing.
                if (!edit)
                {
                    if (mevcutSiralar.Count == 0)
                    {
                        if (plasiyerId > 0)
                        {
                            string sqlSt = $@"INSERT INTO [dbo].[frPlasiyerSira]
                                               ([PlasiyerId]
                                               ,[CariId]
                                               ,[SiraNo])
                                         VALUES
                                               ({plasiyerId}
                                               ,{cariId}
                                               ,0)";
                            dd = con.Execute(sqlSt);
                        }



                    }
                
                }
                else
                {
                    // Deselecting deletes every link for the pair through VT.Exec, whose row count
                    // is not captured, so the method returns 0 even when rows were removed.
                    if (!secili)
                    {
                        VT.Exec(con, $"delete from frPlasiyerSira where CariId = {cariId} and PlasiyerId = {plasiyerId}");
                    }
                    else
                    {
                        if (mevcutSiralar.Count == 0)
                        {
                            string sqlSt = $@"INSERT INTO [dbo].[frPlasiyerSira]
                                               ([PlasiyerId]
                                               ,[CariId]
                                               ,[SiraNo])
                                         VALUES
                                               ({plasiyerId}
                                               ,{cariId}
                                               ,{siraNo})";
                            dd = con.Execute(sqlSt);
                        }
                        else
                        {
                            string sqlst = $@"UPDATE [dbo].[frPlasiyerSira]
                                           SET [PlasiyerId] = {plasiyerId}
                                              ,[CariId] = {cariId}
                                              ,[SiraNo] = {siraNo}
                                         WHERE CariId = {cariId} and PlasiyerId = {plasiyerId}";
                            dd = con.Execute(sqlst);
                        }

                    }
                }
                return dd;

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Saves a product with its full set of prices, flags and label texts. The update returns
        /// t.Id only when a row changed; the insert returns the new identity from SCOPE_IDENTITY.
        /// Every column is written from the object on both paths, so a caller that loaded only some
        /// fields overwrites the rest with default values.
        /// </summary>
        public static int EkleUrun(SqlConnection con, frUrun t)
        {
            try
            {
                int dd = 0;
                string sqlSt;
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frUrun]
                                       SET [UrunAdi] = {Format.Str(t.UrunAdi)}
                                          ,[TezgahFiyat] = {Format.Fyt(t.TezgahFiyat)}
                                          ,[MasaFiyat] = {Format.Fyt(t.MasaFiyat)}
                                          ,[PaketFiyat] = {Format.Fyt(t.PaketFiyat)}
                                          ,[OzelFiyat1] = {Format.Fyt(t.OzelFiyat1)}
                                          ,[OzelFiyat2] = {Format.Fyt(t.OzelFiyat2)}
                                          ,[OzelFiyat3] = {Format.Fyt(t.OzelFiyat3)}
                                          ,[KategoriId] = {t.KategoriId}
                                          ,[AltKategoriId] = {t.AltKategoriId}
                                          ,[BirimId] = {t.BirimId}
                                          ,[Aktif] = {Format.Bit(t.Aktif)}
                                          ,[Pos] = {Format.Bit(t.Pos)}
                                          ,[YaziciId] = {t.YaziciId}
                                          ,[KdvId] = {t.KdvId}
                                          ,[Tipi] = {t.Tipi}
                                          ,[UrunKodu] = {Format.Str(t.UrunKodu)}
                                          ,[SiraNo] = {t.SiraNo}
                                          ,[MinSeviye] = {Format.Fyt(t.MinSeviye)}
                                          ,[MaxSeviye] = {Format.Fyt(t.MaxSeviye)}
                                          ,[TeraziGrup] = {t.TeraziGrup}
                                          ,[Tartim] = {Format.Bit(t.Tartim)}
                                          ,[PluNo] = {t.PluNo}
                                          ,[Sevkiyat] = {Format.Bit(t.Sevkiyat)}
                                          ,[SevkiyatFiyati] = {Format.Fyt(t.SevkiyatFiyati)}
                                          ,[Uretim] = {Format.Bit(t.Uretim)}
                                          ,[HizliMenuId] = {t.HizliMenuId}
                                          ,[RafOmru] = {t.RafOmru}
                                          ,[KatSayi] = {Format.Fyt(t.KatSayi)}
                                          ,[PisirmeFiresi] = {Format.Fyt(t.PisirmeFiresi)}
                                          ,[EkFiyat1] = {Format.Fyt(t.EkFiyat1)}
                                          ,[EkFiyat2] = {Format.Fyt(t.EkFiyat2)}
                                          ,[EkFiyat3] = {Format.Fyt(t.EkFiyat3)}
                                          ,[EkFiyat4] = {Format.Fyt(t.EkFiyat4)}
                                          ,[EkFiyat5] = {Format.Fyt(t.EkFiyat5)}
                                          ,[EkFiyat6] = {Format.Fyt(t.EkFiyat6)}
                                          ,[SatistaMiktarSor] = {Format.Bit(t.SatistaMiktarSor)}
                                          ,[AramadaGizle] = {Format.Bit(t.AramadaGizle)}
                                          ,[SaklamaDerecesi] = {t.SaklamaDerecesi}
                                          ,[PisirmeFiresiSube] =  {Format.Fyt(t.PisirmeFiresiSube)}
                                          ,[SatistanUretim] =  {Format.Bit(t.SatistanUretim)}
                                          ,[UrunAdiEng] =  {Format.Str(t.UrunAdiEng)}
                                          ,[BarkoddaGizle] = {Format.Bit(t.BarkoddaGizle)}
                                          ,[Gs1] = {Format.Str(t.Gs1)}
                                          ,[Icindekiler] = {Format.Str(t.Icindekiler)}
                                          ,[AlerjiUyarisi] = {Format.Str(t.AlerjiUyarisi)}
                                          ,[DepolamaKosullari] = {Format.Str(t.DepolamaKosullari)}
                                          ,[TuketimOnerisi] = {Format.Str(t.TuketimOnerisi)}
                                          ,[Per] = {Format.Str(t.Per)}
                                          ,[GDAPer] = {Format.Str(t.GDAPer)}
                                          ,[BesinOgeBaslik] = {Format.Str(t.BesinOgeBaslik)}
                                          ,[Tarif] = {Format.Str(t.Tarif)}
                                          ,[IlaveZorunlu] = {Format.Bit(t.IlaveZorunlu)}
                                          ,[Sureli] = {Format.Bit(t.Sureli)}
                                          ,[Kuversiz] = {Format.Bit(t.Kuversiz)}
                                          ,[OtelBonusId] = {t.OtelBonusId}
                                          ,[Setli] = {Format.Bit(t.Setli)}
                                     WHERE Id = {t.Id}";
                    dd = con.Execute(sqlSt);
                    // A missing product on update yields 0, the same value as a failure.
                    return dd > 0 ? t.Id : 0;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frUrun]
                                               ([UrunAdi]
                                               ,[TezgahFiyat]
                                               ,[MasaFiyat]
                                               ,[PaketFiyat]
                                               ,[OzelFiyat1]
                                               ,[OzelFiyat2]
                                               ,[OzelFiyat3]
                                               ,[KategoriId]
                                               ,[AltKategoriId]
                                               ,[BirimId]
                                               ,[Aktif]
                                               ,[Pos]
                                               ,[YaziciId]
                                               ,[KdvId]
                                               ,[Tipi]
                                               ,[UrunKodu]
                                               ,[SiraNo]
                                               ,[MinSeviye]
                                               ,[MaxSeviye]
                                               ,[TeraziGrup]
                                               ,[Tartim]
                                               ,[PluNo]
                                               ,[Sevkiyat]
                                               ,[SevkiyatFiyati]
                                               ,[Uretim]
                                               ,[HizliMenuId]
                                               ,[RafOmru]
                                               ,[KatSayi]
                                               ,[PisirmeFiresi]
                                               ,[EkFiyat1]
                                               ,[EkFiyat2]
                                               ,[EkFiyat3]
                                               ,[EkFiyat4]
                                               ,[EkFiyat5]
                                               ,[EkFiyat6]
                                               ,[SatistaMiktarSor]
                                               ,[AramadaGizle]
                                               ,[SaklamaDerecesi]
                                               ,[PisirmeFiresiSube]
                                               ,[SatistanUretim]
                                               ,[UrunAdiEng]
                                               ,[BarkoddaGizle]
                                               ,[Gs1]
                                               ,[Icindekiler]
                                               ,[AlerjiUyarisi]
                                               ,[DepolamaKosullari]
                                               ,[TuketimOnerisi]
                                               ,[Per]
                                               ,[GDAPer]
                                               ,[BesinOgeBaslik]
                                               ,[Tarif]
                                               ,[IlaveZorunlu]
                                               ,[Sureli]
                                               ,[Kuversiz]
                                               ,[OtelBonusId]
                                               ,[Setli]
                                                )
                                         VALUES
                                               ({Format.Str(t.UrunAdi)}
                                               ,{Format.Fyt(t.TezgahFiyat)}
                                               ,{Format.Fyt(t.MasaFiyat)}
                                               ,{Format.Fyt(t.PaketFiyat)}
                                               ,{Format.Fyt(t.OzelFiyat1)}
                                               ,{Format.Fyt(t.OzelFiyat2)}
                                               ,{Format.Fyt(t.OzelFiyat3)}
                                               ,{t.KategoriId}
                                               ,{t.AltKategoriId}
                                               ,{t.BirimId}
                                               ,{Format.Bit(t.Aktif)}
                                               ,{Format.Bit(t.Pos)}
                                               ,{t.YaziciId}
                                               ,{t.KdvId}
                                               ,{t.Tipi}
                                               ,{Format.Str(t.UrunKodu)}
                                               ,{t.SiraNo}
                                               ,{Format.Fyt(t.MinSeviye)}
                                               ,{Format.Fyt(t.MaxSeviye)}
                                               ,{t.TeraziGrup}
                                               ,{Format.Bit(t.Tartim)}
                                               ,{t.PluNo}
                                               ,{Format.Bit(t.Sevkiyat)}
                                               ,{Format.Fyt(t.SevkiyatFiyati)}
                                               ,{Format.Bit(t.Uretim)}
                                               ,{t.HizliMenuId}
                                               ,{t.RafOmru}
                                               ,{Format.Fyt(t.KatSayi)}
                                               ,{Format.Fyt(t.PisirmeFiresi)}
                                               ,{Format.Fyt(t.EkFiyat1)}
                                               ,{Format.Fyt(t.EkFiyat2)}
                                               ,{Format.Fyt(t.EkFiyat3)}
                                               ,{Format.Fyt(t.EkFiyat4)}
                                               ,{Format.Fyt(t.EkFiyat5)}
                                               ,{Format.Fyt(t.EkFiyat6)}
                                               ,{Format.Bit(t.SatistaMiktarSor)}
                                               ,{Format.Bit(t.AramadaGizle)}
                                               ,{t.SaklamaDerecesi}
                                               ,{Format.Fyt(t.PisirmeFiresiSube)}
                                               ,{Format.Bit(t.SatistanUretim)}
                                               ,{Format.Str(t.UrunAdiEng)}
                                               ,{Format.Bit(t.BarkoddaGizle)}
                                               ,{Format.Str(t.Gs1)}
                                               ,{Format.Str(t.Icindekiler)}
                                               ,{Format.Str(t.AlerjiUyarisi)}
                                               ,{Format.Str(t.DepolamaKosullari)}
                                               ,{Format.Str(t.TuketimOnerisi)}
                                               ,{Format.Str(t.Per)}
                                               ,{Format.Str(t.GDAPer)}
                                               ,{Format.Str(t.BesinOgeBaslik)}
                                               ,{Format.Str(t.Tarif)}
                                               ,{Format.Bit(t.IlaveZorunlu)}
                                               ,{Format.Bit(t.Sureli)}
                                               ,{Format.Bit(t.Kuversiz)}
                                               ,{t.OtelBonusId}
                                               ,{Format.Bit(t.Setli)}
                                               )
                                               select SCOPE_IDENTITY()";
                    dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Inserts an invoice header and then one detail row per input line, returning the header's
        /// new id. Compared with EkleFatura it has no update path, no trigger toggling, no
        /// purchase-price update and no account refresh.
        /// </summary>
        public static int EkleFaturaTS(SqlConnection con, frFatura t, List<frFaturaDetay> satirlar)
        {
            try
            {
                int dd = 0;
                // Series and sequence numbers use ?? "", and the other texts use interpolation.
                // Either way a null becomes "" in the parameter.
                var p = new
                {
                    SeriNo = t.SeriNo ?? "",
                    SiraNo = t.SiraNo ?? "",
                    FaturaText = $"{t.FaturaText}",
                    Aciklama = $"{t.Aciklama}",
                    GuidNo = $"{t.GuidNo}",
                    Zarf = $"{t.Zarf}",
                    XmlYol = $"{t.XmlYol}",
                    PdfYol = $"{t.PdfYol}"
                };
                // ToplamTutar is written with its default ToString and commas turned into dots, so
                // 1500,75 becomes 1500.75. The new id comes from @@IDENTITY.
                string sqlSt = $@"INSERT INTO [dbo].[frFatura]
                                                                   ([CariId]
                                                                   ,[Tip]
                                                                   ,[ToplamTutar]
                                                                   ,[Tarih]
                                                                   ,[SeriNo]
                                                                   ,[SiraNo]
                                                                   ,[VadeTarihi]
                                                                   ,[KdvDahil]
                                                                   ,[GecikmeIslet]
                                                                   ,[OlusturanId]
                                                                   ,[Iade]
                                                                   ,[EvrakTipi]
																   ,[Sevk]
                                                                   ,[DipIsk]
                                                                   ,[SubeId]
                                                                   ,[Gon]
                                                                   ,[FaturaText]
                                                                   ,[Aciklama]
                                                                   ,[Elektronik]
                                                                   ,[GuidNo]
                                                                   ,[Zarf]
                                                                   ,[XmlYol]
                                                                   ,[PdfYol])
                                                             VALUES
                                                                   ({t.CariId}
                                                                   ,{t.Tip}
                                                                   ,{t.ToplamTutar.ToString().Replace(",", ".")}
                                                                   ,'{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                                                   ,@SeriNo
                                                                   ,@SiraNo
                                                                   ,'{t.VadeTarihi.ToString("yyyy-MM-dd")}'
                                                                   ,{Format.Bit(t.KdvDahil)}
                                                                   ,{Format.Bit(t.GecikmeIslet)}
                                                                   ,{t.OlusturanId}
                                                                   ,{Format.Bit(t.Iade)}
                                                                   ,{t.EvrakTipi}
																   ,{Format.Bit(t.Sevk)}
                                                                   ,{t.DipIsk}
                                                                   ,{t.SubeId}
                                                                   ,{Format.Bit(t.Gon)}
                                                                   ,@FaturaText
                                                                   ,@Aciklama
                                                                   ,{Format.Bit(t.Elektronik)}
                                                                   ,@GuidNo
                                                                   ,@Zarf
                                                                   ,@XmlYol
                                                                   ,@PdfYol
                                                                   )
                                               select @@IDENTITY";
                  dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                // Lines are saved only when the header insert returned a positive id. Otherwise
                // the method returns 0 and no lines are written.
                if(dd > 0)
                {
                    foreach (var item in satirlar)
                    {
                        // Each line is copied into a fresh object, so the caller's list is left
                        // unchanged. Fields not copied, such as DepoId, RafId and Id, keep their
                        // defaults, and Id 0 makes EkleFaturaDetay insert every line.
                        frFaturaDetay fd = new frFaturaDetay();
                        fd.BirimId = item.BirimId;
                        fd.FaturaId = dd;
                        fd.Fiyat = item.Fiyat;
                        fd.Miktar = item.Miktar;
                        fd.UrunId = item.UrunId;
                        fd.Isk1 = item.Isk1;
                        fd.Isk2 = item.Isk2;
                        fd.Isk3 = item.Isk3;
                        fd.TepsiBarkod = item.TepsiBarkod;
                        fd.KoliBarkod = item.KoliBarkod;
                        fd.Parca = item.Parca;
                        fd.AlisFatId = item.AlisFatId;
                        fd.KdvOran = item.KdvOran;
                        fd.Aciklama = item.Aciklama;

                        // The id returned by EkleFaturaDetay is not checked. A failed line is
                        // logged inside that method, and the loop goes on with the remaining
                        // lines.
                        EkleFaturaDetay(con, fd);
                    }
                }
               

                return dd;
            }
            catch (Exception hata) { Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ""); return 0; }

        }

        /// <summary>
        /// Saves an invoice with its lines. Purchase invoices first push each line's prices onto
        /// the product. Both invoice triggers are then switched off; the header is updated (also
        /// renaming matching POS receipts) or inserted; the lines are saved; the triggers are
        /// re-enabled and the account is refreshed. It returns the invoice id, or 0 on failure.
        /// </summary>
        public static int EkleFatura(SqlConnection con, frFatura t, List<frFaturaDetay> satirlar)
        {
            try
            {
                int dd = 0;
                // Only invoices whose Tip equals FaturaTip.Alis reach the price step. It runs
                // before the invoice itself is written, so those prices stay changed even if the
                // invoice save fails later.
                if (t.Tip == (int)Enums.FaturaTip.Alis)
                {
                    foreach (var x in satirlar)
                    {
                        // OzelFiyat3 receives the VAT-inclusive unit price, and OzelFiyat1
                        // receives the line's Fiyat. Example: KdvliTutar 120 and Miktar 10 give k
                        // = 12. Both updates for a product go out in one batch.
                        var k = x.KdvliTutar / x.Miktar;
                        string sqlFiyat = $"update frUrun set OzelFiyat1 = {Format.Dec(x.Fiyat)} where Id = {x.UrunId}\r\n" +
                            $"update frUrun set OzelFiyat3 = {Format.Dec(k)} where Id = {x.UrunId}";
                        con.Execute(sqlFiyat);
                    }
                }

                var p = new
                {
                    SeriNo = t.SeriNo ?? "",
                    SiraNo = t.SiraNo ?? "",
                    FaturaText = $"{t.FaturaText}",
                    Aciklama = $"{t.Aciklama}",
                    GuidNo = $"{t.GuidNo}",
                    Zarf = $"{t.Zarf}",
                    XmlYol = $"{t.XmlYol}",
                    PdfYol = $"{t.PdfYol}"
                };

                // Both frFatura triggers are disabled before the branch. Each branch re-enables
                // both in its own finally.
                VT.Exec(con, "ALTER TABLE frFatura DISABLE TRIGGER trg_ListCari_frFatura_Insert");
                VT.Exec(con, "ALTER TABLE frFatura DISABLE TRIGGER trg_ListCari_frFatura_Update");
                if (t.Id > 0)
                {
                    try
                    {
                        // The stored invoice is read before the update, because its old
                        // SeriNo/SiraNo are needed to find the POS receipts of this branch that
                        // carry them. Those receipts are switched to the new pair so they follow
                        // the renumbering.
                        frFatura eskiFatura = VT.FaturaBilgi(con, t.Id);
                        if(eskiFatura != null)
                        {
                            string sqlPos = $"update frFis set Seri = @SeriNo, Sira = @SiraNo where Seri = @EskiSeri and Sira = @EskiSira and SubeId = {t.SubeId}";
                            con.Execute(sqlPos, new { SeriNo = t.SeriNo ?? "", SiraNo = t.SiraNo ?? "", EskiSeri = eskiFatura.SeriNo ?? "", EskiSira = eskiFatura.SiraNo ?? "" });
                        }
                        string sqlSt = $@"UPDATE [dbo].[frFatura]
                                       SET [CariId] = {t.CariId}
                                          ,[Tip] ={t.Tip}
                                          ,[ToplamTutar] = {Format.Dec(t.ToplamTutar)}
                                          ,[Tarih] = '{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                          ,[SeriNo] = @SeriNo
                                          ,[SiraNo] = @SiraNo
                                          ,[VadeTarihi] = '{t.VadeTarihi.ToString("yyyy-MM-dd")}'
                                          ,[KdvDahil] = {Format.Bit(t.KdvDahil)}
                                          ,[GecikmeIslet] = {Format.Bit(t.GecikmeIslet)}
                                          ,[OlusturanId] = {t.OlusturanId}
                                          ,[Iade] = {Format.Bit(t.Iade)}
                                          ,[EvrakTipi] = {t.EvrakTipi}
										  ,[Sevk] = {Format.Bit(t.Sevk)}
                                          ,[DipIsk] = {t.DipIsk}
                                          ,[SubeId] = {t.SubeId}
                                          ,[Gon] = {Format.Bit(t.Gon)}
                                          ,[FaturaText] = @FaturaText
                                          ,[Aciklama] = @Aciklama
                                          ,[Elektronik] = {Format.Bit(t.Elektronik)}
                                          ,[GuidNo] = @GuidNo
                                          ,[Zarf] = @Zarf
                                          ,[XmlYol] = @XmlYol
                                          ,[PdfYol] = @PdfYol
                                     WHERE Id = {t.Id}";
                        dd = con.Execute(sqlSt, p);
                        // Each line is tagged with this invoice's id on the caller's own object.
                        // EkleFaturaDetay then updates lines with a positive Id and inserts the
                        // rest. Existing lines missing from satirlar are not touched by this
                        // method.
                        foreach (var x in satirlar)
                        {
                            x.FaturaId = t.Id;
                            EkleFaturaDetay(con, x);
                        }



                        // CariId is written again by a separate UPDATE after the header and lines
                        // have been saved, while the triggers are still disabled.
                        string sqlCari = $"update frFatura set CariId = {t.CariId} where Id = {t.Id}";
                        con.Execute(sqlCari);
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frFatura ENABLE TRIGGER trg_ListCari_frFatura_Insert");
                        VT.Exec(con, "ALTER TABLE frFatura ENABLE TRIGGER trg_ListCari_frFatura_Update");
                    }
                    // The account refresh runs after the triggers are back on, and only when the
                    // update path did not throw.
                    VT.CariListYenileTek(con, t.CariId);
                    return t.Id;


                }
                else
                {
                    try
                    {
                        string sqlSt = $@"INSERT INTO [dbo].[frFatura]
                                                                   ([CariId]
                                                                   ,[Tip]
                                                                   ,[ToplamTutar]
                                                                   ,[Tarih]
                                                                   ,[SeriNo]
                                                                   ,[SiraNo]
                                                                   ,[VadeTarihi]
                                                                   ,[KdvDahil]
                                                                   ,[GecikmeIslet]
                                                                   ,[OlusturanId]
                                                                   ,[Iade]
                                                                   ,[EvrakTipi]
																   ,[Sevk]
                                                                   ,[DipIsk]
                                                                   ,[SubeId]
                                                                   ,[Gon]
                                                                   ,[FaturaText]
                                                                   ,[Aciklama]
                                                                   ,[Elektronik]
                                                                   ,[GuidNo]
                                                                   ,[Zarf]
                                                                   ,[XmlYol]
                                                                   ,[PdfYol])
                                                             VALUES
                                                                   ({t.CariId}
                                                                   ,{t.Tip}
                                                                   ,{t.ToplamTutar.ToString().Replace(",", ".")}
                                                                   ,'{t.Tarih.ToString("yyyy-MM-dd HH:mm:ss")}'
                                                                   ,@SeriNo
                                                                   ,@SiraNo
                                                                   ,'{t.VadeTarihi.ToString("yyyy-MM-dd")}'
                                                                   ,{Format.Bit(t.KdvDahil)}
                                                                   ,{Format.Bit(t.GecikmeIslet)}
                                                                   ,{t.OlusturanId}
                                                                   ,{Format.Bit(t.Iade)}
                                                                   ,{t.EvrakTipi}
																   ,{Format.Bit(t.Sevk)}
                                                                   ,{t.DipIsk}
                                                                   ,{t.SubeId}
                                                                   ,{Format.Bit(t.Gon)}
                                                                   ,@FaturaText
                                                                   ,@Aciklama
                                                                   ,{Format.Bit(t.Elektronik)}
                                                                   ,@GuidNo
                                                                   ,@Zarf
                                                                   ,@XmlYol
                                                                   ,@PdfYol
                                                                   )
                                               select @@IDENTITY";
                        dd = con.Query<int>(sqlSt, p).FirstOrDefault();
                        // Lines are saved only when the header insert produced an id. The CariId
                        // update and the account refresh below still run when dd is 0.
                        if (dd > 0)
                        {
                            foreach (var item in satirlar)
                            {
                                // As in EkleFaturaTS, each input line is copied into a new object
                                // with the new FaturaId. The caller's list is not modified, and
                                // uncopied fields such as DepoId and RafId stay at their defaults.
                                frFaturaDetay fd = new frFaturaDetay();
                                fd.BirimId = item.BirimId;
                                fd.FaturaId = dd;
                                fd.Fiyat = item.Fiyat;
                                fd.Miktar = item.Miktar;
                                fd.UrunId = item.UrunId;
                                fd.Isk1 = item.Isk1;
                                fd.Isk2 = item.Isk2;
                                fd.Isk3 = item.Isk3;
                                fd.TepsiBarkod = item.TepsiBarkod;
                                fd.KoliBarkod = item.KoliBarkod;
                                fd.Parca = item.Parca;
                                fd.AlisFatId = item.AlisFatId;
                                fd.KdvOran = item.KdvOran;
                                fd.Aciklama = item.Aciklama;

                                EkleFaturaDetay(con, fd);
                            }
                        }

                        string sqlCari = $"update frFatura set CariId = {t.CariId} where Id = {dd}";
                        con.Execute(sqlCari);
                    }
                    finally
                    {
                        VT.Exec(con, "ALTER TABLE frFatura ENABLE TRIGGER trg_ListCari_frFatura_Insert");
                        VT.Exec(con, "ALTER TABLE frFatura ENABLE TRIGGER trg_ListCari_frFatura_Update");
                    }
                    // The insert path also refreshes the account only after both triggers have
                    // been re-enabled, and returns the new header id.
                    VT.CariListYenileTek(con, t.CariId);
                    return dd;
                }
               
            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
        /// <summary>
        /// Saves a shipment through the iu_frSevkiyat stored procedure, which receives every field
        /// including Id. The procedure itself therefore chooses between insert and update, and the
        /// method returns the first integer it selects, or 0.
        /// </summary>
        public static int EkleSevkiyat(SqlConnection con, frSevkiyat t)
        {
            try
            {
                int dd = 0;
                string ptSt = "iu_frSevkiyat";
                var d = new
                {
                    Id = t.Id,
                    Tarih = t.Tarih,
                    CariId = t.CariId,
                    PlasiyerId = t.PlasiyerId,
                    ServisId = t.ServisId,
                    UrunId = t.UrunId,
                    KdvDurumu = t.KdvDurumu,
                    Fiyat = t.Fiyat,
                    Miktar = t.Miktar,
                    Iade = t.Iade,
                    Tahsilat = t.Tahsilat,
                    IrsaliyeSeri = t.IrsaliyeSeri,
                    IrsaliyeSira = t.IrsaliyeSira,
                    FaturaSeri = t.FaturaSeri,
                    FaturaSira = t.FaturaSira,
                    CekTahsilat = t.CekTahsilat,
                    BankaTahsilat = t.BankaTahsilat,
                    SubeId = t.SubeId

                };
                // A timeout of int.MaxValue lets the procedure run as long as it needs.
                // FirstOrDefault yields 0 if the procedure returns no row.
                dd = con.Query<int>(ptSt, d, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).FirstOrDefault();
                return dd;
            }
            catch (Exception hata) { Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ""); return 0; }


        }
        /// <summary>
        /// Saves one invoice line. Both invoice savers call it for every line; the update path
        /// returns t.Id, the insert returns the new identity, and failures are logged and give 0
        /// without stopping the caller's loop.
        /// </summary>
        public static int EkleFaturaDetay(SqlConnection con, frFaturaDetay t)
        {
            try
            {
                int dd = 0;
                string sqlSt;
                // A positive Id rewrites every column of that line, including FaturaId, so a line
                // can be moved to another invoice this way.
                if (t.Id > 0)
                {
                    sqlSt = $@"UPDATE [dbo].[frFaturaDetay]
                                       SET [FaturaId] = {t.FaturaId}
                                          ,[UrunId] = {t.UrunId}
                                          ,[Fiyat] = {Format.Dec(t.Fiyat)}
                                          ,[BirimId] = {t.BirimId}
                                          ,[Miktar] = {Format.Dec(t.Miktar)}
                                          ,[Aciklama] = {Format.Str(t.Aciklama)}
                                          ,[DepoId] = {t.DepoId}
                                          ,[RafId] = {t.RafId}
                                          ,[Isk1] = {Format.Dec(t.Isk1)}
                                          ,[Isk2] = {Format.Dec(t.Isk2)}
                                          ,[Isk3] = {Format.Dec(t.Isk3)}
                                          ,[TepsiBarkod] = {Format.Str(t.TepsiBarkod)}
                                          ,[KoliBarkod] = {Format.Str(t.KoliBarkod)}
                                          ,[Parca] = {t.Parca}
                                          ,[AlisFatId] = {t.AlisFatId}
                                          ,[KdvOran] = {t.KdvOran}
                                     WHERE Id = {t.Id}";
                    dd = con.Execute(sqlSt);
                    return t.Id;
                }
                else
                {
                    sqlSt = $@"INSERT INTO [dbo].[frFaturaDetay]
                                                   ([FaturaId]
                                                   ,[UrunId]
                                                   ,[Fiyat]
                                                   ,[BirimId]
                                                   ,[Miktar]
                                                   ,[Aciklama]
                                                   ,[DepoId]
                                                   ,[RafId]
                                                   ,[Isk1]
                                                   ,[Isk2]
                                                   ,[Isk3]
                                                   ,[TepsiBarkod]
                                                   ,[KoliBarkod]
                                                   ,[Parca]
                                                   ,[AlisFatId]
                                                   ,[KdvOran])
                                             VALUES
                                                   ({t.FaturaId}
                                                   ,{t.UrunId}
                                                   ,{Format.Dec(t.Fiyat)}
                                                   ,{t.BirimId}
                                                   ,{Format.Dec(t.Miktar)}
                                                   ,{Format.Str(t.Aciklama)}
                                                   ,{t.DepoId}
                                                   ,{t.RafId}
                                                   ,{Format.Dec(t.Isk1)}
                                                   ,{Format.Dec(t.Isk2)}
                                                   ,{Format.Dec(t.Isk3)}
                                                   ,{Format.Str(t.TepsiBarkod)}
                                                   ,{Format.Str(t.KoliBarkod)}
                                                   ,{t.Parca}
                                                   ,{t.AlisFatId}
                                                   ,{t.KdvOran}
                                                    )
                                               select SCOPE_IDENTITY()";
                    // SCOPE_IDENTITY is read in the same batch as the INSERT, so the returned id
                    // belongs to this line even when other sessions insert lines at the same time.
                    dd = con.Query<int>(sqlSt).FirstOrDefault();
                    return dd;
                }

            }
            catch (Exception hata)
            {
                Log.Yzdb(con,hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }
    }
}
