/*
 * Reads single database records by key and returns them as typed objects. Each static method
 * builds a select, runs it through Dapper's Query on the caller's SqlConnection, and keeps only
 * the first row. Most methods catch every exception, log it through Log.Yzdb (or Log.AzLog for the
 * az and mn tables), and return null, "" or 0. A caller therefore cannot tell a missing row from a
 * failed query. Some lookups chain others: PaketFis calls GonderimSaat, Masa calls Salon, and
 * FitnessCariKalanHak adds two sums from VT.ExecInt.
 */
using Dapper;
using Lib;
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// Holds no fields, so each call depends only on the connection and arguments passed in, and
    /// the methods can be called in any order.
    /// </summary>
    public class Bilgi
    {
        /// <summary>
        /// Returns the frFatura row with this Id, or null when no row matches or the query throws.
        /// </summary>
        public static frFatura Fatura(SqlConnection con, int id)
        {
            try
            {
                // The int is formatted straight into the SQL text, so id 42 becomes "where Id =
                // 42".
                string query = $"select * from frFatura where Id = {id}";
                // FirstOrDefault returns null when no row comes back, and the first row when
                // several match.
                var result = con.Query<frFatura>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                // Reflection supplies the class name "Bilgi" and this method's name, so the log
                // entry names the lookup without hard-coded strings. The empty string is passed as
                // the last argument.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Finds a receipt's frFisKuver row by FisNo, narrowed to one BolgeNo only when bolge is
        /// positive.
        /// </summary>
        public static frFisKuver FisKuverByFisNo(SqlConnection con, int fisNo, int bolge)
        {
            try
            {
                string query = $"select * from frFisKuver where FisNo = {fisNo} ";
                // With fisNo 12 and bolge 0 the query stays "where FisNo = 12 ", and the first
                // match from any region is returned. With bolge 3 it gains " and BolgeNo = 3 ",
                // and the leading space keeps the clauses apart.
                if (bolge > 0) 
                {
                    query += $" and BolgeNo = {bolge} ";
                }
                var result = con.Query<frFisKuver>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Same single-row lookup by Id for frRezervasyon, with null on no match or on error.
        /// </summary>
        public static frRezervasyon Rezervasyon(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frRezervasyon where Id = {id}";
                var result = con.Query<frRezervasyon>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Same single-row lookup by Id for frYazici.
        /// </summary>
        public static frYazici Yazici(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frYazici where Id = {id}";
                var result = con.Query<frYazici>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns 1 if a count over frKullanici runs without throwing and 0 otherwise. The count
        /// itself is thrown away, so only success is tested.
        /// </summary>
        public static int BaglantiTest(SqlConnection con)
        {
            try
            {
                string query = $"select count(Id) from frKullanici";
                con.Query<int>(query).FirstOrDefault();

                return 1;
            }
            catch (Exception ex)
            {
                // This catch returns 0 without logging, unlike most lookups in this class.
                return 0;
            }
        }

        /// <summary>
        /// Matches an active frLisansKullanici by its Parola value, which is sent as a SQL
        /// parameter.
        /// </summary>
        public static frLisansKullanici LisansKullanici(SqlConnection con, string parola)
        {
            try
            {
                string query = $"select * from frLisansKullanici where Parola = @pass and Aktif = 1";
                // With buffered set to false, Dapper streams the rows, so FirstOrDefault reads
                // only the first one instead of loading every match.
                var result = con.Query<frLisansKullanici>(query, new { pass = parola }, buffered: false).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                // Errors here are swallowed without a log entry, and the caller just gets null.
                return null;
            }
        }
        /// <summary>
        /// Single frSalon by Id. Masa also calls it to attach a table's salon.
        /// </summary>
        public static frSalon Salon(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frSalon where Id = {id}";
                var result = con.Query<frSalon>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        public static frKategori Kategori(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frKategori where Id = {id}";
                var result = con.Query<frKategori>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Looks up an frCari row with Tip 5 by exact Ad. The name is sent as a parameter, while
        /// the Tip value is fixed in the SQL.
        /// </summary>
        public static frCari Banka(SqlConnection con, string ad)
        {
            try
            {
                string query = $"select * from frCari where Tip = 5 and Ad = @ad";
                var result = con.Query<frCari>(query, new { ad }).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Single frAltKategori by Id, with null on no match or on error.
        /// </summary>
        public static frAltKategori AltKategori(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frAltKategori where Id = {id}";
                var result = con.Query<frAltKategori>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Matches on the new table and new receipt number together, so both must agree with the
        /// same frMasaTasiLog row.
        /// </summary>
        public static frMasaTasiLog MasaTasiLog(SqlConnection con, int fisno, int masaId)
        {
            try
            {
                string query = $"select * from frMasaTasiLog where YeniMasaId = {masaId} and YeniFisNo = {fisno}";
                var result = con.Query<frMasaTasiLog>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }

        /// <summary>
        /// Returns the first frOmniSatis row for a receipt number.
        /// </summary>
        public static frOmniSatis OmniSatis(SqlConnection con, int fisno)
        {
            try
            {
                string query = $"select * from frOmniSatis where FisNo = {fisno}";
                var result = con.Query<frOmniSatis>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }

        /// <summary>
        /// Returns the next product code for a Tipi as text: the top active UrunKodu plus one. If
        /// the top code is "105", the result is "106".
        /// </summary>
        public static string UrunYeniKod(SqlConnection con, int tipi)
        {
            try
            {
                string query = $"select top(1) UrunKodu from frUrun where Aktif = 1 and Tipi = {tipi} order by UrunKodu desc";
                var result = con.Query<string>(query).FirstOrDefault();
                // A null or empty code gives "". A code that is not a number makes Convert.ToInt32
                // throw, which is logged and also gives "".
                if (!string.IsNullOrEmpty(result))
                {
                    int urunKodu = Convert.ToInt32(result);
                    // A top code of 0 or below is not incremented, and "" is returned instead.
                    if(urunKodu > 0)
                    {
                        urunKodu = urunKodu + 1;
                        return urunKodu.ToString();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return "";
            }
        }
        /// <summary>
        /// Finds the product whose UrunAdi is exactly 'KUVER'. There is no Aktif filter, so an
        /// inactive row can be returned.
        /// </summary>
        public static frUrun KuverUrun(SqlConnection con)
        {
            try
            {
                string query = $"select * from frUrun where UrunAdi = 'KUVER'";
                var result = con.Query<frUrun>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns the first frCekOdeme row linked to the given CekId.
        /// </summary>
        public static frCekOdeme CekOdemeByCekId(SqlConnection con, int cekId)
        {
            try
            {
                string query = $"select * from frCekOdeme where CekId = {cekId}";
                var result = con.Query<frCekOdeme>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Single frTepsi by Id.
        /// </summary>
        public static frTepsi Tepsi(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frTepsi where Id = {id}";
                var result = con.Query<frTepsi>(query).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Single frFisIlave by Id.
        /// </summary>
        public static frFisIlave FisIlave(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frFisIlave where Id = {id}";
                var result = con.Query<frFisIlave>(query).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Single frFitnessCari by Id, whether it is active or not.
        /// </summary>
        public static frFitnessCari FitnessCari(SqlConnection con, int Id)
        {
            try
            {
                string query = $"select * from frFitnessCari where Id = {Id}";
                var result = con.Query<frFitnessCari>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Barkod lookup, sent as a parameter and limited to rows with Aktif = 1.
        /// </summary>
        public static frFitnessCari FitnessCariByBarkod(SqlConnection con, string barkod)
        {
            try
            {
                string query = $"select * from frFitnessCari where Barkod = @barkod and Aktif = 1";
                var result = con.Query<frFitnessCari>(query, new { barkod }).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Returns the IslemTipiId 1 total minus the IslemTipiId 2 total of Miktar for one
        /// frFitnessCari. If 20 is recorded under type 1 and 7 under type 2, the result is 13.
        /// </summary>
        public static int FitnessCariKalanHak(SqlConnection con, int fitnessCariId)
        {
            try
            {
                string query = $"select * from frFitnessCari where Id = {fitnessCariId}";
                var result = con.Query<frFitnessCari>(query).FirstOrDefault();
                // An unknown id returns 0 without running the sums. An error also returns 0, so a
                // zero result does not show which case happened.
                if(result != null)
                {
                    int paketHakki = VT.ExecInt(con, $"select sum(Miktar) from frFitnessHareket where FitnessCariId = {fitnessCariId} and IslemTipiId = 1");
                    int harcanan = VT.ExecInt(con, $"select sum(Miktar) from frFitnessHareket where FitnessCariId = {fitnessCariId} and IslemTipiId = 2");

                    // No lower bound is applied, so the result goes negative when the type 2 total
                    // is larger than the type 1 total.
                    int kalan = paketHakki - harcanan;
                    return kalan;

                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return 0;
            }
        }
        /// <summary>
        /// Single frIlave by Id.
        /// </summary>
        public static frIlave Ilave(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frIlave where Id = {id}";
                var result = con.Query<frIlave>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Finds a package receipt by branch and receipt number, then fills in its GonderimSaat
        /// object.
        /// </summary>
        public static frPaketFis PaketFis(SqlConnection con, int subeId, int fisNo)
        {
            try
            {
                string query = $"select * from frPaketFis where SubeId = {subeId} and FisNo = {fisNo}";
                var result = con.Query<frPaketFis>(query).FirstOrDefault();
                if(result != null)
                {
                    // If the GonderimSaat lookup fails, that method logs the error under its own
                    // name and returns null. The receipt is still returned, with a null
                    // GonderimSaat.
                    result.GonderimSaat = GonderimSaat(con, result.GonderimSaatId);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Single frGonderimSaat by Id. PaketFis also uses it.
        /// </summary>
        public static frGonderimSaat GonderimSaat(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frGonderimSaat where Id = {id}";
                var result = con.Query<frGonderimSaat>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }

        /// <summary>
        /// Returns the frSubeFiyat row for a product and branch pair, or null when that branch has
        /// no row.
        /// </summary>
        public static frSubeFiyat SubeFiyat(SqlConnection con, int urunId, int subeId)
        {
            try
            {
                string query = $"select * from frSubeFiyat where UrunId = {urunId} and SubeId = {subeId}";
                var result = con.Query<frSubeFiyat>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Adds Tip as a parameter to the product and branch match.
        /// </summary>
        public static frSubeKodsuzList SubeKodsuz(SqlConnection con, int urunId, int subeId, string tip)
        {
            try
            {
                string query = $"select * from frSubeKodsuzList where UrunId = {urunId} and SubeId = {subeId} and Tip = @tip";
                var result = con.Query<frSubeKodsuzList>(query, new { tip }).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");

                return null;
            }
        }
        /// <summary>
        /// Errors for the az tables go to Log.AzLog with a combined "Bilgi - AzFirma" label and the
        /// requested Id, not to Log.Yzdb.
        /// </summary>
        public static azFirma AzFirma(SqlConnection con, int Id)
        {
            try
            {
                string query = $"select * from azFirma where Id = {Id}";
                var result = con.Query<azFirma>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - "
                    + MethodBase.GetCurrentMethod().Name, Id);

                return null;
            }
        }

        /// <summary>
        /// Reads the mnKategori table into azKategori objects. It matches on EpId rather than Id,
        /// scoped to one FirmaId.
        /// </summary>
        public static azKategori MnKategori(SqlConnection con, int Id, int firmaId)
        {
            try
            {
                string query = $"select * from mnKategori where EpId = {Id} and FirmaId = {firmaId}";
                var result = con.Query<azKategori>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - "
                    + MethodBase.GetCurrentMethod().Name, Id);
                return null;
            }
        }

        /// <summary>
        /// Matches azUrun on EpId within one FirmaId. The log entry records the EpId that was asked
        /// for.
        /// </summary>
        public static azUrun AzUrun(SqlConnection con, int Id, int firmaId)
        {
            try
            {
                string query = $"select * from azUrun where EpId = {Id} and FirmaId = {firmaId}";
                var result = con.Query<azUrun>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.AzLog(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name + " - "
                    + MethodBase.GetCurrentMethod().Name, Id);
                return null;
            }
        }
        /// <summary>
        /// Finds an frApiFirma row whose SQLData column exactly equals the given text.
        /// </summary>
        public static frApiFirma ApiFirma(SqlConnection con, string data)
        {
            try
            {
                string query = $"select * from frApiFirma where SQLData = @data";
                var result = con.Query<frApiFirma>(query, new { data }).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Matches active frApiFirma rows on Parola plus either Gsm or Email. Gsm is tried first.
        /// </summary>
        public static frApiFirma ApiFirma(SqlConnection con, string username, string pass)
        {
            try
            {
                string query = $"select * from frApiFirma where Gsm = @user and Parola = @pass and Aktif = 1";
                var result = con.Query<frApiFirma>(query, new { user = username, pass }).FirstOrDefault();
                if (result == null)
                {
                    // Replace swaps the single "Gsm" in the query text for "Email", and the second
                    // query reruns with the same parameters.
                    query = query.Replace("Gsm", "Email");
                    result = con.Query<frApiFirma>(query, new { user = username, pass }).FirstOrDefault();
                }
                if(result != null)
                {
                    // Custom format "dd.MM.yyyy HH:mm" gives a two-digit day and month, a
                    // four-digit year and a 24-hour time. Genel.SonGuncelleme then fills
                    // strSonGuncellemeFark.
                    result.strSonGuncelleme = result.SonGuncelleme.ToString("dd.MM.yyyy HH:mm");
                    result.strSonGuncellemeFark = Genel.SonGuncelleme(result.SonGuncelleme);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Row shape of the FmPersonel table read by SpsKullanici. KullaniciId points at the
        /// Kullanici row whose data the staff login reuses.
        /// </summary>
        public class FmPersonel
        {
            public int Id { get; set; }
            public int KullaniciId { get; set; }
            public string KullaniciAdi { get; set; }
            public string Parola { get; set; }
            public bool KendisineAtanan { get; set; }
            public bool Raporlar { get; set; }
            public string PersonelAdi { get; set; }
        }

        /// <summary>
        /// Result of SpsKullanici. Id, KullaniciAdi, Sifre, AdSoyad and ProjeSayisi come from SQL,
        /// and the remaining fields are set in code by login type.
        /// </summary>
        public class FmGirisModel
        {
            public int Id { get; set; }
            public string KullaniciAdi { get; set; }
            public string Sifre { get; set; }
            public string AdSoyad { get; set; }
            public int ProjeSayisi { get; set; }
            public string Personel { get; set; }
            public bool Raporlar { get; set; }
            public bool KendisineAtanan { get; set; }
            public string Tipi { get; set; }
        }

        /// <summary>
        /// Tries a Kullanici login first and then an FmPersonel login. Both name and password are
        /// trimmed. A null username or pass throws inside the try, so it is logged and returns
        /// null.
        /// </summary>
        public static FmGirisModel SpsKullanici(SqlConnection con, string username, string pass)
        {
            try
            {
                string query = @"SELECT
                                    k.Id, k.KullaniciAdi, k.Sifre, k.AdSoyad,
                                    (select count(Id) from KullaniciIliskiliVeritabani where KullaniciID = k.Id and Dashboard = 1) as ProjeSayisi
                                    FROM Kullanici k where k.KullaniciAdi = @user and k.Sifre = @pass";
                // ProjeSayisi counts the KullaniciIliskiliVeritabani rows for this user that have
                // Dashboard = 1.
                var result = con.Query<FmGirisModel>(query, new { user = username.Trim(), pass = pass.Trim() }).FirstOrDefault();
                if (result == null) 
                {
                    string personelSorgu = "select * from FmPersonel where KullaniciAdi = @user and Parola = @pass";
                    var personel = con.Query<FmPersonel>(personelSorgu, new { user = username.Trim(), pass = pass.Trim() }).FirstOrDefault();
                    if(personel != null)
                    {
                        // The staff login loads the linked Kullanici by KullaniciId. If that row
                        // is missing, null is returned even though the staff credentials matched.
                        string girisSorgu = string.Format(@"SELECT
                                    k.Id, k.KullaniciAdi, k.Sifre, k.AdSoyad,
                                    (select count(Id) from KullaniciIliskiliVeritabani where KullaniciID = k.Id and Dashboard = 1) as ProjeSayisi
                                    FROM Kullanici k where k.Id = {0}", personel.KullaniciId);
                        var personelGiris = con.Query<FmGirisModel>(girisSorgu).FirstOrDefault();
                        if(personelGiris != null) 
                        { 
                            // Both AdSoyad and Personel take the staff member's own name,
                            // replacing the linked account's AdSoyad. Raporlar and KendisineAtanan
                            // come from the staff row.
                            personelGiris.AdSoyad = personel.PersonelAdi;
                            personelGiris.KendisineAtanan = personel.KendisineAtanan;
                            personelGiris.Personel = personel.PersonelAdi;
                            personelGiris.Raporlar = personel.Raporlar;
                            personelGiris.Tipi = "Personel";
                            return personelGiris;
                        }
                    }
                }
                else
                {
                    // A direct Kullanici login always gets Raporlar true, KendisineAtanan false,
                    // an empty Personel and Tipi "Tesis".
                    result.Raporlar = true;
                    result.Personel = "";
                    result.KendisineAtanan = false;
                    result.Tipi = "Tesis";
                    return result;
                }
                // Reached when neither login matched, or when a staff login's linked Kullanici row
                // was not found.
                return null;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Id overload of ApiFirma. It does not fill the strSonGuncelleme fields that the login
        /// overload sets.
        /// </summary>
        public static frApiFirma ApiFirma(SqlConnection con, int id)
        {
            try
            {
                string query = $"select * from frApiFirma where Id = {id}";
                var result = con.Query<frApiFirma>(query).FirstOrDefault();

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Loads a table by Id and names its assigned waiter from frKullanici. The left join still
        /// returns a table with no waiter, and AtananGarson is then null.
        /// </summary>
        public static frMasa Masa(SqlConnection con, int id)
        {
            try
            {
                string query = $@"select m.*, ag.Ad as AtananGarson from frMasa m
                                left join frKullanici ag on ag.Id = m.AtananGarsonId 
                                where m.Id = {id}";
                var result = con.Query<frMasa>(query).FirstOrDefault();
                if(result != null)
                {
                    // Salon logs and returns null on failure, and the table is still returned with
                    // its Salon left unset.
                    var salon = Salon(con, result.SalonId);
                    if(salon != null)
                    {
                        result.Salon = salon;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
    }
}
