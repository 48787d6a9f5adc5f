/*
 * Sends small HTTP requests with RestSharp and hands back the raw response body as a string. Veri
 * POSTs to any address it is given, while Gun and TarihOnline GET fixed paths under Ayar.CekUrl.
 * Each call first sets ServicePointManager.SecurityProtocol to TLS 1.2, a process-wide setting
 * that also applies to later connections made elsewhere in the program.
 */
using System;
using RestSharp;

namespace Lib
{
    public class Cek
    {
        public static string Veri(string adres)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(adres);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Accept", "application/json");
                request.Parameters.Clear();
                IRestResponse response = client.Execute(request);
                return response.Content;
            }
            catch (Exception ex)
            {
                // Unlike Gun and TarihOnline, a thrown exception comes back as text starting with
                // "Hata:" followed by its message, so callers must tell it apart from a real body.
                return "Hata:" + ex.Message.ToString();
            }
        }
        public static string Gun(string dbAdi)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // Today's date as yyyy-MM-dd and the given dbAdi go into the query string as trh
                // and dataAdi.
                var client = new RestClient(Ayar.CekUrl + "api/AzTarihOgren?trh=" + DateTime.Now.ToString("yyyy-MM-dd") + "&dataAdi=" + dbAdi);
                var request = new RestRequest(Method.GET);
                request.AddHeader("Accept", "application/json");
                request.Parameters.Clear();
                IRestResponse response = client.Execute(request);
                return response.Content;
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static string TarihOnline()
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(Ayar.CekUrl + "api/AzTarihOnlineCek");
                var request = new RestRequest(Method.GET);
                request.AddHeader("Accept", "application/json");
                request.Parameters.Clear();
                IRestResponse response = client.Execute(request);
                return response.Content;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
