/*
 * Talks to the service at Ayar.BktsUrl over HTTP and turns its replies into this program's own
 * types. GetToken posts the configured credentials and stores the returned bearer token in
 * Ayar.BktsToken; every other request reads that field, so a token must be fetched before they can
 * carry one. Reads go through small private helpers that GET an endpoint and return the parsed
 * JsonTypeResult, or one with Result false after logging. GelenBildirimList pulls received
 * notifications with their details, and AlisBildirimi takes one stored notification, builds a
 * header and detail list, serializes both and PUTs them back. Failures are logged with the
 * caller's connection and end as empty strings or lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Net.Http;
using static Lib.Enums;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;


namespace Lib
{
    /// <summary>
    /// All members are static and the class keeps no fields; the token, GLN, key, URL and company
    /// name it uses all live on Ayar.
    /// </summary>
    public class BKTS
    {
        #region Ortak


        /// <summary>
        /// Requests a bearer token with a form-encoded password grant using the user name and
        /// password from Ayar. On success the token is both returned and stored in Ayar.BktsToken
        /// for later requests; on any failure the result is an empty string.
        /// </summary>
        public static string GetToken(SqlConnection con)
        {
            try
            {
                List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
                keys.Add(new KeyValuePair<string, string>("grant_type", "password"));
                keys.Add(new KeyValuePair<string, string>("username", Ayar.BktsKullaniciAdi));
                keys.Add(new KeyValuePair<string, string>("Password", Ayar.BktsParola));

                List<KeyValuePair<string, string>> paramList = keys;
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(paramList);

                using (HttpClient client = new HttpClient())
                {
                    // Blocks on .Result until the POST completes; HttpClient does not throw on
                    // error status codes, so a rejected login is only noticed when the body cannot
                    // be parsed or lacks the token field.
                    HttpResponseMessage result = client.PostAsync(Ayar.BktsUrl + "Token", formContent).Result;

                    string sonuc = result.Content.ReadAsStringAsync().Result;
                    JObject src = JObject.Parse(sonuc);

                    // If the reply has no access_token field the indexer yields null, ToString
                    // throws, and the catch below logs and returns an empty string.
                    var token = src["access_token"].ToString();

                    // An empty token leaves the previously stored Ayar.BktsToken in place and
                    // falls through to return an empty string.
                    if (!string.IsNullOrEmpty(token))
                    {
                        Ayar.BktsToken = token;
                        return token;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                // Every catch in this class reports the exception with the declaring type and
                // method names through Log.Yzdb, using the connection the caller supplied.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }

        /// <summary>
        /// Maps an error code string to a fixed message text; the match is exact string equality,
        /// so a code with extra spaces or a leading zero dropped falls to the default.
        /// </summary>
        public static string Hata(string kod)
        {
            string Sonuc = "";
            // A null or unknown code matches no case and takes the default branch, so the method
            // never returns null or an empty string.
            switch (kod)
            {
                case "11111":
                    Sonuc = "Servis Parametreleri formatı yanlış gönderildi. Formatları kontrol ederek tekrar deneyiniz.";
                    break;
                case "10007":
                    Sonuc = "Bu sıra numarası zaten kayıtlı.";
                    break;
                case "10008":
                    Sonuc = "Bu ürüne ait deaktivasyon bildirimi yapıldığından işlem yapılamaz.";
                    break;
                case "10201":
                    Sonuc = "Belirtilen ürün sistemimizde kayıtlı değildir.";
                    break;
                case "10202":
                    Sonuc = "Belirtilen ürünün son kullanma tarihi geçmiştir.";
                    break;
                case "10204":
                    Sonuc = "Belirtilen ürüne ait önceden bildirim yapıldığı için stokunuzda görünmüyor.";
                    break;
                case "10205":
                    Sonuc = "Bu ürünün satışı yasaklanmıştır.";
                    break;
                case "10207":
                    Sonuc = "Bu ürün önceden ihraç edilmiştir.";
                    break;
                case "11012":
                    Sonuc = "Parti numarası bilgisi yok yada geçersiz.";
                    break;
                case "11013":
                    Sonuc = "Ürün barkod bilgisi yok yada geçersiz.";
                    break;
                case "11015":
                    Sonuc = "Üretim zamanı bilgisi yok yada geçersiz.";
                    break;
                case "11016":
                    Sonuc = "Son kullanma tarihi bilgisi yok yada geçersiz.";
                    break;
                case "11017":
                    Sonuc = "İşletme T.C Kimlik Numarası/Vergi Numarası 10 ya da 11 Haneli Olmalıdır.";
                    break;
                case "11018":
                    Sonuc = "Sender(GLN/İzin numarası) bilgisi boş geçilemez.";
                    break;
                case "11019":
                    Sonuc = "Receiver(GLN/İzin numarası) bilgisi boş geçilemez.";
                    break;
                case "11020":
                    Sonuc = "İmha referans numarası(destructionNote) boş geçilemez.";
                    break;
                case "11021":
                    Sonuc = "Bildirim türü yanlış.";
                    break;
                case "11022":
                    Sonuc = "Deaktivasyon kodu boş geçilemez.";
                    break;
                case "11023":
                    Sonuc = "Belge numarası boş geçilemez.";
                    break;
                case "11024":
                    Sonuc = "Belge tarihi boş geçilemez.";
                    break;
                case "11025":
                    Sonuc = "İade sebebi kodu boş geçilemez.";
                    break;
                case "11026":
                    Sonuc = "İade sebebi kodu yanlış.";
                    break;
                case "11027":
                    Sonuc = "Deaktivasyon kodu yanlış.";
                    break;
                case "11050":
                    Sonuc = "Firmadan firmaya satış yapılamaz!";
                    break;
                case "11051":
                    Sonuc = "Toptancıdan firmaya satış yapılamaz!";
                    break;
                case "11052":
                    Sonuc = "Bayiden firmaya satış yapılamaz!";
                    break;
                case "11053":
                    Sonuc = "Bayiden toptancıya satış yapılamaz!";
                    break;
                case "11054":
                    Sonuc = "Toptancıdan çiftçiye satış yapılamaz!";
                    break;
                case "11055":
                    Sonuc = "Firmadan çiftçiye satış yapılamaz!";
                    break;
                case "11056":
                    Sonuc = "Karekod bilgisi boş geçilemez.";
                    break;
                case "11057":
                    Sonuc = "Tek seferde en fazla 5000 ürün için stok kontrolü yapılabilir.";
                    break;
                case "11101":
                    Sonuc = "Key bilgisi ile işletme GLN/İzin Numarası uyuşmamaktadır.";
                    break;
                case "11102":
                    Sonuc = "Receiver(GLN/İzin Numarası) bilgisine kayıtlarımızda rastlanmamıştır.";
                    break;
                case "11208":
                    Sonuc = "İhracat alıcı bilgisi boş geçilemez.";
                    break;
                case "11209":
                    Sonuc = "Ülke boş geçilemez.";
                    break;
                case "11210":
                    Sonuc = "Ülke geçersiz.";
                    break;
                case "11211":
                    Sonuc = "İthalat yapılan firma boş geçilemez.";
                    break;
                case "12001":
                    Sonuc = "Kaydedilmek istenen ürünlerden daha önce kaydedilen ürün bulunmaktadır.";
                    break;
                case "12002":
                    Sonuc = "Alımı yapılmak istenen ürünlerden alıma uygun olmayan ürün bulunmaktadır.";
                    break;
                case "12003":
                    Sonuc = "Satış iptali yapılmak istenen ürünlerden durumu uygun olmayan ürünler bulunmaktadır.";
                    break;
                case "12004":
                    Sonuc = "Stokta olmayan ürünler için işlem yapılamaz.";
                    break;
                case "12005":
                    Sonuc = "Seri numarası bilgisi yok yada geçersiz.";
                    break;
                case "12006":
                    Sonuc = "Ürün notu geçersizdir.";
                    break;
                case "12007":
                    Sonuc = "Koli numarası geçersizdir.";
                    break;
                case "12008":
                    Sonuc = "Palet numarası geçersizdir.";
                    break;
                case "14000":
                    // The #karekod marker is returned as written; nothing in this method replaces
                    // it with an actual code.
                    Sonuc = "Gönderilen #karekod numaralı karekod ile sistem tarafından oluşturulan karekod uyuşmuyor.";
                    break;
                default:
                    Sonuc = "BKTS Hatası!";
                    break;
            }
            return Sonuc;
        }
        #endregion
        #region Api Transaction Fonksiyonlar
        /// <summary>
        /// Fetches userInf with the stored bearer token, joins its UserName and Comment into one
        /// display name, and caches that name in Ayar.BktsFirmaAdi.
        /// </summary>
        public static string GetFirmaAdi(SqlConnection con)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;

                    string jsonString = "";
                    jsonString = client.DownloadString(Ayar.BktsUrl + "api/main/userInf");
                    // The outer reply is a JsonTypeResult whose Data holds the account object, so
                    // Data is turned back into text and parsed again as a JObject.
                    JsonTypeResult jr = JsonConvert.DeserializeObject<JsonTypeResult>(jsonString);
                    JObject src = JObject.Parse(jr.Data.ToString());

                    var name = src["UserName"].ToString();
                    var unvan = src["Comment"].ToString();

                    // For UserName "A" and Comment "B" the stored name is "A // B"; a missing
                    // field makes ToString throw, which ends in the catch.
                    var firmaAdi = name + " // " + unvan;

                    if (firmaAdi != "")
                    {
                        Ayar.BktsFirmaAdi = firmaAdi;
                        return firmaAdi;
                    }
                    else
                    {
                        Ayar.BktsFirmaAdi = "";
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure Ayar.BktsFirmaAdi keeps whatever value it had before.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        /// <summary>
        /// Looks up a company name for a GLN through getCompanyNameFromGln and returns Data as
        /// text, or an empty string when the lookup reports Result false, including when that
        /// helper caught its own exception.
        /// </summary>
        public static string GlnToFirmaAdi(SqlConnection con, string gln)
        {
            try
            {
                var js = getCompanyNameFromGln(con, gln);
                if (js.Result)
                    return js.Data.ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        /// <summary>
        /// Same pattern as GlnToFirmaAdi, but for a product name looked up by GTIN.
        /// </summary>
        public static string GtinToUrunAdi(SqlConnection con, string gtin)
        {
            try
            {
                var js = getProductNameFromGTIN(con, gtin);
                if (js.Result)
                    return js.Data.ToString();
                else
                    return "";
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        /// <summary>
        /// Loads one stored incoming notification by id and rebuilds it as a DocumentHeader, with
        /// Ayar's GLN as sender and the stored IslemiYapanGln (which GelenBildirimList fills from
        /// the notification's SENDER) as receiver. It maps each stored detail row to a
        /// DocumentDetail and PUTs both through sendNotificationAndDetail. Returns the service's
        /// error list as text on rejection, a fixed success text on acceptance, and an empty string
        /// when nothing was found, serialization failed or an exception was thrown.
        /// </summary>
        public static string AlisBildirimi(SqlConnection con, int bildirimId)
        {
            try
            {
                var liste = Liste.BktsGelenBildirim(con, bildirimId);
                // Only the first row returned by Liste.BktsGelenBildirim is used; any further rows
                // are ignored.
                var bildirim = liste.FirstOrDefault();
                if (bildirim != null)
                {
                    DocumentHeader dh = new DocumentHeader();
                    dh.sender = Ayar.BktsGln;
                    dh.receiver = bildirim.IslemiYapanGln;
                    dh.key = Ayar.BktsKey;
                    dh.actionType = "P";
                    dh.documentNumber = bildirim.DokumanNo;
                    // The header date is sent as yyyy-MM-dd, while getReceivedTransactionList
                    // queries with dd.MM.yyyy.
                    dh.documentDate = bildirim.Tarih.ToString("yyyy-MM-dd");
                    dh.note = "Alış Bildirimi";

                    // Fields that do not apply are still set so they serialize with explicit
                    // values: the two country fields as null, the rest as empty strings.
                    dh.deactivationNote = "";
                    dh.exportReceiverNote = "";
                    dh.exportCountry = null;
                    dh.importSenderNote = "";
                    dh.importCountry = null;
                    dh.returnNote = "";
                    dh.destructionNote = "";
                    dh.idTaxNo = "";

                    // GetJson returns an empty string only when serialization threw, so an empty
                    // header stops the send and the method returns an empty string.
                    var header = GetJson(con, dh);
                    if (header != "")
                    {
                        List<DocumentDetail> dtList = new List<DocumentDetail>();

                        // PaletNo goes to parentCarrierNo and KoliNo to carrierNo, matching how
                        // GelenBildirimList filled them from CARRIERLABEL1 and CARRIERLABEL2. An
                        // empty Detaylar still sends an empty JSON array; a null one throws here
                        // and ends in the catch.
                        foreach (var d in bildirim.Detaylar)
                        {
                            DocumentDetail dt = new DocumentDetail();
                            dt.serialNumber = d.SeriNo;
                            dt.lotNumber = d.PartiNo;
                            dt.gtinNumber = d.UrunGtin;
                            dt.parentCarrierNo = d.PaletNo;
                            dt.carrierNo = d.KoliNo;
                            dt.productNote = "";
                            dt.productionDate = d.UretimTarihi;
                            dt.expirationDate = d.SKT;
                            dtList.Add(dt);
                        }
                        var detail = GetJson(con, dtList);

                        if (detail != "")
                        {
                            // The business's own GLN goes with its key, as the header's sender.
                            var res = sendNotificationAndDetail(con, Ayar.BktsGln, Ayar.BktsKey, header, detail);
                            // A transport failure also arrives here with Result false; whatever
                            // GetErrorMessage cannot parse as an error list comes back as an empty
                            // string.
                            if (!res.Result)
                            {
                                // error message is in Data property
                                string ErrorMsg = GetErrorMessage(con, res.Data);
                                return ErrorMsg;
                            }
                            else
                            {
                                return "Mal Kabul Başarılı!";
                            }
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        #endregion
        #region Json Fonksiyonlar

        /// <summary>
        /// Deserializes the Data part of a failed reply as a list of ErrorMessage and joins them
        /// one per line as Code-Message. For entries {10201, msg1} and {11013, msg2} the result is
        /// "10201-msg1\n11013-msg2\n", with a trailing newline; null Data or a body of another
        /// shape throws and returns an empty string.
        /// </summary>
        private static string GetErrorMessage(SqlConnection con, object jsonData)
        {
            try
            {
                List<ErrorMessage> errorMessage = JsonConvert.DeserializeObject<List<ErrorMessage>>(jsonData.ToString());
                StringBuilder sb = new StringBuilder();
                foreach (var err in errorMessage)
                {
                    sb.Append(err.Code + "-" + err.Message + "\n");
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
        /// <summary>
        /// Wraps the header and detail JSON together with the GLN and key into one body and PUTs it
        /// to setTransactionAndDetail using the stored bearer token, then parses the reply as a
        /// JsonTypeResult.
        /// </summary>
        private static JsonTypeResult sendNotificationAndDetail(SqlConnection con, string Gln, string Key, string HeaderText, string DetailText)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;
                    client.Headers["Content-Type"] = "application/json";
                    client.Headers["Accept"] = "*/*";

                    var reqParm = new Dictionary<string, object>();
                    reqParm.Add("Gln", Gln);
                    reqParm.Add("Key", Key);
                    // HeaderText and DetailText are already JSON, so here they are serialized as
                    // string values and reach the service escaped inside the outer object, not as
                    // nested objects.
                    reqParm.Add("DocumentHeader", HeaderText);
                    reqParm.Add("DocumentDetail", DetailText);
                    var json = JsonConvert.SerializeObject(reqParm, Newtonsoft.Json.Formatting.Indented);

                    byte[] byteArray = Encoding.UTF8.GetBytes(json);
                    // WebClient throws on non-success HTTP status codes, so a server-side error
                    // lands in the catch rather than in a parsed reply.
                    byte[] responsebytes = client.UploadData(Ayar.BktsUrl + "api/main/setTransactionAndDetail", "PUT", byteArray);

                    string responsebody = Encoding.UTF8.GetString(responsebytes);

                    return JsonConvert.DeserializeObject<JsonTypeResult>(responsebody);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                // The fallback carries Result false and nothing else, so callers see the same
                // shape as a rejected request.
                JsonTypeResult response = new JsonTypeResult();
                response.Result = false;
                return response;
            }
        }
        /// <summary>
        /// Serializes any object with Json.NET default settings; on failure it logs the object's
        /// ToString with the exception and returns an empty string, which callers treat as a stop
        /// signal.
        /// </summary>
        private static string GetJson(SqlConnection con, object type)
        {
            try
            {
                return JsonConvert.SerializeObject(type);
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "gelen : " + type.ToString());
                return "";
            }
        }

        #endregion

        #region İşlem Fonksiyonları

        /// <summary>
        /// Builds the list of incoming notifications for Ayar's GLN, then fills each one's sender
        /// company name and detail rows. That costs one list request plus two requests per
        /// notification, made one after another. Any exception discards everything gathered so far
        /// and returns an empty list; a list request with Result false also gives an empty list.
        /// </summary>
        public static List<frBktsGelenBildirim> GelenBildirimList(SqlConnection con)
        {
            try
            {
                var bildirimler = new List<frBktsGelenBildirim>();

                // Computed from DateTime.Today, the window spans 105 days in total, from 100 days
                // back to 5 days ahead, with the time of day ignored.
                var baslangic = DateTime.Today.AddDays(-100);
                var bitis = DateTime.Today.AddDays(5);
                var js = getReceivedTransactionList(con, Ayar.BktsGln, Ayar.BktsKey, "", baslangic, bitis, "");
                if (js.Result)
                {
                    // Data holds the header array; each header becomes one frBktsGelenBildirim,
                    // with SENDER kept as IslemiYapanGln and WAYBILLDATE parsed by
                    // Convert.ToDateTime, which reads it using the current culture.
                    var res = JsonConvert.DeserializeObject<List<BktsGelenBildirimJson>>(js.Data.ToString());
                    foreach (var item in res)
                    {
                        var f = new frBktsGelenBildirim
                        {
                            UrunSayisi = item.DETAILCOUNT,
                            AliciGln = item.RECEIVER,
                            BaslikDurumu = item.HEADERSTATE,
                            BaslikId = item.HEADERID,
                            DokumanNo = item.WAYBILLNUMBER,
                            IslemiYapanGln = item.SENDER,
                            IslemTuru = item.OPERATION,
                            Tarih = Convert.ToDateTime(item.WAYBILLDATE)
                        };

                        bildirimler.Add(f);
                    }

                    // This second pass needs the headers first because each detail request is
                    // keyed by BaslikId.
                    foreach (var item in bildirimler)
                    {
                        // A failed company lookup leaves GonderenFirma as an empty string rather
                        // than stopping the loop.
                        string FirmaAdi = GlnToFirmaAdi(con, item.IslemiYapanGln);
                        item.GonderenFirma = FirmaAdi;

                        var detayJs = getTransactionListDetail(con, Ayar.BktsGln, Ayar.BktsKey, item.BaslikId);
                        // When the detail request reports Result false, Detaylar is left as it was
                        // and the notification is still returned.
                        if (detayJs.Result)
                        {
                            var fDetayList = new List<frBktsGelenBildirimDetay>();
                            var detayJsonList = JsonConvert.DeserializeObject<List<BktsGelenBildirimDetayJson>>(detayJs.Data.ToString());
                            foreach (var b in detayJsonList)
                            {

                                // Dates arrive as text; only the part before the first T is kept,
                                // so the time of day is dropped. A value without a T keeps the
                                // fixed fallback date instead, and a null value throws, which
                                // empties the whole result through the catch.
                                var pDate = "2000-01-01";
                                if (b.PRODUCTIONDATE.Contains("T"))
                                {
                                    var s = b.PRODUCTIONDATE.Split('T');
                                    pDate = s[0];
                                }

                                var ExPDate = "2050-01-01";
                                if (b.EXPIRATIONDATE.Contains("T"))
                                {
                                    var s = b.EXPIRATIONDATE.Split('T');
                                    ExPDate = s[0];
                                }

                                // Missing carrier labels become empty strings so later
                                // serialization sends "" rather than null.
                                var palet = (b.CARRIERLABEL1 == null ? "" : b.CARRIERLABEL1);
                                var koli = (b.CARRIERLABEL2 == null ? "" : b.CARRIERLABEL2);

                                // Each detail copies the parent's IslemTuru as SonIslemTuru and
                                // the parent's Id as GelenBildirimId.
                                var fDetay = new frBktsGelenBildirimDetay
                                {
                                    DetayId = b.DETAILID,
                                    UrunKarekod = b.KAREKOD,
                                    UrunGtin = b.GTIN,
                                    PartiNo = b.LOTNUMBER,
                                    SeriNo = b.SERIALNUMBER,
                                    UretimTarihi = Convert.ToDateTime(pDate),
                                    SKT = Convert.ToDateTime(ExPDate),
                                    SonIslemTuru = item.IslemTuru,
                                    PaletNo = palet,
                                    KoliNo = koli,
                                    Durum = b.STATUS,
                                    GelenBildirimId = item.Id
                                };
                                fDetayList.Add(fDetay);
                            }
                            item.Detaylar = fDetayList;
                        }
                    }

                }
                return bildirimler;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frBktsGelenBildirim>();
            }
        }
        /// <summary>
        /// Each get helper below follows one pattern: a GET with the stored bearer token, the reply
        /// parsed as JsonTypeResult, and on any exception, including an HTTP error status from
        /// WebClient, a logged failure returned as Result false.
        /// </summary>
        private static JsonTypeResult getProductNameFromGTIN(SqlConnection con, string Gtin)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;

                    string jsonString = "";
                    jsonString = client.DownloadString(Ayar.BktsUrl + "api/main/getProductName?Gtin=" + Gtin);
                    return JsonConvert.DeserializeObject<JsonTypeResult>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                JsonTypeResult response = new JsonTypeResult();
                response.Result = false;
                return response;
            }
        }
        /// <summary>
        /// Fetches the company name registered for a GLN; GlnToFirmaAdi uses it, and that runs once
        /// per notification in GelenBildirimList.
        /// </summary>
        private static JsonTypeResult getCompanyNameFromGln(SqlConnection con, string GlnNo)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;

                    string jsonString = "";
                    jsonString = client.DownloadString(Ayar.BktsUrl + "api/main/getCompanyNameFromGln?GlnNo=" + GlnNo);
                    return JsonConvert.DeserializeObject<JsonTypeResult>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                JsonTypeResult response = new JsonTypeResult();
                response.Result = false;
                return response;
            }
        }
        /// <summary>
        /// Requests the received-notification list for the given GLN and key, passing document
        /// number, notification type and the date range as query values.
        /// </summary>
        private static JsonTypeResult getReceivedTransactionList(SqlConnection con, string Gln, string Key, string DocumentNumber, DateTime StartDate, DateTime EndDate, string NotificationType)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;

                    string jsonString = "";
                    // Both dates are written as dd.MM.yyyy, so the time of day on StartDate and
                    // EndDate is not sent.
                    jsonString = client.DownloadString(Ayar.BktsUrl + "api/main/getReceivedTransactionList?Key=" + Key + "&Gln=" + Gln + "&DocumentNumber=" + DocumentNumber + "&StartDate=" + StartDate.ToString("dd.MM.yyyy") + "&EndDate=" + EndDate.ToString("dd.MM.yyyy") + "&NotificationType=" + NotificationType);
                    return JsonConvert.DeserializeObject<JsonTypeResult>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                JsonTypeResult response = new JsonTypeResult();
                response.Result = false;
                return response;
            }
        }
        /// <summary>
        /// Fetches the detail rows for one header id from getTransactionDetailList;
        /// GelenBildirimList calls it once per notification.
        /// </summary>
        private static JsonTypeResult getTransactionListDetail(SqlConnection con, string Gln, string Key, string HeaderId)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Ayar.BktsToken;
                    client.Encoding = Encoding.UTF8;

                    string jsonString = "";
                    jsonString = client.DownloadString(Ayar.BktsUrl + "api/main/getTransactionDetailList?Key=" + Key + "&Gln=" + Gln + "&HeaderId=" + HeaderId);
                    return JsonConvert.DeserializeObject<JsonTypeResult>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                JsonTypeResult response = new JsonTypeResult();
                response.Result = false;
                return response;
            }
        }

        #endregion
    }
}
