/*
 * Posts a mobile report as JSON to the vendor service, and fetches or registers a company record
 * there. Every address is built by appending a path to Ayar.ApimUrl. Failures are logged through
 * Log.YazTxt and never thrown: RaporGonder returns text starting with "Error : ", and the company
 * methods return null. Firma and FirmaEkle unwrap the reply the same way. They read raw text from
 * Cek.Veri, parse an ApiResult from it, then parse a frApiFirma from that result's Message string,
 * and they keep the company only when it is active.
 */
using Lib;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace Lib
{
    public class Apim
    {
        public static string RaporGonder(MobilRaporJsonModel model)
        {
            try
            {
                // This sets a static, process-wide setting, so every later ServicePointManager
                // connection in the process is limited to TLS 1.2, not just this request.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(Ayar.ApimUrl + "Api/");
                RestRequest request = new RestRequest("ZPost", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(model);
                // The timeout is in milliseconds, and int.MaxValue is about 24.8 days, so the call
                // waits for as long as the transport itself allows.
                request.Timeout = int.MaxValue;

                var response = client.Execute(request);
                // Only a non-null ErrorMessage counts as a failure. The HTTP status code is never
                // checked, so an error status that comes with a body still reaches the Content
                // return.
                if (response.ErrorMessage != null)
                {
                    Log.YazTxt("Apim.RaporGonder response.ErrorMessage : " + response.ErrorMessage.ToString());
                    return "Error : " + response.ErrorMessage;
                }
                Log.YazTxt("Apim.RaporGonder response.Content : " + response.Content.ToString());
                return response.Content;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Apim.RaporGonder exc : " + ex.Message.ToString());
                return "Error : " + ex.Message.ToString();
            }
        }

        public static frApiFirma Firma(string dataAdi)
        {
            try
            {
                string url = Ayar.ApimUrl + "api/Firma?dbAdi=" + dataAdi + "&p=azpos";
                string j = Cek.Veri(url);
                // An empty reply and a reply starting with "Hata:" are both treated as no company,
                // and neither is parsed.
                if (j!= "")
                {
                    if (!j.StartsWith("Hata:"))
                    {
                        ApiResult ar = JsonConvert.DeserializeObject<ApiResult>(j);
                        if (ar != null)
                        {
                            if (ar.Status == true)
                            {
                                // The company arrives as a JSON string inside Message, so it is
                                // deserialized a second time.
                                frApiFirma firma = JsonConvert.DeserializeObject<frApiFirma>(ar.Message);
                                if (firma != null)
                                {
                                    // An inactive company leads to the same null as a missing one,
                                    // so callers cannot tell the two apart.
                                    if (firma.Aktif == true)
                                    {
                                        return firma;
                                    }
                                }
                            }
                        }
                    }
                }
                // This is reached on an empty reply, a "Hata:" reply, a null ApiResult, a false
                // Status, a null company or an inactive company.
                return null;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Apim.Firma exc : " + ex.Message.ToString());
                return null;
            }
        }


        /// <summary>
        /// This follows the same path as Firma with a different endpoint and extra query values. It
        /// returns the registered company only when the reply marks it active.
        /// </summary>
        public static frApiFirma FirmaEkle(string dataAdi,string sqlParola,string acilisSaati)
        {
            try
            {
                string url = Ayar.ApimUrl + "api/FirmaEkle?dbAdi=" + dataAdi + "&sqlParola=" + sqlParola + "&acilisSaati=" + acilisSaati + "&p=azpos";
                string j = Cek.Veri(url);
                if (j != "")
                {
                    if (!j.StartsWith("Hata:"))
                    {
                        ApiResult ar = JsonConvert.DeserializeObject<ApiResult>(j);
                        if (ar != null)
                        {
                            if (ar.Status == true)
                            {
                                frApiFirma firma = JsonConvert.DeserializeObject<frApiFirma>(ar.Message);
                                if (firma != null)
                                {
                                    if (firma.Aktif == true)
                                    {
                                        return firma;
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.YazTxt("Apim.FirmaEkle exc : " + ex.Message.ToString());
                return null;
            }
        }




    }
}
