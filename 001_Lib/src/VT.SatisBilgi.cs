/*
 * Reads sale data from SQL Server through Dapper and shapes it for the point-of-sale screens: POS
 * transactions, cancelled receipt lines, product extras, customer prices and searches. The main
 * path is SatisBilgi. It loads a receipt's lines through SP_SatisBilgi and rewrites timed lines'
 * quantities in the database. It then lets KuverHesapla add or update a cover-charge line in the
 * same list, applies extra prices, optionally merges identical lines and stores the result in
 * Genel.MusteriEkraniList. Several steps disable trg_ListCari_frFis_Update on frFis and re-enable
 * it in a finally block. Every method catches exceptions, passes them to Log.Yzdb with its class
 * and method name, and returns an empty list, null, false or zero instead of throwing.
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
        /// <summary>
        /// Loads the POS transactions for date trh and the branch in Ayar.SubeId from
        /// sp_PosIslemleri, then formats each quantity. Rows whose Islem is "Fire" get a new price
        /// and total from ListFiyatRaporu, but only when Ayar.MaliyetHesapla is on. All other rows
        /// keep the values the procedure returned.
        /// </summary>
        public static List<PosIslemDetayModel> ListelePosIslem(SqlConnection con, DateTime trh)
        {
            try
            {
                var param = new
                {
                    trh = trh,
                    sb = Ayar.SubeId
                };

                // A commandTimeout of int.MaxValue seconds puts no practical limit on the wait, so
                // a slow procedure blocks the caller for as long as it runs.
                var list = con.Query<PosIslemDetayModel>("sp_PosIslemleri", param: param, commandType: CommandType.StoredProcedure, commandTimeout: int.MaxValue).ToList();

                foreach (var pisl in list)
                {
                    // Under a culture whose decimal separator is a comma, a whole quantity loses
                    // its decimals and a fractional one keeps them. For example, 2 formats as
                    // "2,000" and shows as "2", while 2.5 stays "2,500".
                    pisl.strMiktar = pisl.Miktar.ToString("n3").Replace(",000", "");

                    if (pisl.Islem == "Fire")
                    {
                        // Ayarlar ekranından Fire kayıtlarında Maliyeti Hesapla Check Edilmiş ise maliyeti fiyat raporundan oku.
                        if (Ayar.MaliyetHesapla)
                        {
                            decimal fiyat = 0;
                            // The price falls back from Maliyet to SonAlis to AlisFiyati, taking
                            // the first one that is not zero. If the report returns no rows, fiyat
                            // stays 0 and the Fire row's total becomes 0.
                            var fiyatRaporu = ListFiyatRaporu(con, 1, 1, Ayar.SubeId, pisl.UrunId).ToList();
                            foreach (var s in fiyatRaporu)
                            {
                                var fyt = s.Maliyet;
                                if (fyt == 0)
                                {
                                    fyt = s.SonAlis;
                                }

                                if (fyt == 0)
                                {
                                    fyt = s.AlisFiyati;
                                }

                                // Each report row overwrites fiyat, so when there are several rows
                                // only the last row's value is used.
                                fiyat = fyt;
                            }

                            pisl.Fiyat = fiyat;
                            // Example: Maliyet 0, SonAlis 2.40 and Miktar 1.5 give Fiyat 2.40 and
                            // Tutar 3.60. strTutar is that total with two decimals and "AZN"
                            // appended with no space.
                            pisl.Tutar = pisl.Fiyat * pisl.Miktar;
                            pisl.strTutar = pisl.Tutar.ToString("n2") + "AZN";
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                // Callers get the same empty list on failure as on a date with no transactions, so
                // the two cases look alike to them.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<PosIslemDetayModel>();
            }
        }

        /// <summary>
        /// Returns the raw frFis rows of one receipt number in the given branch that carry Iptal =
        /// 1. There are no joins or renaming, unlike FisIptalleri.
        /// </summary>
        public static List<frFis> IptallerByFisNo(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                var sql = $"select * from frFis where SubeId = {subeId} and FisNo = {fisNo} and Iptal = 1";

                var list = con.Query<frFis>(sql).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Uses the same filter as IptallerByFisNo, but each cancelled line also carries its
        /// product's name, extra prices and waiter. Tutar and Odenen are forced to 0 so these lines
        /// add nothing to any total, and every name is prefixed to mark it as cancelled.
        /// </summary>
        public static List<frFis> FisIptalleri(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                // The inner join on frUrun drops cancelled lines whose product row is gone. The
                // left join keeps lines with no matching waiter, and isnull turns their Garson
                // into an empty string.
                var sql = $@"select f.*,
                            isnull((grs.Ad),'') as Garson,
                            u.UrunAdi,
                            u.EkFiyat1,
                            u.EkFiyat2,
                            u.EkFiyat3,
                            u.EkFiyat4,
                            u.EkFiyat5,
                            u.EkFiyat6,
                            u.Id as UrunId,
                            CAST((f.Miktar) as decimal(18,3)) as Miktar,
                            f.Alindi,
                            0 as Tutar,
                            0 as Odenen,
                            f.Ikram
                            from frFis f
                            inner join frUrun u on u.Id = f.UrunId
                            left join frKullanici grs on grs.Id = f.GarsonId
                            where f.FisNo = {fisNo}
                            and f.Iptal = 1
                            and f.SubeId = {subeId}";

                var list = con.Query<frFis>(sql).ToList();
                foreach (var item in list)
                {
                    // The prefix is written into UrunAdi itself, so any later matching or grouping
                    // by name sees "İPTAL - " as part of it.
                    item.UrunAdi = "İPTAL - " + item.UrunAdi;
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Adds a percentage cover charge to a bill as a single frFis line whose Aciklama starts
        /// with "KUVER", or rewrites that line if it already exists. The rate is Ayar.KuverYuzde
        /// when it is positive; otherwise it is the logged-in user's KuverFaiz. Every path returns
        /// false, so the only effects are the database write and the change to fisBilgi.
        /// </summary>
        public static bool KuverHesapla(SqlConnection con, List<frFis> fisBilgi, int fisNo, int subeId, object param, int bolge)
        {
            try
            {
                // This gate checks only the sum of the two rates; which rate is actually used is
                // decided further down.
                if (Ayar.KuverYuzde + Login.Kullanicim.KuverFaiz > 0)
                {
                    if (fisBilgi != null)
                    {
                        if (fisBilgi.Count > 0)
                        {
                            var kuver = Bilgi.KuverUrun(con);
                            if (kuver != null)
                            {
                                // The first line's MasaId stands for the whole bill. A bill with
                                // MasaId 0 gets no cover charge at all.
                                var fb = fisBilgi.FirstOrDefault();
                                if (fb != null)
                                {
                                    if (fb.MasaId > 0)
                                    {
                                        // kuversiz masadamı
                                        var masa = Bilgi.Masa(con, fb.MasaId);
                                        // If the table row is not found, the cover is still
                                        // charged. It is skipped only when a found table is
                                        // Kuversiz or its salon is of the Paket or Beklet type.
                                        if (masa != null)
                                        {
                                            if (masa.Kuversiz)
                                            {
                                                return false;
                                            }

                                            //kuversiz salondamı
                                            if (masa.Salon != null)
                                            {
                                                if (masa.Salon.Tip == (int)SalonTipi.Paket || masa.Salon.Tip == (int)SalonTipi.Beklet)
                                                {
                                                    // 2 ve 3 dışarda olacak kuveri yok
                                                    return false;
                                                }
                                            }
                                        }

                                        // The base is the sum of Tutar over lines that are neither
                                        // a KUVER line nor Kuversiz, so an existing cover line is
                                        // never charged on itself. Example: lines of 20, 10 and a
                                        // Kuversiz 5 give a base of 30. A line with a null
                                        // Aciklama throws here; the catch then returns false and
                                        // no cover is written.
                                        decimal kuverMatrahi = fisBilgi.Where(u => !u.Aciklama.StartsWith("KUVER") && !u.Kuversiz).Sum(u => u.Tutar);

                                        if (kuverMatrahi > 0)
                                        {
                                            if (Ayar.KuverYuzde > 0)
                                            {
                                                // Example: base 30 with KuverYuzde 10 gives kt 3.00
                                                // and the description "KUVER (%10) 3.00AZN", with
                                                // the number's separators following the current
                                                // culture.
                                                decimal kt = (kuverMatrahi * Ayar.KuverYuzde) / 100;
                                                if (kt > 0)
                                                {
                                                    // The finally block re-enables the trigger even when
                                                    // Sat, the update or the re-read throws. SatisBilgi
                                                    // has already re-enabled it before calling this
                                                    // method, so this is a separate disable and enable
                                                    // pair.
                                                    Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                                                    try
                                                    {
                                                        var aciklama = $@"KUVER (%{Ayar.KuverYuzde}) {kt.ToString("n2")}AZN";

                                                        // Only the first line whose Aciklama starts with
                                                        // "KUVER" is reused and updated in place. When there
                                                        // is none, a new cover line is sold.
                                                        var kuver_varmi = fisBilgi.Where(u => u.Aciklama.StartsWith("KUVER")).FirstOrDefault();
                                                        int kuverId = kuver_varmi?.Id ?? 0;
                                                        if (kuver_varmi == null)
                                                        {
                                                            // Sat's return value is taken as the new line's Id,
                                                            // and the re-read below filters on that Id.
                                                            kuverId = Sat(con, kuver.Id, kt, fisNo, fb.MasaId, Login.KullaniciId, false, 1, aciklama, bolge);
                                                        }
                                                        else
                                                        {
                                                            // Only Aciklama and SatisFiyat change; the line's
                                                            // quantity is left as stored. The trailing SELECT 1
                                                            // gives ExecInt a result to read.
                                                            var strSql = $@"update frFis set Aciklama = '{aciklama}', 
                                                                                    SatisFiyat = {Format.Dec(kt)}
                                                                                    where Id = {kuver_varmi.Id} SELECT 1";

                                                            ExecInt(con, strSql);
                                                        }

                                                        // The new or updated cover line is read back and
                                                        // takes the old one's place in the caller's list,
                                                        // so the bill SatisBilgi returns carries it.
                                                        fisBilgi.Remove(kuver_varmi);
                                                        // Runs SP_SatisBilgi again with the caller's
                                                        // parameter object and keeps only the row whose Id
                                                        // is kuverId. When no cover line existed,
                                                        // Remove(null) finds nothing and returns false. If
                                                        // kuverId matches no row, nothing is added.
                                                        fisBilgi.AddRange(con.Query<frFis>("SP_SatisBilgi", param: param, commandType: CommandType.StoredProcedure, commandTimeout: int.MaxValue).Where(u => u.Id == kuverId));
                                                    }
                                                    finally
                                                    {
                                                        Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // This branch is reached only when Ayar.KuverYuzde
                                                // is not positive. It repeats the steps above with
                                                // the user's KuverFaiz as the rate.
                                                if (Login.Kullanicim.KuverFaiz > 0)
                                                {
                                                    decimal kt = (kuverMatrahi * Login.Kullanicim.KuverFaiz) / 100;
                                                    if (kt > 0)
                                                    {
                                                        Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                                                        try
                                                        {
                                                            // Example: base 50 with KuverFaiz 5 gives kt 2.50,
                                                            // and the description names 5 as the rate.
                                                            var aciklama = $@"KUVER (%{Login.Kullanicim.KuverFaiz}) {kt.ToString("n2")}AZN";

                                                            var kuver_varmi = fisBilgi.Where(u => u.Aciklama.StartsWith("KUVER")).FirstOrDefault();
                                                            int kuverId = kuver_varmi?.Id ?? 0;
                                                            if (kuver_varmi == null)
                                                            {
                                                                kuverId = Sat(con, kuver.Id, kt, fisNo, fb.MasaId, Login.KullaniciId, false, 1, aciklama, bolge);
                                                            }
                                                            else
                                                            {
                                                                var strSql = $@"update frFis set Aciklama = '{aciklama}', 
                                                                                    SatisFiyat = {Format.Dec(kt)}
                                                                                    where Id = {kuver_varmi.Id} SELECT 1";

                                                                ExecInt(con, strSql);
                                                            }

                                                            fisBilgi.Remove(kuver_varmi);
                                                            fisBilgi.AddRange(con.Query<frFis>("SP_SatisBilgi", param: param, commandType: CommandType.StoredProcedure, commandTimeout: int.MaxValue).Where(u => u.Id == kuverId));
                                                        }
                                                        finally
                                                        {
                                                            Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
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
                // Both a written cover and any failed guard end here, so the result never tells
                // the caller which one happened.
                return false;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");                
                return false;
            }
        }

        /// <summary>
        /// Builds the bill for one receipt. It loads the lines, optionally keeps only one zone,
        /// refreshes the customer's list data and rewrites timed lines' quantities. It then adds
        /// the cover charge, applies extras and optionally merges identical lines. The returned
        /// list is also stored in Genel.MusteriEkraniList. On an exception the method returns an
        /// empty list and leaves Genel.MusteriEkraniList untouched.
        /// </summary>
        public static List<frFis> SatisBilgi(SqlConnection con, int fisNo, int cariId, int subeId, bool grupla, int bolge)
        {
            try
            {
                // KuverHesapla passes this same object back to SP_SatisBilgi to re-read the cover
                // line, so its fields must keep matching that procedure's parameters. if01 and
                // if02 turn Ayar.TepsiKoli and Ayar.CariTriggerKullanma into 1 or 0.
                var param = new
                {
                    fisNo = fisNo,
                    subeId = subeId,
                    cariId = cariId,
                    if01 = Ayar.TepsiKoli ? 1 : 0,
                    if02 = Ayar.CariTriggerKullanma ? 1 : 0,
                };

                // The trigger stays off only while the procedure runs. If the query throws,
                // finally re-enables the trigger before the outer catch returns the empty list.
                Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                List<frFis> fisBilgi;
                try
                {
                    fisBilgi = con.Query<frFis>("SP_SatisBilgi", param: param, commandType: CommandType.StoredProcedure, commandTimeout: int.MaxValue).ToList();

                    // Lines are filtered by zone only when both bolge is above 0 and
                    // Ayar.MasaBolge is on. Otherwise lines from every zone are kept.
                    if (bolge > 0 && Ayar.MasaBolge)
                    {
                        fisBilgi = fisBilgi.Where(u => u.BolgeNo == bolge).ToList();
                    }
                }
                finally
                {
                    Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                }
                // Runs after the trigger is back on, for the cariId passed in, whatever the zone
                // filter kept.
                VT.CariListYenileTek(con, cariId);

                foreach (var item in fisBilgi)
                {
                    if (item.Sureli)
                    {
                        // Only the four-digit current year at the start of Aciklama is tested.
                        // Once the update below replaces Aciklama with the duration text, later
                        // calls stop skipping the line and recompute it from Tarih.
                        if (item.Aciklama.StartsWith(DateTime.Now.ToString("yyyy")))
                        {
                            // ilk defa sureli olarak eklenmiş ise ilk girişte hesaplamaya gerek yok
                            continue;
                        }

                        var fark = DateTime.Now - item.Tarih;
                        // Whole minutes are truncated. A line less than a minute old, or one whose
                        // Tarih lies in the future, gives 0 or less and is not rewritten.
                        int sureTut = (int)fark.TotalMinutes;
                        if (sureTut > 0)
                        {
                            var saat = (int)fark.TotalHours;
                            var dk = (int)fark.TotalMinutes;
                            var strsure = "";
                            if (saat > 0)
                            {
                                // Example: 135 minutes gives saat 2 and kala 15, so strsure is
                                // "(2. 15 daq)". 45 minutes gives "(45 daq)".
                                int kala = dk - (60 * saat);
                                strsure = $"({saat}. {kala} daq)";
                            }
                            else
                            {
                                strsure = $"({dk} daq)";
                            }

                            // The duration is prefixed only to the in-memory name; the database
                            // update below changes Miktar and Aciklama.
                            item.UrunAdi = strsure + " " + item.UrunAdi;

                            // Hours billed as a quantity of the unit price. For example, 90
                            // minutes gives 1.5, whatever the price, 0 included.
                            decimal miktar = (decimal)sureTut / 60;
                            // Storing the duration text as Aciklama removes the year prefix, so
                            // every later load of the bill recomputes the quantity from Tarih.
                            var aciklama = strsure;

                            // The new quantity is written only to the database. The row in
                            // fisBilgi keeps the Miktar and Tutar it was loaded with for the rest
                            // of this call.
                            Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                            Exec(con, $"update frFis set Miktar = {Format.Dec2(miktar)}, Aciklama = {Format.Str(aciklama)} where Id = {item.Id}");
                            Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                        }
                    }
                }

                // The cover charge is worked out after the timed quantities are written but before
                // extras are added, so it sees the list as loaded here. Its boolean result is
                // ignored; the cover line it writes or rewrites is put into fisBilgi.
                KuverHesapla(con, fisBilgi, fisNo, subeId, param, bolge);

                // The extras pass runs after the cover charge, so prices added here are not part
                // of the cover base.
                foreach (var item in fisBilgi)
                {
                    item.MiktarStr = item.Miktar.ToString("n3").Replace(",000", "");

                    // Complimentary lines keep their Tutar and name as loaded, and no extra query
                    // is run for them. Their MiktarStr has already been set above.
                    if (item.Ikram)
                    {
                        continue;
                    }

                    // FisIlaveBilgi filters by Ayar.SubeId rather than the subeId argument. Only
                    // extras recorded for the same product as this line are kept. Each line costs
                    // one query, plus one more per extra.
                    var fisIlaves = FisIlaveBilgi(con, item.Id).Where(u => u.UrunId == item.UrunId).ToList();

                    foreach (var f in fisIlaves)
                    {
                        var ilave = IlaveBilgi(con, f.IlaveId);
                        if (ilave != null)
                        {
                            // An extra with both Arti and Eksi set is both added and subtracted. A
                            // zero-price extra only appends its name.
                            if (ilave.Fiyat > 0)
                            {
                                if (ilave.Arti)
                                {
                                    // The extra's price is multiplied by the line quantity.
                                    // Example: Fiyat 0.50 and Miktar 2 add 1.00 to Tutar. Under a
                                    // comma culture, ",00" is stripped so the name gains "(1 ₼)".
                                    item.Tutar += ilave.Fiyat * item.Miktar;
                                    item.UrunAdi += "." + ilave.IlaveAdi + "(" + (ilave.Fiyat * item.Miktar).ToString("n2").Replace(",00", "") + " ₼)";
                                }

                                if (ilave.Eksi)
                                {
                                    // This compares the line's unit price with the extra's total.
                                    // Example: SatisFiyat 3 with an extra of 1 × 2 subtracts 2,
                                    // while an extra of 2 × 2 = 4 is skipped and the loop moves on
                                    // to the next extra.
                                    if (item.SatisFiyat < (ilave.Fiyat * item.Miktar))
                                    {
                                        continue;
                                    }

                                    item.Tutar -= ilave.Fiyat * item.Miktar;
                                    item.UrunAdi += "." + ilave.IlaveAdi + "(-" + (ilave.Fiyat * item.Miktar).ToString("n2").Replace(",00", "") + " ₼)";
                                }
                            }
                            else
                            {
                                item.UrunAdi += "." + ilave.IlaveAdi;
                            }
                        }
                    }
                }

                if (grupla)
                {
                    var gruplu = new List<frFis>();
                    foreach (var satir in fisBilgi)
                    {
                        // Lines merge only when their final UrunAdi, SatisFiyat and Alindi all
                        // match. Lines with different extras or durations in the name therefore
                        // stay apart. Example: 1 × 5 and 2 × 5 of the same name become one line
                        // with Miktar 3 and the two Tutar values added. The first row of each
                        // group is the object kept and changed, and that same object is also in
                        // fisBilgi.
                        var item = gruplu.Where(u => u.UrunAdi == satir.UrunAdi && u.SatisFiyat == satir.SatisFiyat && u.Alindi == satir.Alindi).FirstOrDefault();
                        if (item == null)
                        {
                            gruplu.Add(satir);
                        }
                        else
                        {
                            item.Miktar += satir.Miktar;
                            item.Tutar += satir.Tutar;
                            item.MiktarStr = item.Miktar.ToString("n3").Replace(",000", "");
                        }
                    }

                    // Whichever list is returned, grouped or not, is also the one stored for the
                    // customer display.
                    Genel.MusteriEkraniList = gruplu;
                    return gruplu;
                }
                else
                {
                    Genel.MusteriEkraniList = fisBilgi;
                    return fisBilgi;
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFis>();
            }
        }

        /// <summary>
        /// Returns the extras defined for a product, each with its printer's name and its linked
        /// product's name. The left joins keep extras that have no printer or no linked product,
        /// and those names then come back null.
        /// </summary>
        public static List<frIlave> FisIlaveleri(SqlConnection con, int urunId)
        {
            try
            {
                var sql = $@"select i.*, y.YaziciAdi, ilaveUrun.UrunAdi as IlaveUrun from frIlave i
                                left join frYazici y on y.Id = i.YaziciId
								left join frUrun ilaveUrun on ilaveUrun.Id = i.IlaveUrunId
                                where i.UrunId = {urunId}";

                var list = con.Query<frIlave>(sql).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frIlave>();
            }
        }

        /// <summary>
        /// Returns every frBesinOgeTablosu row of the product, or an empty list when there are none
        /// or the query fails.
        /// </summary>
        public static List<frBesinOgeTablosu> BesinOgeleri(SqlConnection con, int urunId)
        {
            try
            {
                var sql = $"select * from frBesinOgeTablosu where UrunId = {urunId}";
                var list = con.Query<frBesinOgeTablosu>(sql).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frBesinOgeTablosu>();
            }
        }

        /// <summary>
        /// Returns one frCariFiyat for each customer from the two ListCari calls. Any customer with
        /// no price for the product gets a new row inserted with price 0 and KdvDahil set. So
        /// reading this list can also write to the database.
        /// </summary>
        public static List<frCariFiyat> CariFiyatlariGetir(SqlConnection con, frUrun urn)
        {
            try
            {
                var cariFiyatlar = new List<frCariFiyat>();
				
                var list = ListCari(con, 2, 1, false);
                list.AddRange(ListCari(con, 4, 1, false));
				
                var cariUrunFiyatlar = CariFiyatlari(con, urn.Id, 0, false, false);

                foreach (var item in list)
                {
                    // If a customer has several price rows for the product, only the first one
                    // found is used.
                    var cariUrunFiyat = cariUrunFiyatlar.Where(u => u.CariId == item.Id).FirstOrDefault();

                    if (cariUrunFiyat == null)
                    {
                        var cu = new frCariFiyat();
                        cu.CariId = item.Id;
                        cu.UrunId = urn.Id;
                        cu.Fiyat = 0;
                        cu.Ad = item.Ad;
                        cu.Unvan = item.Unvan;
                        cu.KdvDahil = true;
                        // The value DB.EkleCariFiyat returns is kept as the new row's Id, so the
                        // returned item carries it.
                        var cuId = DB.EkleCariFiyat(con, cu);
                        cu.Id = cuId;
                        cariFiyatlar.Add(cu);
                    }
                    else
                    {
                        cariFiyatlar.Add(cariUrunFiyat);
                    }
                }

                return cariFiyatlar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCariFiyat>();
            }
        }

        /// <summary>
        /// Returns null both when no extra has this Id and when the query fails. SatisBilgi checks
        /// for null before using the result.
        /// </summary>
        public static frIlave IlaveBilgi(SqlConnection con, int ilaveId)
        {
            try
            {
                var sql = $"select * from frIlave where Id = {ilaveId}";
                var il = con.Query<frIlave>(sql).FirstOrDefault();

                return il;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns the same extras as FisIlaveleri for a product, but without the printer and
        /// linked-product names.
        /// </summary>
        public static List<frIlave> IlaveByUrunId(SqlConnection con, int urunId)
        {
            try
            {
                var sql = $"select * from frIlave where UrunId = {urunId}";
                var list = con.Query<frIlave>(sql).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frIlave>();
            }
        }

        /// <summary>
        /// Returns the extras recorded on one receipt line, limited to the branch in Ayar.SubeId.
        /// </summary>
        public static List<frFisIlave> FisIlaveBilgi(SqlConnection con, int fisId)
        {
            try
            {
                var sql = $"select * from frFisIlave where FisId = {fisId} and SubeId = {Ayar.SubeId}";
                var list = con.Query<frFisIlave>(sql).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frFisIlave>();
            }
        }

        /// <summary>
        /// The keyword is sent to SP_UrunBul as parameter if00, and all matching is done inside
        /// that procedure.
        /// </summary>
        public static List<frUrun> UrunAra(SqlConnection con, string keyword)
        {
            try
            {
                var parameters = new { if00 = keyword };
                var list = con.Query<frUrun>("SP_UrunBul", param: parameters, commandType: CommandType.StoredProcedure, commandTimeout: int.MaxValue).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Searches active customers of one Tip. The keyword is matched anywhere in the name, the
        /// address or any of six phone fields. The keyword goes in as a parameter, while tip is
        /// written into the SQL text.
        /// </summary>
        public static List<frCari> CariAra(SqlConnection con, string keyword, int tip)
        {
            try
            {
                var sql = $@"select c.*
                    from frCari c where c.Aktif = 1 and c.Tip = {tip} 
                    and (
                    c.Ad like '%' + @keyword + '%' 
                    or c.Adres like '%' + @keyword + '%' 
                    or c.Gsm1 like '%' + @keyword + '%'
                    or c.Gsm2 like '%' + @keyword + '%'
                    or c.Gsm3 like '%' + @keyword + '%'
                    or c.Tel1 like '%' + @keyword + '%'
                    or c.Tel2 like '%' + @keyword + '%'
                    or c.Tel3 like '%' + @keyword + '%'
                    )";

                // This variant adds Bakiye from one frListCari row of the customer, or 0 when
                // there is none. The same search conditions are kept.
                if (Ayar.PosCariBakiyeGoster)
                {
                    sql = $@"select c.*,
                    isnull(((select top(1) Bakiye from frListCari where CariId = c.Id)),0) as Bakiye
                    from frCari c where c.Aktif = 1 and c.Tip = {tip} 
                    and (
                    c.Ad like '%' + @keyword + '%' 
                    or c.Adres like '%' + @keyword + '%' 
                    or c.Gsm1 like '%' + @keyword + '%'
                    or c.Gsm2 like '%' + @keyword + '%'
                    or c.Gsm3 like '%' + @keyword + '%'
                    or c.Tel1 like '%' + @keyword + '%'
                    or c.Tel2 like '%' + @keyword + '%'
                    or c.Tel3 like '%' + @keyword + '%'
                    )";
                }

                // A null keyword is sent as an empty string, which makes every like condition '%%'
                // and so returns all active customers of that Tip.
                var list = con.Query<frCari>(sql, new { keyword = keyword ?? "" }).ToList();
                // When Modul.Paket is on, customers whose name is exactly an empty string show
                // their address as the name. A null name is left as it is.
                if (Modul.Paket)
                {
                    foreach (var item in list.Where(u => u.Ad == ""))
                    {
                        item.Ad = item.Adres;
                    }
                }

                // Any customer whose Id equals Ayar.SubeId is removed from the results.
                var list1 = list.Where(u => u.Id != Ayar.SubeId).ToList();
                return list1;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Calls FisIskontoBilgi with false first and returns that record's Tutar. Only when that
        /// call returns null does it try again with true. It returns 0 when both calls find nothing
        /// or anything throws.
        /// </summary>
        public static decimal IskontoSor(SqlConnection con, int fisNo, int subeId)
        {
            try
            {
                var tutarIskonto = FisIskontoBilgi(con, fisNo, false, subeId);
                if (tutarIskonto != null)
                {
                    return tutarIskonto.Tutar;
                }
                else
                {
                    var yuzdeIskonto = FisIskontoBilgi(con, fisNo, true, subeId);
                    if (yuzdeIskonto != null)
                    {
                        return yuzdeIskonto.Tutar;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return 0;
            }
        }

        /// <summary>
        /// Returns one receipt line together with its product's Tartim. It returns null when the Id
        /// is missing, belongs to another branch than Ayar.SubeId, has no matching product, or the
        /// query fails.
        /// </summary>
        public static frFis FisUrunBilgi(SqlConnection con, int fisId)
        {
            try
            {
                var sql = $"select f.*, u.Tartim from frFis f inner join frUrun u on u.Id = f.UrunId where f.Id = {fisId} and f.SubeId = {Ayar.SubeId}";

                var fisUrunBilgi = con.Query<frFis>(sql).FirstOrDefault();

                return fisUrunBilgi;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
    }
}
