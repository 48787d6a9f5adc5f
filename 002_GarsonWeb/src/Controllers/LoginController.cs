/*
 * Serves the waiter tablet screens as JSON results and partial views. A waiter signs in with a
 * password, then picks a salon, a table, a category and products; each step copies the navigation
 * values into ViewBag and Session. The session keys GarsonId, GarsonParola, Kullanici and
 * GarsonAdi hold the signed-in user. Session["FisNo"] holds the current ticket: MasaSec,
 * SepeteEkle and the menu actions set it, and MutfakYaz and AdisyonYaz read it, so one of those
 * must run first. Branch settings are loaded into Ayar by SubeAyarla and read by most actions, and
 * exceptions are logged through Log.Yzdb and turned into fallback values such as "geribas", 0,
 * false or "".
 */
using GarsonWeb.Models;
using Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace GarsonWeb.Controllers
{
    public class LoginController : Controller
    {
          /// <summary>
          /// db.con() is called afresh for each VT, DB, Bilgi and Log call below rather than being
          /// held in a local.
          /// </summary>
          private dbHelper db = new dbHelper();
        /// <summary>
        /// On a cancel, MutfakFisEkle searches this list by FisId; a match is removed from it,
        /// marked Iptal and passed to VT.Sepetle.
        /// </summary>
        private List<MutfakFisModel> mutfakFisler = new List<MutfakFisModel>();

        // The library reads the signed-in waiter from Login.Kullanicim (the cover charge in
        // VT.KuverHesapla); the app keeps it in the session.
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Runs before each action; the `as` cast gives null when the session has no user, so
            // Login.Kullanicim is then null.
            Login.Kullanicim = Session["Kullanici"] as frKullanici;
            base.OnActionExecuting(filterContext);
        }
        // GET: Login
        public ActionResult Index()
        {
            // Branch settings are reloaded on every visit to the login page, so changed parameters
            // apply from the next visit; the bool result is not read here.
            SubeAyarla();
            return View();
        }

        /// <summary>
        /// Stores branch-wide settings in Ayar, which later actions read instead of the session.
        /// Returns true even when no branch has MasterSube set, and Ayar then keeps its previous
        /// values; only an exception gives false, after it is logged.
        /// </summary>
        bool SubeAyarla()
        {
            bool durum;
            try
            {
                List<frCari> SubeListesi = VT.ListSube(db.con());
                // If several branches are flagged MasterSube, the first in the list wins.
                frCari subeEnt = SubeListesi.Where(u => u.MasterSube == true).FirstOrDefault();
                if (subeEnt != null)
                {
                    Ayar.SubeId = subeEnt.Id;
                    // Each flag is true only for the exact text "1"; any other value, "0"
                    // included, gives false.
                    Ayar.MutfakFisindeSalonGorunmesin = VT.ParamCek(db.con(), "MutfakFisindeSalonGorunmesin") == "1" ? true : false;
                    Ayar.AdisyondaMasaKilitle = VT.ParamCek(db.con(), "AdisyondaMasaKilitle") == "1" ? true : false;
                    Ayar.TekGarson = VT.ParamCek(db.con(), "TekGarson") == "1" ? true : false;
                    // An empty value and a non-numeric one both end as 0, because TryParse leaves
                    // its out value at 0 on failure: "10" gives 10, "abc" gives 0.
                    string kuverYuzde = VT.ParamCek(db.con(), "KuverYuzde");
                    if (kuverYuzde == "")
                        Ayar.KuverYuzde = 0;
                    else
                    {
                        int kuverYuzdeTuru = 0;
                        int.TryParse(kuverYuzde, out kuverYuzdeTuru);
                        Ayar.KuverYuzde = kuverYuzdeTuru;
                    }
                }

                durum = true;
            }
            catch (Exception hata)
            {
                // Logs the class and method names found by reflection, here LoginController and
                // SubeAyarla; most catch blocks below repeat this pattern.
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                durum = false;
            }
            return durum;

        }

        /// <summary>
        /// Rechecks the user stored in the session against the current list, and both Id and the
        /// stored password must still match. Returns the id on success. A missing or zero GarsonId,
        /// a changed password, a removed user or any exception all give "geribas".
        /// </summary>
        public JsonResult GarsonSeciliMi()
        {
            try
            {
                // Convert.ToInt32 turns a missing (null) session value into 0, which sends control
                // to the else branch.
                int garsonId = Convert.ToInt32(Session["GarsonId"]);
                if (garsonId > 0)
                {

                    // If GarsonId is set but GarsonParola is not, ToString throws and the catch
                    // returns "geribas".
                    string parolasi = Session["GarsonParola"].ToString();
                    frKullanici kullaniciEnt = VT.Garsonlar(db.con()).Where(u => u.Parola == parolasi && u.Id == garsonId).FirstOrDefault();

                    if (kullaniciEnt != null)
                    {
                        // The session keys are rewritten with the freshly loaded user object, so
                        // the Kullanici that OnActionExecuting copies into Login.Kullanicim is the
                        // current one.
                        Session["GarsonId"] = garsonId;
                        Session["GarsonParola"] = parolasi;
                        Session["Kullanici"] = kullaniciEnt;
                        Session["GarsonId"] = kullaniciEnt.Id;
                        Session["GarsonAdi"] = kullaniciEnt.Ad;



                        return Json(garsonId);
                    }

                    else
                    {


                        return Json("geribas");
                    }

                }
                else
                {


                    return Json("geribas");
                }


            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json("geribas");
            }
        }

        /// <summary>
        /// Clears the sign-in keys, so GarsonSeciliMi then returns "geribas". FisNo, SalonId and
        /// the other navigation keys keep their values.
        /// </summary>
        public JsonResult GarsonLogout()
        {
            Session["GarsonId"] = null;
            Session["GarsonParola"] = null;
            Session["Kullanici"] = null;
            Session["GarsonId"] = null;
            Session["GarsonAdi"] = null;
            return Json(true);
        }


        /// <summary>
        /// Signs in by password alone: the first user in VT.Garsonlar whose Parola equals the input
        /// is taken, whatever its Id. Success returns the _Salonlar partial, while no match or an
        /// exception returns JSON "geribas". The caller therefore gets either HTML or JSON from the
        /// same action.
        /// </summary>
        public ActionResult GarsonLogin(string parola)
        {
            try
            {
                // When two users share a password, list order decides which one is signed in.
                frKullanici garson = VT.Garsonlar(db.con()).Where(u => u.Parola == parola).FirstOrDefault();

                if (garson == null)
                    return Json("geribas");

                Session["GarsonId"] = garson.Id;
                Session["GarsonParola"] = parola;
                Session["Kullanici"] = garson;
                Session["GarsonId"] = garson.Id;
                Session["GarsonAdi"] = garson.Ad;



                // Unlike VT.ListSalon in MasaSec, this salon list is not filtered by Ayar.SubeId.
                List<frSalon> salonlar = VT.Salonlar(db.con());



                ViewBag.GarsonAdi = garson.Ad;
                ViewBag.GarsonId = garson.Id;
                return PartialView("_Salonlar", salonlar);


            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json("geribas");
            }
        }

        /// <summary>
        /// Resets Session["FisNo"] to 0 before showing the user list, so AdisyonYaz returns an
        /// empty string until a later action stores a ticket number.
        /// </summary>
        public ActionResult GarsonList()
        {
            Session["FisNo"] = 0;
            List<frKullanici> garsonlar = VT.Garsonlar(db.con());


            return PartialView("_GarsonList", garsonlar);
        }




        /// <summary>
        /// Passes each non-null MutfakFisModel that VT.FisUrunEkle builds for line fisId and
        /// quantity mik to VT.Sepetle; a null or empty list sends nothing. With iptal set, it first
        /// sends the matching entry from mutfakFisler, marked Iptal. Returns false only after an
        /// exception has been logged, and its callers in this controller do not check the result.
        /// </summary>
        public bool MutfakFisEkle(int fisId, decimal mik, bool iptal)
        {
            try
            {
                List<MutfakFisModel> mutfakFisleri;
                if (iptal)
                {
                    MutfakFisModel fis = mutfakFisler.Where(u => u.FisId == fisId).FirstOrDefault();
                    if (fis != null)
                    {
                        mutfakFisler.Remove(fis);
                        fis.Iptal = true;
                        VT.Sepetle(db.con(), fis);
                    }




                    // The iptal flag is passed on to VT.FisUrunEkle, so both branches run the same
                    // fetch-and-send loop and differ only by the step above.
                    mutfakFisleri = VT.FisUrunEkle(db.con(), fisId, mik, iptal);

                    if (mutfakFisleri != null)
                    {
                        if (mutfakFisleri.Count > 0)
                        {
                            foreach (MutfakFisModel item in mutfakFisleri)
                            {
                                if (item != null)
                                {
                                    VT.Sepetle(db.con(), item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    mutfakFisleri = VT.FisUrunEkle(db.con(), fisId, mik, iptal);
                    if (mutfakFisleri != null)
                    {
                        if (mutfakFisleri.Count > 0)
                        {
                            foreach (MutfakFisModel item in mutfakFisleri)
                            {
                                if (item != null)
                                {
                                    VT.Sepetle(db.con(), item);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Lists the branch's tables in salonId except suankiMasaId. On error it returns an empty
        /// list rather than an error value.
        /// </summary>
        public JsonResult MasalariCek(int salonId, int suankiMasaId)
        {
            try
            {
                List<frMasa> masalar = VT.Masalar(db.con(), Ayar.SubeId, salonId).Where(u => u.Id != suankiMasaId).ToList();
                return Json(masalar);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                List<frMasa> bos = new List<frMasa>();
                return Json(bos);
            }
        }

        /// <summary>
        /// Returns true when ym is among the tables VT.DoluMasalar returns for yeniSalon with its
        /// flag false, and false when it is not. An exception gives an empty string rather than a
        /// bool, so the result is not strictly boolean.
        /// </summary>
        public JsonResult MasaDoluMu(int eskiSalon, int yeniSalon, int ym)
        {
            try
            {

                frMasa yeniMasa = VT.DoluMasalar(db.con(), false, yeniSalon).Where(u => u.Id == ym).FirstOrDefault();
                if (yeniMasa == null)
                    return Json(false);
                else
                    return Json(true);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json("");
            }
        }


        /// <summary>
        /// Moves every frFis row of table em's ticket to table ym. If ym has no ticket, a new
        /// number comes from VT.YeniFis; if it has one, the rows join it. Returns false when either
        /// ticket has frOdeme rows, when the old ticket has a discount record under either flag of
        /// VT.FisIskontoBilgi, when em is not found, or when em has no ticket.
        /// </summary>
        public JsonResult MasaTasi(int eskiSalon, int yeniSalon, int em, int ym)
        {
            try
            {
                bool durum = false;


                List<frMasa> yeniMasalar = new List<frMasa>();
                List<frMasa> eskiMasalar = VT.Masalar(db.con(), Ayar.SubeId, eskiSalon);
                // Within one salon the first list is reused, and both em and ym are looked up in
                // it.
                if (eskiSalon == yeniSalon)
                {
                    yeniMasalar = eskiMasalar;
                }
                else
                {
                    yeniMasalar = VT.Masalar(db.con(), Ayar.SubeId, yeniSalon);
                }
                frMasa eskiMasa = eskiMasalar.Where(u => u.Id == em).FirstOrDefault();
                frMasa yeniMasa = yeniMasalar.Where(u => u.Id == ym).FirstOrDefault();

                int yeniFisNo = 0;
                // A new number is requested only when the target table has no ticket of its own.
                if (yeniMasa.FisNo == 0)
                {
                    yeniFisNo = VT.YeniFis(db.con());
                }
                if (eskiMasa != null)
                {
                    if (eskiMasa.FisNo > 0)
                    {

                        // Example: em has FisNo 15, ym has FisNo 0 and VT.YeniFis returns 20, so
                        // hedefFisNo is 20 and rows with FisNo 15 get MasaId ym and FisNo 20. Had
                        // ym held FisNo 30, the rows would join ticket 30 and both tables' lines
                        // would share it.
                        int hedefFisNo = yeniMasa.FisNo > 0 ? yeniMasa.FisNo : yeniFisNo;

                        int eskifisodeme = VT.Say(db.con(), string.Format("select count(Id) from frOdeme where FisNo = {0} and SubeId = {1}", eskiMasa.FisNo, Ayar.SubeId));
                        int yenifisodeme = 0;
                        if (yeniMasa.FisNo > 0)
                        {
                            yenifisodeme = VT.Say(db.con(), string.Format("select count(Id) from frOdeme where FisNo = {0} and SubeId = {1}", yeniMasa.FisNo, Ayar.SubeId));

                        }
                        // A payment on either ticket blocks the move; the target's payments are
                        // counted only when it already has a ticket.
                        if (eskifisodeme > 0 || yenifisodeme > 0)
                            return Json(false);

                        // Both discount lookups run, with false and then with true, and a record
                        // under either one blocks the move.
                        frFisIskonto iskoBilgi = VT.FisIskontoBilgi(db.con(), eskiMasa.FisNo, false, Ayar.SubeId);
                        if (iskoBilgi != null)
                            return Json(false);
                        iskoBilgi = VT.FisIskontoBilgi(db.con(), eskiMasa.FisNo, true, Ayar.SubeId);
                        if (iskoBilgi != null)
                            return Json(false);

                        if (yeniMasa != null)
                        {
                            // The update matches on the old FisNo and branch, not on em, so every
                            // row of that ticket in the branch moves; durum takes VT.Exec's
                            // result.
                            durum = VT.Exec(db.con(), string.Format("update frFis set MasaId = {0}, FisNo = {1} where Fisno = {2} and SubeId = {3}", ym, hedefFisNo, eskiMasa.FisNo, Ayar.SubeId));
                        }
                    }

                }






                return Json(durum);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(false);
            }
        }

        /// <summary>
        /// Returns the Ad of the user with garsonId, or "" when there is no such user or an error
        /// occurs.
        /// </summary>
        public JsonResult GarsonAdiBul(int garsonId)
        {
            try
            {
                frKullanici kullaniciEnt = VT.Garsonlar(db.con()).Where(u => u.Id == garsonId).FirstOrDefault();
                if (kullaniciEnt != null)
                {
                    return Json(kullaniciEnt.Ad);
                }
                return Json("");
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json("");
            }
        }

        /// <summary>
        /// Returns the Id of the only salon when exactly one exists. No salon, several salons and
        /// an exception all give 0.
        /// </summary>
        public JsonResult SalonTekMi()
        {
            try
            {
                List<frSalon> salonlar = VT.Salonlar(db.con());
                if (salonlar.Count == 1)
                {
                    frSalon salon = salonlar.FirstOrDefault();
                    return Json(salon.Id);
                }
                return Json(0);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(0);
            }
        }

        /// <summary>
        /// Returns the Id of the only user when exactly one exists. No user, several users and an
        /// exception all give 0.
        /// </summary>
        public JsonResult GarsonTekMi()
        {
            try
            {
                List<frKullanici> garsonlar = VT.Garsonlar(db.con());
                if (garsonlar.Count == 1)
                {
                    frKullanici garson = garsonlar.FirstOrDefault();
                    return Json(garson.Id);
                }
                return Json(0);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(0);
            }
        }

        /// <summary>
        /// Sets Onaylandi = 1 on every frTabletMutfak row of the session ticket. The unboxing cast
        /// throws when Session["FisNo"] was never set, which returns 0 through the catch; a stored
        /// 0 runs the update with FisNo 0.
        /// </summary>
        public JsonResult MutfakYaz()
        {
            try
            {
                int fis = (int)Session["FisNo"];
                VT.Exec(db.con(), string.Format("update frTabletMutfak set Onaylandi = 1 where FisNo = {0}", fis));



                return Json(1);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(0);
            }
        }

        /// <summary>
        /// Deletes line fisId from frFis, and its frTabletMutfak rows, in one batch, but only when
        /// VT.YazdirildiMi returns false. A true result and a failed Exec return the same message
        /// string; "OK" means the delete ran.
        /// </summary>
        public JsonResult SilSiparis(int fisId)
        {
            try
            {
                bool sonuc = false;

                bool kasadaGoruntulendiMi = VT.YazdirildiMi(db.con(), fisId);
                if (!kasadaGoruntulendiMi)
                {

                    // The frFis delete is limited to Ayar.SubeId, and the frTabletMutfak delete
                    // only to FisId.
                    sonuc = VT.Exec(db.con(), string.Format(@"delete from frFis where Id = {0} and SubeId = {1}
                                               delete from frTabletMutfak where FisId = {2} ", fisId, Ayar.SubeId , fisId));

                }

                if (sonuc)
                    return Json("OK");
                else
                    return Json("Yazdırılmış ürün silinemez, lütfen kasiyere bilgi veriniz");
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json("Bir hata oluştu!");
            }
        }

        /// <summary>
        /// Inserts an frTabletAdisyon row with Yazdirildi 0 for the session ticket. With
        /// Ayar.AdisyondaMasaKilitle on, it then searches every salon's tables for the one holding
        /// this ticket, reloads it with Bilgi.Masa, sets Kilitli, saves it with DB.EkleMasa and
        /// returns at the first table locked. Results are one of two messages, "" when there is no
        /// ticket, or 0 on an exception.
        /// </summary>
        public JsonResult AdisyonYaz()
        {
            try
            {
                int fis = (int)Session["FisNo"];

                // A missing session value throws on the cast above and reaches the catch; only a
                // stored number above 0 inserts a row.
                if (fis > 0)
                {

                   
                    VT.Exec(db.con(), string.Format(@"INSERT INTO [dbo].[frTabletAdisyon]
                                                   ([FisNo]
                                                   ,[Yazdirildi])
                                             VALUES
                                                   ({0}
                                                   ,0)", fis));


                    if (Ayar.AdisyondaMasaKilitle)
                    {
                        List<frSalon> salonlar = VT.Salonlar(db.con());
                        foreach (frSalon salon in salonlar)
                        {
                            List<frMasa> masalar = VT.Masalar(db.con(), Ayar.SubeId, salon.Id);
                            foreach (frMasa masa in masalar)
                            {
                                // A table whose FisTutar is 0 is not locked. If no table
                                // qualifies, the inserted row stays and the plain message is
                                // returned.
                                if (masa.FisTutar > 0 && masa.FisNo == fis)
                                {
                                    frMasa masaEnt = Bilgi.Masa(db.con(), masa.Id);

                                    if (masaEnt != null)
                                    {
                                        masaEnt.Kilitli = true;
                                        DB.EkleMasa(db.con(), masaEnt);

                                        return Json("Adisyon Yazdırıldı, Masa Kilitlendi");

                                    }
                                }
                            }
                        }
                    }
                    return Json("Adisyon Yazdırıldı");

                }
                else
                    return Json("");

            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(0);
            }
        }

        /// <summary>
        /// Replaces the add-ons on line fisId. Its frFisIlave rows in the branch are deleted, then
        /// a row is built for each id in receiptIds with price and product ids from VT.IlaveBilgi
        /// and ticket number and branch from the line. MutfakFisEkle then runs with the line's
        /// Miktar. A fisId of 0 or less, or an unknown line, changes nothing and still returns
        /// true.
        /// </summary>
        public JsonResult FiseIlaveEkle(string receiptIds, int fisId)
        {
            try
            {
                if (fisId > 0)
                {

                    frFis fis = VT.FisIdToFis(db.con(), fisId);
                    if (fis != null)
                    {
                        VT.Exec(db.con(), string.Format("delete from frFisIlave where FisId = {0} and SubeId = {1}", fisId, Ayar.SubeId));
                        // The last character is dropped as a trailing separator: "12_3,15_1,"
                        // becomes "12_3,15_1" and splits into two items with ilave ids 12 and 15,
                        // the part before the first underscore. An empty input yields no items.
                        receiptIds = string.IsNullOrEmpty(receiptIds) ? "" : receiptIds.Substring(0, receiptIds.Length - 1);


                        string[] items = receiptIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string itemId in items)
                        {
                            // A bad item, such as a non-numeric id, is logged and skipped without
                            // stopping the rest.
                            try
                            {
                                string[] ilaveParcalari = itemId.Split('_');
                                int ilaveIdsi = Convert.ToInt32(ilaveParcalari[0]);
                                List<frFisIlave> fiskiIlaveler = VT.FisIlaveBilgi(db.con(), fisId).Where(u => u.IlaveId == ilaveIdsi).ToList();
                                // An ilave id already present on the line is not added again.
                                if (fiskiIlaveler.Count == 0)
                                {
                                    frIlave ilave = VT.IlaveBilgi(db.con(), ilaveIdsi);
                                    // An ilave id that VT.IlaveBilgi does not find is skipped
                                    // without logging.
                                    if (ilave != null)
                                    {
                                        frFisIlave fisIlave = new frFisIlave()
                                        {
                                            FisId = fisId,
                                            Fiyat = ilave.Fiyat,
                                            UrunId = ilave.UrunId,
                                            IlaveId = ilaveIdsi,
                                            FisNo = fis.FisNo,
                                            SubeId = Ayar.SubeId,
                                            IlaveUrunId = ilave.IlaveUrunId
                                        };

                                        DB.EkleFisIlave(db.con(), fisIlave);
                                    }
                                }
                            }

                            catch (Exception hata)
                            {
                                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                            }
                        }
                       MutfakFisEkle(fisId, fis.Miktar, false);
                    }
                }
                return Json(true);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(false);
            }
        }

        /// <summary>
        /// Adds one product line to the table's ticket and returns the new line as JSON, or 0 when
        /// nothing was added. The ticket number is the table's open ticket if it has one, else the
        /// fisNo sent in, else a fresh one from VT.YeniFis. It is stored in Session["FisNo"] for
        /// MutfakYaz and AdisyonYaz.
        /// </summary>
        public JsonResult SepeteEkle(int fisNo, int garsonId, int urunId, int masaId, decimal mik, string aciklama,bool tabletMutfakEkle)
        {
            try
            {
                // Loads the branch settings when they have not been loaded yet, shown by SubeId 0.
                if (Ayar.SubeId == 0)
                {
                    SubeAyarla();
                }
                frMasa masaBilgi = VT.MasaBilgiEnt(db.con(), masaId);
                // The table's salon is looked up first because VT.Masalar lists tables by salon; a
                // null from VT.MasaBilgiEnt throws here and gives 0 through the catch.
                List<frMasa> masalar = VT.Masalar(db.con(), Ayar.SubeId, masaBilgi.SalonId);
                frMasa masaEnt = masalar.Where(u => u.Id == masaId).FirstOrDefault();
                if (masaEnt != null)
                {
                    // Example: the client sends fisNo 0 for a table whose ticket 42 has FisTutar
                    // 150, so fisNo becomes 42 and the product joins that ticket. A table with
                    // FisNo set but FisTutar 0 keeps the value sent in.
                    if (masaEnt.FisTutar > 0 && masaEnt.FisNo > 0)
                    {
                        fisNo = masaEnt.FisNo;
                    }
                }

                if (fisNo == 0)
                    fisNo = VT.YeniFis(db.con());


                Session["FisNo"] = fisNo;

                // With SubeId still 0 no sale is made and the action returns 0.
                if (Ayar.SubeId > 0)
                {
                    decimal fiyat = VT.FiyatOgren(db.con(), urunId);
                    // fisId is the new line's Id; a value of 0 or less means no line was recorded,
                    // and the action falls through to Json(0).
                    int fisId = VT.Sat(db.con(), urunId, fiyat, fisNo, masaId, garsonId, false, mik, aciklama, 0);

                    if (fisId > 0)
                    {
                        frFis eklenenSatir = VT.FisIdToFis(db.con(), fisId);
                        if (eklenenSatir != null)
                        {
                            frUrun urun = VT.UrunBilgi(db.con(), eklenenSatir.UrunId);
                            if (urun != null)
                            {
                                // The category fields are set only on the returned object for the
                                // client; this code does not save them.
                                eklenenSatir.Kategori = urun.Kategori;
                                eklenenSatir.KategoriId = urun.KategoriId;
                            }
                        }




                        // tabletMutfakEkle decides whether the new line goes through MutfakFisEkle
                        // straight away.
                        if (tabletMutfakEkle)
                        {
                            MutfakFisEkle(fisId, mik, false);
                        }
                        Session["FisNo"] = fisNo;

                        VT.SatisBilgi(db.con(), fisNo, 0, Ayar.SubeId, false, 0);
                        return Json(eklenenSatir);
                    }
                }

                return Json(0);
            }
            catch (Exception hata)
            {
                Log.Yzdb(db.con(), hata, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return Json(0);
            }
        }

        [HttpPost]
        public ActionResult LoginControl(int garsonId, string parola)
        {
            // A waiter picked from the list gives the password; a restored session uses its own.
            parola = parola ?? Session["GarsonParola"] as string;
            frKullanici garson = VT.Garsonlar(db.con()).Where(u => u.Id == garsonId && u.Parola == parola).FirstOrDefault();
            // The parola == null test also rejects a user whose own Parola is null, who would
            // otherwise match a null input in the query above.
            if (garson == null || parola == null)
                return Json("geribas");
            // Unlike GarsonLogin, a match here needs both the chosen Id and the password.
            Session["Kullanici"] = garson;
            Session["GarsonId"] = garsonId;
            Session["GarsonParola"] = parola;
            Session["GarsonAdi"] = garson.Ad;
            List<frSalon> salonlar = VT.Salonlar(db.con());

            ViewBag.GarsonAdi = garson.Ad;
            ViewBag.GarsonId = garsonId;
            return PartialView("_Salonlar", salonlar);
        }

        /// <summary>
        /// Shows the tables of salonId and stores the salon in the session. It also stores the
        /// garsonAdi and garsonId sent by the client, replacing the values set at sign-in.
        /// </summary>
        [HttpPost]
        public ActionResult SalonSec(int salonId, string garsonAdi, int garsonId)
        {
            List<frMasa> masalar = VT.Masalar(db.con(), Ayar.SubeId, salonId);
            ViewBag.GarsonAdi = garsonAdi;

            frSalon salon = VT.BulSalon(db.con(), salonId);
            ViewBag.SalonAdi = salon.Salon;
            Session["SalonId"] = salonId;
            Session["SalonAdi"] = salon.Salon;
            Session["GarsonAdi"] = garsonAdi;
            Session["GarsonId"] = garsonId;
            ViewBag.SalonId = salonId;
            ViewBag.GarsonId = garsonId;

            return PartialView("_Masalar", masalar);

        }

        /// <summary>
        /// Acts only when Ayar.TekGarson is on: the first line on the ticket not named "KUVER"
        /// decides who owns the table. If that line belongs to another user whose details are
        /// found, a message naming that user is returned. Every other case returns "ok", including
        /// an empty ticket, an unknown owner and an exception, which is not logged.
        /// </summary>
        public JsonResult MasaSecKontrol(int fisNo, int garsonId)
        {
            try
            {
                if (Ayar.TekGarson)
                {
                    List<frFis> masaFisiUrunleri = VT.SatisBilgi(db.con(), fisNo, 0, Ayar.SubeId, false, 0);
                    frFis fisUrunu = masaFisiUrunleri.Where(u => u.UrunAdi != "KUVER").FirstOrDefault();
                    if (fisUrunu != null)
                    {
                        if (fisUrunu.GarsonId != garsonId)
                        {
                            frKullanici kullanici = VT.KullaniciBilgi(db.con(), fisUrunu.GarsonId);
                            if (kullanici != null)
                            {
                                return Json("Bu masa " + kullanici.Ad + " ofisiantınıza məxsusdur!");
                            }
                        }
                    }
                    else
                    {
                        return Json("ok");
                    }
                }
                return Json("ok");
            }
            catch (Exception hata)
            {
                return Json("ok");
            }
        }

        /// <summary>
        /// Opens the sale screen for table masaId. As in SepeteEkle, an open ticket on the table
        /// overrides _fisNo, and its lines go into SatisModel.Fisler; with no ticket, Fisler stays
        /// empty and FisNo is 0. Salons come from VT.ListSalon for the branch, and tables from
        /// VT.ListMasa with 0. garsonId arrives as a string and goes only to ViewBag.
        /// </summary>
        [HttpPost]
        public ActionResult MasaSec(int _fisNo, string garsonAdi, string salonAdi, int salonId, string masaAdi, string garsonId, int masaId)
        {
            List<frMasa> masalar = VT.Masalar(db.con(), Ayar.SubeId, salonId);
            frMasa masaEnt = masalar.Where(u => u.Id == masaId).FirstOrDefault();
            if (masaEnt != null)
            {
                if (masaEnt.FisTutar > 0 && masaEnt.FisNo > 0)
                {
                    _fisNo = masaEnt.FisNo;
                }
            }

            Session["FisNo"] = _fisNo;




            SatisModel satisModel = new SatisModel();
            List<frSalon> salonlar = VT.ListSalon(db.con(), Ayar.SubeId);
            satisModel.Salonlar = salonlar;
            satisModel.Masalar = VT.ListMasa(db.con(), 0);
            satisModel.Fisler = new List<frFis>();
            if (_fisNo > 0)
                satisModel.Fisler = VT.SatisBilgi(db.con(), _fisNo, 0, Ayar.SubeId, false, 0);
            satisModel.FisNo = _fisNo;

            ViewBag.GarsonAdi = garsonAdi;
            ViewBag.SalonAdi = salonAdi;
            ViewBag.SalonId = salonId;
            ViewBag.MasaAdi = masaAdi;

            Session["FisNo"] = _fisNo;
            Session["GarsonAdi"] = garsonAdi;
            Session["SalonAdi"] = salonAdi;
            Session["MasaAdi"] = masaAdi;

            ViewBag.GarsonId = garsonId;
            ViewBag.MasaId = masaId;
            return PartialView("_Satis", satisModel);
        }


        /// <summary>
        /// Copies the navigation values unchanged into KategViewModel, ViewBag and Session, with
        /// the category list from VT.KategDoldur. It does not check that the ticket or table
        /// exists.
        /// </summary>
        [HttpPost]
        public ActionResult KategSec(int _fisNo, int masaId, string garsonAdi, string salonAdi, string masaAdi, int garsonId, int salonId)
        {
            Models.KategViewModel kateg = new KategViewModel();
            kateg.FisNo = _fisNo;
            kateg.MasaId = masaId;
            kateg.GarsonAdi = garsonAdi;
            kateg.SalonAdi = salonAdi;
            kateg.MasaAdi = masaAdi;
            kateg.GarsonId = garsonId;
            kateg.SalonId = salonId;

            List<frKategori> kategoriler = VT.KategDoldur(db.con());
            kateg.Kategoriler = kategoriler;



            Session["FisNo"] = _fisNo;
            ViewBag.FisNo = _fisNo;
            ViewBag.MasaId = masaId;
            ViewBag.GarsonAdi = garsonAdi;
            ViewBag.SalonAdi = salonAdi;
            ViewBag.MasaAdi = masaAdi;
            ViewBag.GarsonId = garsonId;
            ViewBag.SalonId = salonId;
            Session["FisNo"] = _fisNo;
            Session["MasaId"] = masaId;
            Session["GarsonAdi"] = garsonAdi;
            Session["SalonAdi"] = salonAdi;
            Session["MasaAdi"] = masaAdi;

            return PartialView("_Kategler", kateg);
        }

        /// <summary>
        /// Lists the subcategories and products of kategId, plus every add-on from
        /// VT.FisIlaveleriTumu, for the _AltKategVeUrunler partial. Nothing found gives empty lists
        /// rather than null, so the view can iterate them.
        /// </summary>
        [HttpPost]
        public ActionResult UrunSec(int _fisNo, int masaId, int kategId, string salonAdi, int salonId, int garsonId, string masaAdi, string kategoriAdi, string garsonAdi)
        {
            Session["FisNo"] = _fisNo;
            UrunModel urunModel = new UrunModel();
            // The anonymous object carries kategId to VT.AltKategDoldur under that property name.
            var prm = new { kategId };
            List<frAltKategori> altkategoriler = VT.AltKategDoldur(db.con(), prm);

            urunModel.AltKategoriler = new List<frAltKategori>();
            if (altkategoriler.Count > 0)
                urunModel.AltKategoriler.AddRange(altkategoriler);

            List<frUrun> urunler = VT.KategUrunDoldur(db.con(), kategId, false);
            urunModel.Urunler = new List<frUrun>();
            if (urunler.Count > 0)
                urunModel.Urunler = urunler;


            List<frIlave> ilaveler = VT.FisIlaveleriTumu(db.con());
            urunModel.Ilaveler = ilaveler;


            ViewBag.SalonAdi = salonAdi;
            ViewBag.MasaAdi = masaAdi;
            ViewBag.KategoriAdi = kategoriAdi;
            ViewBag.FisNo = _fisNo;
            ViewBag.GarsonId = garsonId;
            ViewBag.MasaId = masaId;
            ViewBag.GarsonAdi = garsonAdi;
            ViewBag.SalonId = salonId;
            ViewBag.SalonAdi = salonAdi;
            return PartialView("_AltKategVeUrunler", urunModel);
        }

        /// <summary>
        /// Fills the same partial as UrunSec, but kategId goes to VT.AltKategUrunDoldur and
        /// AltKategoriler is left empty, so only products are listed.
        /// </summary>
        [HttpPost]
        public ActionResult UrunSecAltKateg(int _fisNo, int masaId, int kategId, string salonAdi, int salonId, int garsonId, string masaAdi, string kategoriAdi, string garsonAdi)
        {
            Session["FisNo"] = _fisNo;
            UrunModel urunModel = new UrunModel();

            urunModel.AltKategoriler = new List<frAltKategori>();

            List<frUrun> urunler = VT.AltKategUrunDoldur(db.con(), kategId);
            urunModel.Urunler = new List<frUrun>();
            if (urunler.Count > 0)
                urunModel.Urunler = urunler;


            List<frIlave> ilaveler = VT.FisIlaveleriTumu(db.con());
            urunModel.Ilaveler = ilaveler;


            ViewBag.SalonAdi = salonAdi;
            ViewBag.MasaAdi = masaAdi;
            ViewBag.KategoriAdi = kategoriAdi;
            ViewBag.FisNo = _fisNo;
            ViewBag.GarsonId = garsonId;
            ViewBag.MasaId = masaId;
            ViewBag.GarsonAdi = garsonAdi;
            ViewBag.SalonId = salonId;
            ViewBag.SalonAdi = salonAdi;
            return PartialView("_AltKategVeUrunler", urunModel);
        }
    }
}
