/*
 * Sales-bill, payment, print-state, daily-balance and account-movement routines for the shared VT
 * class, all run against an open SqlConnection passed in by the caller. A bill is the set of frFis
 * rows that share a FisNo, and each row is one line with its own Id. Sat adds lines,
 * FazlaParaKontrol checks an amount against what is still unpaid, and OdemeAl records a payment
 * through OdemeIdAl before tying bill lines to it. Most queries are scoped to Ayar.SubeId, and
 * payments record Login.KullaniciId as cashier. Each public method catches every exception, logs
 * it through Log.Yzdb with its class and method name, and returns false, 0, null or an empty list,
 * so callers see failure only as that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using System.Data;
using System.Reflection;
using System.Drawing.Printing;
using RestSharp;
using Newtonsoft.Json;
using System.Net.Http;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Builds kitchen-ticket rows for the single frFis line secilenId. The line is read through
        /// sp_FisEklenenModelTezgah when Ayar.BekletteMutfakFisi is set, otherwise through
        /// sp_FisEklenenModel. The mik and iptal arguments replace the quantity and cancel flag.
        /// Example: "Tost" with add-on "Kaşar" (YaziciId 0) and add-on "Çay" (YaziciId 3, printer
        /// found) gives two rows: first "Çay" on printer 3 flagged FarkliYazici, then "Tost -
        /// Kaşar" on the line's own printer. Returns an empty list when the procedure yields no row
        /// or anything throws.
        /// </summary>
        public static List<MutfakFisModel> FisUrunEkle(SqlConnection con, int secilenId, decimal mik, bool iptal)
        {
            try
            {
                List<MutfakFisModel> ret = new List<MutfakFisModel>();
                List<MutfakFisModel> ekranda = new List<MutfakFisModel>();
                List<MutfakFisModel> farkli = new List<MutfakFisModel>();
                var param = new { fisId = secilenId, salonGorunmesin = Ayar.MutfakFisindeSalonGorunmesin };
                string sqlProc = "sp_FisEklenenModel";
                if (Ayar.BekletteMutfakFisi)
                {
                    sqlProc = "sp_FisEklenenModelTezgah";
                }
                // Only the first row the procedure returns is used; no row means an empty result.
                var selec = con.Query<MutfakFisModel>(sqlProc, param, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                if (selec != null)
                {
                    List<frFisIlave> fisIlaveleri = FisIlaveBilgi(con, secilenId);
                    foreach (var item in fisIlaveleri)
                    {
                        // An add-on whose IlaveBilgi lookup is null is skipped entirely. So is one
                        // whose printer Bilgi.Yazici cannot find: it gets no row and is not added
                        // to the name.
                        frIlave ilv = IlaveBilgi(con, item.IlaveId);
                        if (ilv != null)
                        {
                            // Add-ons with no printer of their own are printed inside the main
                            // product's name, appended in the order FisIlaveBilgi returns them.
                            if (ilv.YaziciId == 0)
                            {
                                selec.UrunAdi = selec.UrunAdi + " - " + ilv.IlaveAdi;
                                continue;
                            }
                            else
                            {
                                frYazici yazici = Bilgi.Yazici(con, ilv.YaziciId);
                                if (yazici != null)
                                {
                                    // Each separately printed add-on copies the bill details from
                                    // the main line but takes its own name, printer and Id. It
                                    // uses the same quantity mik as the main line.
                                    var m = new MutfakFisModel();
                                    m.Aciklama = selec.Aciklama;
                                    m.Birim = selec.Birim;
                                    m.FisId = selec.FisId;
                                    m.FisNo = selec.FisNo;
                                    m.Garson = selec.Garson;
                                    m.Masa = selec.Masa;
                                    m.Miktar = mik;
                                    m.Salon = selec.Salon;
                                    m.SalonMasa = selec.SalonMasa;
                                    m.UrunAdi = ilv.IlaveAdi;
                                    m.Iptal = iptal;
                                    m.Yazici = yazici.YaziciAdi;
                                    m.YaziciId = yazici.Id;
                                    m.FarkliYazici = true;
                                    farkli.Add(m);
                                }
                                
                            }
                        }
                    }
                    // The main row is built after the loop so its UrunAdi already carries the
                    // appended add-on names. FarkliYazici is not set on it, which is what sets it
                    // apart from the add-on rows.
                    var model = new MutfakFisModel();
                    model.Aciklama = selec.Aciklama;
                    model.Birim = selec.Birim;
                    model.FisId = selec.FisId;
                    model.FisNo = selec.FisNo;
                    model.Garson = selec.Garson;
                    model.Masa = selec.Masa;
                    model.Miktar = mik;
                    model.Salon = selec.Salon;
                    model.SalonMasa = selec.SalonMasa;
                    model.UrunAdi = selec.UrunAdi;
                    model.Iptal = iptal;
                    model.Yazici = selec.Yazici;
                    model.YaziciId = selec.YaziciId;
                    ekranda.Add(model);
                    // Add-on rows for other printers come first in the result, and the main line
                    // comes last.
                    ret.AddRange(farkli);
                    ret.AddRange(ekranda);
                    return ret;
                }
                return new List<MutfakFisModel>();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<MutfakFisModel>();
            }
        }

        public static bool FazlaParaKontrol(SqlConnection con, int fisNo, decimal mik, int cariId, int subeId, int bolge)
        {
            try
            {
                if(fisNo > 0)
                {
                    decimal odenen = 0;
                    List<frOdeme> lstOdeme = OdenenBilgi(con, fisNo, subeId, bolge);
                    List<frFis> fisBilgi = SatisBilgi(con, fisNo, cariId, subeId, false, 0);
                    // A null payment list counts as nothing paid yet.
                    if(lstOdeme != null)
                        odenen = lstOdeme.Sum(u => u.Tutar);
                    if(fisBilgi != null)
                    {
                        decimal top = fisBilgi.Sum(u => u.Tutar);
                        if(mik <= (fisBilgi.Sum(u => u.Tutar) - odenen))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// True when the line with this Id in the current branch has Yazdirildi = 1. Say returns
        /// the count of matching rows, and any count above zero counts as printed.
        /// </summary>
        public static bool YazdirildiMi(SqlConnection con, int fisId)
        {
            try
            {
                var sayi = Say(con, $@"select count(Id) from frFis where Id = {fisId} and Yazdirildi = 1 and SubeId = {Ayar.SubeId}");
                if (sayi > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Lists the product names of the printed lines of bill fisNo in the current branch.
        /// Grouping by UrunAdi returns each name once, even when several lines share a product.
        /// </summary>
        public static List<string> YazdirilmisUrunleri(SqlConnection con, int fisNo)
        {
            try
            {
                var sql = $@"select u.UrunAdi from frFis f
                                inner join frUrun u on u.Id = f.UrunId
                                where f.FisNo = {fisNo} and f.Yazdirildi = 1 and f.SubeId = {Ayar.SubeId}
                                group by u.UrunAdi";
                var res = con.Query<string>(sql).ToList();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<string>();
            }
        }

        /// <summary>
        /// Same check as YazdirildiMi but across a whole bill: true as soon as any line with this
        /// FisNo in the current branch has been printed.
        /// </summary>
        public static bool YazdirildiMiFis(SqlConnection con, int fisNo)
        {
            try
            {
                var sayi = Say(con, $@"select count(Id) from frFis where FisNo = {fisNo} and Yazdirildi = 1 and SubeId = {Ayar.SubeId}");
                if (sayi > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Hands the line Id, tip and quantity to SP_FisMiktar for the current branch. The result
        /// comes from ExecProc, so true only means the procedure ran without an exception, not that
        /// any quantity changed.
        /// </summary>
        public static bool FisMiktar(SqlConnection con, int fisid, string tip, decimal gelenMiktar)
        {
            try
            {
                var param = new { fisid, tip, gelenMiktar, subeId = Ayar.SubeId };
                var sonuc = ExecProc(con, "SP_FisMiktar", param);
                return sonuc;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Records a payment of mik on bill fisNo and links bill lines to it. The order is: check
        /// that the bill exists, create the payment, mark lines for bolge &gt; 0, move the bill to
        /// cariId, apply the selection rules, then refresh the account list. The payment is stored
        /// under Ayar.SubeId, while the subeId argument only scopes the SatisBilgi lookup. Returns
        /// false for a non-positive fisNo, a null line list, a failed payment insert or any
        /// exception.
        /// </summary>
        public static bool OdemeAl(SqlConnection con, int fisNo, int odemeYon, int doviztipi, int kuver, decimal mik, int cariId, List<int> secilenIdler, int subeId, int bolge)
        {
            try
            {
                if(fisNo > 0)
                {
                    List<frFis> fisBilgi = SatisBilgi(con, fisNo, cariId, subeId, false, bolge);
                    if(fisBilgi != null)
                    {
                        var param = new { tutar = mik, fisNo, odemeYeri = odemeYon, kasiyerId = Login.KullaniciId, dovizTipi = doviztipi, kuver, subeId = Ayar.SubeId, cariId, bolge };
                        int odemeId = OdemeIdAl(con, param);
                        // No payment recorded: no line is marked as taken or tied to it.
                        if (odemeId <= 0)
                            return false;
                        // For a region bill, every line SatisBilgi returned is marked as taken one
                        // Id at a time. These updates run before, and outside, the trigger off/on
                        // pairs further down.
                        if(bolge > 0)
                        {
                            foreach(var fis in fisBilgi)
                            {
                                Exec(con, $@"update frFis set Alindi = 1, OdemeId = {odemeId}, KasiyerId = {Login.KullaniciId} where Id = {fis.Id} and SubeId = {Ayar.SubeId}");
                            }
                        }
                        if(cariId > 0)
                        {
                            // Every frFis update in this method runs with
                            // trg_ListCari_frFis_Update disabled; the balance that trigger would
                            // keep is refreshed once by CariListYenileTek at the end instead. Exec
                            // logs and swallows its own errors, so each enable runs.
                            Exec(con, $@"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                            // Moves every line of the bill, in the current branch, onto the given
                            // account.
                            Exec(con, $@"update frFis set CariId = {cariId} where FisNo = {fisNo} and SubeId = {Ayar.SubeId}");
                            Exec(con, $@"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                        }
                        // A non-empty selection marks only those line Ids as taken. A null or
                        // empty selection instead ties the payment and cashier to every line of
                        // the bill without setting Alindi. The null and empty blocks below do the
                        // same thing for those two cases.
                        if(secilenIdler != null)
                        {
                            if(secilenIdler.Count > 0)
                            {
                                Exec(con, $@"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                                foreach(var id in secilenIdler)
                                {
                                    Exec(con, $@"update frFis set Alindi = 1, OdemeId = {odemeId}, KasiyerId = {Login.KullaniciId} where Id = {id} and SubeId = {Ayar.SubeId}");
                                }
                                Exec(con, $@"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                            }
                        }
                        if(secilenIdler == null)
                        {
                            Exec(con, $@"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                            Exec(con, $@"update frFis set OdemeId = {odemeId}, KasiyerId = {Login.KullaniciId} where FisNo = {fisNo} and SubeId = {Ayar.SubeId}");
                            Exec(con, $@"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                        }
                        if(secilenIdler != null)
                        {
                            if (secilenIdler.Count == 0)
                            {
                                Exec(con, $@"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                                Exec(con, $@"update frFis set OdemeId = {odemeId}, KasiyerId = {Login.KullaniciId} where FisNo = {fisNo} and SubeId = {Ayar.SubeId}");
                                Exec(con, $@"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                            }                                
                        }
                        // Runs whether or not a cariId was given, so it is also called with 0.
                        CariListYenileTek(con, cariId);
                            
                        // The earlier early return already excluded non-positive ids, so reaching
                        // here means true.
                        return odemeId > 0;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Takes a payment with an explicit date trh. After the same fisNo and SatisBilgi checks
        /// (lines read with bolge 0), everything else is left to SP_OdemeAlWithTarih. Unlike
        /// OdemeAl, no lines are marked here, no triggers are toggled and CariListYenileTek is not
        /// called. True only means the procedure did not throw.
        /// </summary>
        public static bool OdemeAlWithTarih(SqlConnection con, int fisNo, int odemeYon, int doviztipi, int kuver, decimal mik, DateTime trh, int cariId, int subeId)
        {
            try
            {
                if (fisNo > 0)
                {
                    List<frFis> fisBilgi = SatisBilgi(con, fisNo, cariId, subeId, false, 0);
                    if (fisBilgi != null)
                    {
                        var param = new { tutar = mik, fisNo, odemeYeri = odemeYon, kasiyerId = Login.KullaniciId, dovizTipi = doviztipi, kuver, subeId = Ayar.SubeId, trh, cariId };
                        var sonuc = ExecProc(con, "SP_OdemeAlWithTarih", param);                            
                        return sonuc;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Runs a stored procedure and returns the first column of its first row as an int. It
        /// returns 0 both when the procedure yields no rows and when it throws, so a genuine 0
        /// cannot be told apart from a failure. The procedure name is passed to the log.
        /// </summary>
        public static int ExecProcInt(SqlConnection con, string procName, object param)
        {
            try
            {
                var data = con.Query<int>(procName, param, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                return data;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name, procName);
                return 0;
            }
        }
        /// <summary>
        /// Adds a product line to bill fisNo through SP_FisEkle and returns the new line Id that
        /// the procedure gives back. It returns 0 when the procedure yields no row or anything
        /// throws. The trigger is re-enabled in the inner finally before the outer catch logs the
        /// error.
        /// </summary>
        public static int Sat(SqlConnection con, int urunid, decimal urunfiyat, int fisNo, int masaId, int garsonId, bool ustuneEkle, decimal mik, string aciklama, int bolge)
        {
            // The region is sent only when Ayar.MasaBolge is on; otherwise 0 is passed. The @ in
            // @mik is C# identifier syntax, so the parameter still reaches the procedure as mik.
            var param = new { urunid, urunfiyat, fisNo, masaId, garsonId, ustuneEkle, @mik = mik, aciklama, subeId = Ayar.SubeId, bolge = Ayar.MasaBolge ? bolge : 0 };
            int fisId = 0;
            try
            {
                // The insert trigger is turned off only around SP_FisEkle, and back on even if
                // the procedure throws.
                Exec(con, $@"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Insert");
                try
                {
                    fisId = con.Query<int>("SP_FisEkle", param, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                }
                finally
                {
                    Exec(con, $@"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Insert");
                }
                return fisId;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return 0;
            }
        }
        /// <summary>
        /// Runs SP_OdemeAl with whatever parameter object the caller builds and returns the payment
        /// Id from its first row. It returns 0 on no row or any exception, and OdemeAl treats any
        /// value of 0 or below as no payment recorded.
        /// </summary>
        public static int OdemeIdAl(SqlConnection con, object param)
        {
            int odemeId = 0;
            try
            {
                odemeId = con.Query<int>("SP_OdemeAl", param, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                return odemeId;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return 0;
            }
        }

        /// <summary>
        /// Runs the stored procedure named by sorgu and discards any row it returns. True means
        /// only that no exception was raised. The procedure name goes into the log on failure.
        /// </summary>
        public static bool ExecProc(SqlConnection con, string sorgu, object param)
        {
            try
            {
                con.Query(sorgu, param, null, true, int.MaxValue, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name, sorgu);
                return false;
            }
        }

        /// <summary>
        /// Lists the halls of type 1 in the current branch that have at least one frFis line on one
        /// of their tables, one entry per hall thanks to the grouping. Three halls are then dropped
        /// by exact, case-sensitive name comparison in C#, after the query has run.
        /// </summary>
        public static List<frSalon> AcikSalonlar(SqlConnection con)
        {
            try
            {
                var sql = $@"select s.Id, s.Salon from frFis f
                                    inner join frMasa m on m.Id = f.MasaId
                                    inner join frSalon s on s.Id = m.SalonId
                                    where s.Tip = 1 and s.SubeId = {Ayar.SubeId}
                                    group by s.Id, s.Salon";
                var res = con.Query<frSalon>(sql).Where(u =>
                    u.Salon != "ESNAF"
                    &&
                    u.Salon != "PERSONEL"
                    &&
                    u.Salon != "IDARE"
                ).ToList();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<frSalon>();
            }
        }

        /// <summary>
        /// Gets the frHesapBagla row for the calendar day of trh, inserting one with Teslimat and
        /// Acik at 0 if none exists yet. When upd is set, that row's Teslimat and Acik are
        /// overwritten with the given values. The returned object is read before the update, so it
        /// carries the old values. Example: a stored Teslimat of 100 updated with 250 leaves 250 in
        /// the table but returns 100. Returns null on any exception.
        /// </summary>
        public static frHesapBagla GunHesabi(SqlConnection con, DateTime trh, decimal teslimat, decimal acik, bool upd)
        {
            try
            {
                var sql = $@"select * from frHesapBagla where Tarih = '{trh.ToString("yyyy-MM-dd")}'";
                var res = con.Query<frHesapBagla>(sql).FirstOrDefault();
                if (res == null)
                {
                    var ekle = $@"INSERT INTO [dbo].[frHesapBagla]
                                   ([Tarih]
                                   ,[Teslimat]
                                   ,[Acik])
                             VALUES
                                   ('{trh.ToString("yyyy-MM-dd")}'
                                   ,0
                                   ,0) select SCOPE_IDENTITY()";
                    // Execute returns the affected row count, so a count above zero means the
                    // insert happened and the row is read back with the same date query. If the
                    // row cannot be read, res stays null, and with upd set, res.Id throws into the
                    // catch, which returns null.
                    int num = con.Execute(ekle);
                    if (num > 0)
                    {
                        res = con.Query<frHesapBagla>(sql).FirstOrDefault();
                    }
                }
                if (upd)
                {
                    var update = $@"UPDATE [dbo].[frHesapBagla]
                                           SET [Teslimat] = '{Format.Dec(teslimat)}'
                                              ,[Acik] = '{Format.Dec(acik)}'
                                         WHERE Id = {res.Id}";
                    con.Execute(update);
                }
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Sums Acik over every day strictly before trh; isnull turns an empty set into 0. Example:
        /// days with Acik 30, 20 and 10, queried with the third day as trh, give 50.
        /// </summary>
        public static decimal YekunAcik(SqlConnection con, DateTime trh)
        {
            try
            {
                var sql = $@"select isnull((sum(Acik)),0) from frHesapBagla where Tarih < '{trh.ToString("yyyy-MM-dd")}'";
                decimal yekun = con.ExecuteScalar<decimal>(sql);
                return yekun;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return 0.00m;
            }
        }

        /// <summary>
        /// Reports bill fisNo as printed through sp_AdisyonYazdirildi, passing the current user as
        /// kasiyerid. True only when the procedure returns a positive int. The bill number is
        /// written to the log on failure.
        /// </summary>
        public static bool AdisyonYazdirildi(SqlConnection con, int fisNo)
        {
            try
            {
                var param = new { fisNo, @kasiyerid = Login.KullaniciId };
                var response = con.Query<int>("sp_AdisyonYazdirildi", param, null, true, int.MaxValue, CommandType.StoredProcedure).FirstOrDefault();
                if (response > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name, fisNo.ToString());
                return false;
            }
        }

        /// <summary>
        /// Only expense types marked Aktif are listed, with every column.
        /// </summary>
        public static List<frMasrafTipi> ListMasrafTipi(SqlConnection con)
        {
            try
            {
                string sql = $@"select * from frMasrafTipi where Aktif = 1";
                var res = con.Query<frMasrafTipi>(sql).ToList();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<frMasrafTipi>();
            }
        }

        /// <summary>
        /// Returns the expense type with this Id, whatever its Aktif flag, or null when none
        /// matches or the query fails.
        /// </summary>
        public static frMasrafTipi MasrafTipiBilgi(SqlConnection con, int id)
        {
            try
            {
                string sql = $@"select * from frMasrafTipi where Id = {id}";
                var res = con.Query<frMasrafTipi>(sql).FirstOrDefault();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return null;
            }
        }
        /// <summary>
        /// Lists expense movements (Masraf = 1) whose source is bankaId in the given branch subeId,
        /// not Ayar.SubeId. bas and bit pass through Tarih.GunBasi and Tarih.GunSonu and are
        /// formatted to the second. SQL between includes both ends.
        /// </summary>
        public static List<frBankaHareket> BankaMasrafHareketler(SqlConnection con, DateTime bas, DateTime bit, int bankaId, int subeId)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                string sql = $@"select * from frBankaHareket 
                                where KaynakId = {bankaId} 
                                and Tarih between '{bas.ToString("yyyy-MM-dd HH:mm:ss")}' 
                                and '{bit.ToString("yyyy-MM-dd HH:mm:ss")}'
                                and Masraf = 1 and SubeId = {subeId}";
                var res = con.Query<frBankaHareket>(sql).ToList();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<frBankaHareket>();
            }
        }

        /// <summary>
        /// Lists non-expense transfers for account cariId: first those where it is the source, then
        /// those where it is the target. Each row carries both sides' frCari Tip and SubeKodu, with
        /// 0 or an empty string when the side has no frCari row. For a bank account, some transfers
        /// are then filtered out. For a bank salary account, payroll bank payments are also
        /// appended. If CariBilgi finds no account, reading its Tip throws, and the catch returns
        /// an empty list.
        /// </summary>
        public static List<frBankaHareket> CariVirmanHareketleri(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                string sql = $@"select
                                b.*,
                                isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                isnull(((select Tip from frCari where Id = b.HedefId)),0) as HedefCariTip,
                                isnull(((select SubeKodu from frCari where Id = b.KaynakId)),'') as KaynakBankaKodu,
                                isnull(((select SubeKodu from frCari where Id = b.HedefId)),'') as HedefBankaKodu
                                from frBankaHareket b
                                where b.KaynakId = {cariId} 
                                and b.Tarih between '{bas.ToString("yyyy-MM-dd HH:mm:ss")}' and '{bit.ToString("yyyy-MM-dd HH:mm:ss")}'
                                and b.Masraf = 0 and b.SubeId = {subeId}";
                var res = con.Query<frBankaHareket>(sql).ToList();
                // The second query is the same text with the where clause's KaynakId swapped for
                // HedefId, so the result holds movements where the account is the source and then
                // those where it is the target. The subselects keep describing each side.
                sql = sql.Replace("where b.KaynakId", "where b.HedefId");
                var hedefHareketler = con.Query<frBankaHareket>(sql).ToList();
                res.AddRange(hedefHareketler);

                List<frBankaHareket> lst = new List<frBankaHareket>();
                var cari = CariBilgi(con, cariId);
                foreach(var h in res)
                {
                    bool sil = false;
                    // A transfer is dropped only when the account itself is a bank and both sides
                    // are banks whose SubeKodu values resolve, through CariBilgiForKod, to one and
                    // the same Sube-type account that is not Ayar.Subem. Example: banks A and B
                    // both coded to branch X, viewed from branch Y, means A→B is hidden. Viewed
                    // from X, it stays.
                    if(cari.Tip == (int)Enums.CariTip.Banka)
                    {
                        if(h.Masraf == false)
                        {
                            foreach(var st in res)
                            {
                                if(h.KaynakCariTip == (int)Enums.CariTip.Banka && h.HedefCariTip == (int)Enums.CariTip.Banka)
                                {
                                    if(h.KaynakBankaKodu != "" && h.HedefBankaKodu != "")
                                    {
                                        var kaynakSube = CariBilgiForKod(con, h.KaynakBankaKodu);
                                        if(kaynakSube != null)
                                        {
                                            if(kaynakSube.Tip == (int)Enums.CariTip.Sube)
                                            {
                                                var hedefSube = CariBilgiForKod(con, h.HedefBankaKodu);
                                                if (hedefSube != null)
                                                {
                                                    if (hedefSube.Tip == (int)Enums.CariTip.Sube)
                                                    {
                                                        if(kaynakSube.Id == hedefSube.Id)
                                                        {
                                                            if (kaynakSube.Id != Ayar.Subem.Id)
                                                            {
                                                                sil = true;
                                                            }
                                                        }                                                                
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if(sil == false)
                    {
                        lst.Add(h); 
                    }
                    
                }
                
                // Payroll entries for the same widened period are turned into in-memory transfers
                // from this bank to each staff account. Only entries with a positive BankaOdeme
                // paid from this bank whose staff account exists are used. These rows are not
                // stored, have no Id set, and come after the database rows.
                if(cari.Tip == (int)Enums.CariTip.Banka && cari.MaasHesabi == true)
                {
                    var personelHakedisler = ListPersonelHakedis(con, bas, bit, 0);
                    foreach(var h in personelHakedisler)
                    {
                        if (h.BankaOdeme > 0 && h.BankaId == cari.Id)
                        {
                            var personel = CariBilgi(con, h.CariId);
                            if(personel != null)
                            {
                                frBankaHareket hareket = new frBankaHareket
                                {
                                    Tutar = h.BankaOdeme,
                                    Aciklama = personel.Ad + " Personel Ödeme",
                                    SubeId = subeId,
                                    KaynakId = cari.Id,
                                    HedefId = personel.Id,
                                    Tarih = h.Tarih,
                                    Masraf = false
                                };
                                lst.Add(hareket);
                            }
                        }
                    }
                }
                
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return new List<frBankaHareket>();
            }
        }

        /// <summary>
        /// Looks up an incoming e-invoice by GuidNo, passed as a query parameter. Returns the first
        /// match, or null when there is none or on failure.
        /// </summary>
        public static frGelenEfat GelenFatBilgiForGuid(SqlConnection con, string guid)
        {
            try
            {
                string sql = $@"select * from frGelenEfat where GuidNo = @guid";
                var res = con.Query<frGelenEfat>(sql, new { guid }).FirstOrDefault();
                return res;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodInfo.GetCurrentMethod().DeclaringType.Name,
                    MethodInfo.GetCurrentMethod().Name);
                return null;
            }
        }
    }
}
