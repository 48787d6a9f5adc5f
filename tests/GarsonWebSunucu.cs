// Starts the waiters' web app for the tests the way 002_GarsonWeb/baslat.sh does (Mono's FastCGI server
// behind nginx), on a copy of the site whose connection string points at the tests' SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    public sealed class GarsonWebSunucu : IDisposable
    {
        Process surec;
        string site;

        public string Adres { get; private set; }
        public string Veritabani => "garsonweb";

        /// <summary>Starts the app once, on the given SQL Server stand-in; later calls do nothing.</summary>
        public void Baslat(SqlSunucu sql)
        {
            if (surec != null) return;
            string kok = SqlSunucu.RepoKoku();
            site = Path.Combine(Path.GetTempPath(), "garsonweb-" + Guid.NewGuid().ToString("N"));
            foreach (var d in new[] { "bin", "Views" }) Kopyala(Path.Combine(kok, "002_GarsonWeb", d), Path.Combine(site, d));
            File.Copy(Path.Combine(kok, "002_GarsonWeb", "Global.asax"), Path.Combine(site, "Global.asax"));
            File.WriteAllText(Path.Combine(site, "Web.config"), File.ReadAllText(Path.Combine(kok, "002_GarsonWeb", "Web.config"))
                .Replace("Data Source=.,14330;Initial Catalog=Garson;User ID=sa;Password=garson", sql.BaglantiCumlesi(Veritabani)));
            int port = SqlSunucu.BosPort();
            Adres = "http://127.0.0.1:" + port + "/";
            var psi = new ProcessStartInfo("bash", $"\"{Path.Combine(kok, "002_GarsonWeb", "baslat.sh")}\"") { UseShellExecute = false };
            psi.EnvironmentVariables["VT_BASLAT"] = "0";
            psi.EnvironmentVariables["SITE"] = site;
            psi.EnvironmentVariables["WEB_PORT"] = port.ToString();
            surec = Process.Start(psi);
            using (var c = new HttpClient())
            {
                var son = DateTime.UtcNow.AddSeconds(120);
                while (true)
                {
                    try { if (c.GetAsync(Adres).Result.StatusCode == HttpStatusCode.OK) break; }
                    catch (AggregateException) { }
                    if (DateTime.UtcNow > son) throw new InvalidOperationException("GarsonWeb did not start");
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>A browser-like client of its own: it keeps the session cookie.</summary>
        public HttpClient Istemci()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Adres) };
        }

        static void Kopyala(string kaynak, string hedef)
        {
            Directory.CreateDirectory(hedef);
            foreach (var f in Directory.GetFiles(kaynak)) File.Copy(f, Path.Combine(hedef, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(kaynak)) Kopyala(d, Path.Combine(hedef, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            if (surec == null) return;
            // TERM lets baslat.sh stop the FastCGI server and nginx it started.
            Process.Start("kill", "-TERM " + surec.Id).WaitForExit();
            surec.WaitForExit(10000);
            surec.Dispose();
            try { Directory.Delete(site, true); } catch (IOException) { }
        }
    }

    public static class WebOrtak
    {
        /// <summary>POSTs the form to /Login/{eylem} and returns the body, HTML entities decoded.</summary>
        public static string Post(this HttpClient istemci, string eylem, params (string, object)[] alanlar)
        {
            var form = new List<KeyValuePair<string, string>>();
            foreach (var (ad, deger) in alanlar) form.Add(new KeyValuePair<string, string>(ad, Convert.ToString(deger, System.Globalization.CultureInfo.InvariantCulture)));
            var cevap = istemci.PostAsync("Login/" + eylem, new FormUrlEncodedContent(form)).Result;
            return WebUtility.HtmlDecode(cevap.Content.ReadAsStringAsync().Result);
        }
    }
}
