/*
 * Talks to an HTTP service rooted at Ayar.FtpUrl through RestSharp, setting the process-wide
 * ServicePointManager protocol to TLS 1.2 before each request. TarihOnayla fetches a reply through
 * TarihOnline and unwraps its Message when it parses as a successful ApiResult, while Bas posts a
 * backup file with a company number. Neither public method throws: failures come back as strings.
 */
using System;
using System.IO;
using System.Net;

namespace Lib
{
    public class Ftp
    {
        /// <summary>
        /// Returns the raw body of a GET to the AzTarihOnlineCek endpoint, or "" if building or
        /// sending the request throws.
        /// </summary>
        private static string TarihOnline()
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                var client = new RestSharp.RestClient(Ayar.FtpUrl + "api/AzTarihOnlineCek");
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                request.AddHeader("Accept", "application/json");
                request.Parameters.Clear();
                RestSharp.IRestResponse response = client.Execute(request);
                string io = response.Content;
                return io;
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static string TarihOnayla()
        {
            try
            {
                string io = TarihOnline();
                if (io != "")
                {
                    // A reply with Status true yields Message; Status false or a null result falls
                    // through to return the raw text, and text that is not JSON makes
                    // DeserializeObject throw, giving "".
                    ApiResult apires = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResult>(io);
                    if (apires != null)
                    {
                        if (apires.Status == true)
                        {
                            return apires.Message;
                        }
                    }
                }
                return io;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Uploads a backup file for a company and returns the service reply, or an error text
        /// ("Hata : ...") when the upload fails or the service answers with an error status. A
        /// null path passes the empty check.
        /// </summary>
        public static string Bas(string yol, int firmaId)
        {
            try
            {
                Log.YazTxt("Ftp Bas İşlemleri Başladı");

                if (yol == "")
                {
                    return "Yol Boştu";
                }
                if (firmaId > 0)
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    var client = new RestSharp.RestClient(Ayar.FtpUrl + "Api/");
                    var request = new RestSharp.RestRequest("YedekBas", RestSharp.Method.POST);
                    // The file part is named after the file without its extension, so a path
                    // ending in data.bak sends a part named "data".
                    request.AddFile(Path.GetFileNameWithoutExtension(yol), yol);
                    request.AddParameter("FirmaId", firmaId.ToString());
                    RestSharp.IRestResponse response = client.Execute(request);
                    // ?? binds looser than +, so without an ErrorMessage the text is the numeric
                    // status plus its description, for example "Hata : 500 Internal Server Error".
                    if (!response.IsSuccessful) return "Hata : " + (response.ErrorMessage ?? (int)response.StatusCode + " " + response.StatusDescription);
                    return response.Content;
                }
                return "Firma İzinlerinde Hata Vardı";
            }
            catch (Exception ex)
            {
                return "Hata : " + ex.Message;
            }
        }
    }
}
