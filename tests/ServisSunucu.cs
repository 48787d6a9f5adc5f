// Starts the vendor's web services stand-in (stubs/Servis) for the tests: a free port on 127.0.0.1 and a
// fresh data folder, where it keeps the companies, reports and backups it receives; stopped on Dispose.
// Another HTTP stand-in of the same shape (stubs/<name>/<name>.dll) starts through the protected constructor.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace Tests
{
    public class ServisSunucu : IDisposable
    {
        readonly Process surec;

        /// <summary>The base address, to be given to Ayar.ApimUrl, CekUrl and FtpUrl (Ayar.BktsUrl for stubs/Bkts).</summary>
        public string Adres { get; }
        public string VeriKlasoru { get; }

        public ServisSunucu() : this("Servis") { }

        protected ServisSunucu(string ad)
        {
            string dll = Directory.GetFiles(Path.Combine(SqlSunucu.RepoKoku(), "stubs", ad, "bin"), ad + ".dll", SearchOption.AllDirectories)
                .Where(d => Path.GetFileName(Path.GetDirectoryName(d)) == "net10.0")
                .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
                ?? throw new InvalidOperationException("stubs/" + ad + " is not built");
            VeriKlasoru = Path.Combine(Path.GetTempPath(), ad.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N"));
            int port = SqlSunucu.BosPort();
            Adres = "http://127.0.0.1:" + port + "/";
            var psi = new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{VeriKlasoru}\" --parent {Process.GetCurrentProcess().Id}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            surec = Process.Start(psi);
            surec.OutputDataReceived += (s, e) => { };
            surec.ErrorDataReceived += (s, e) => { };
            surec.BeginOutputReadLine();
            surec.BeginErrorReadLine();
            using (var c = new HttpClient())
            {
                var son = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    try { c.GetAsync(Adres).Wait(); break; } // any reply: it is listening
                    catch (AggregateException) when (DateTime.UtcNow < son && !surec.HasExited) { Thread.Sleep(200); }
                }
            }
        }

        /// <summary>The files it keeps under that folder of its data (raporlar, yedekler/FirmaId).</summary>
        public string[] Dosyalar(string klasor)
        {
            string yol = Path.Combine(VeriKlasoru, klasor);
            return Directory.Exists(yol) ? Directory.GetFiles(yol) : new string[0];
        }

        public void Dispose()
        {
            try { if (!surec.HasExited) { surec.Kill(); surec.WaitForExit(5000); } } catch (InvalidOperationException) { }
            surec.Dispose();
            try { Directory.Delete(VeriKlasoru, true); } catch (IOException) { }
        }
    }
}
