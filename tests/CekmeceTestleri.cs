// The cash drawer (issue 18): Cekmece.Ac() writes ESC to the serial port named in Ayar.CekmecePort, here the
// pseudo-terminal of stubs/Cekmece/cekmece.sh behind that name; Cekmece.Ac(path) starts kasaac.exe from a
// folder, here the stand-in stubs/Cekmece/kasaac.exe, which records its starts in kasaac.log beside itself.
// No database, and no setting that another test class uses.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Lib;
using Xunit;

namespace Tests
{
    public class CekmeceTestleri : IDisposable
    {
        static readonly string Stub = Path.Combine(SqlSunucu.RepoKoku(), "stubs", "Cekmece");
        readonly string klasor = Path.Combine(Path.GetTempPath(), "cekmece-" + Guid.NewGuid().ToString("N"));

        public CekmeceTestleri()
        {
            Directory.CreateDirectory(klasor);
            File.Copy(Path.Combine(Stub, "kasaac.exe"), Path.Combine(klasor, "kasaac.exe"));
            Ayar.CekmecePort = Enums.CekmeceTipleri.YZC.ToString();
            Ayar.PosYazici = "POS-80";
        }

        public void Dispose() => Directory.Delete(klasor, true);

        // What reached a stand-in's file, once it holds something (or after 10 s).
        static byte[] Gelen(string dosya)
        {
            for (var son = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < son; Thread.Sleep(50))
                if (File.Exists(dosya) && new FileInfo(dosya).Length > 0) break;
            return File.Exists(dosya) ? File.ReadAllBytes(dosya) : new byte[0];
        }

        [Fact]
        public void SeriPorttakiCekmeceyeEscGider()
        {
            // Mono opens a "COM…" name as a path in the working folder: the pseudo-terminal's link goes there.
            // The port opens with the modem lines of stubs/Cekmece/hatlar.c, preloaded by Tests.csproj.
            string gelen = Path.Combine(klasor, "cekmece.bin");
            var cekmece = Process.Start(new ProcessStartInfo("sh", $"\"{Path.Combine(Stub, "cekmece.sh")}\" COM7 \"{gelen}\"") { UseShellExecute = false });
            try
            {
                for (var son = DateTime.UtcNow.AddSeconds(10); !File.Exists("COM7") && DateTime.UtcNow < son; ) Thread.Sleep(50);
                Ayar.CekmecePort = "COM7";

                Assert.True(Cekmece.Ac());
                Assert.Equal(new byte[] { 0x1B }, Gelen(gelen));
            }
            finally
            {
                cekmece.Kill();
                cekmece.WaitForExit();
                File.Delete("COM7");
            }
        }

        [Fact]
        public void YardimciProgramKlasorundenBaslar()
        {
            Assert.True(Cekmece.Ac(klasor));
            Assert.Single(Encoding.UTF8.GetString(Gelen(Path.Combine(klasor, "kasaac.log"))).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void KendiYoluDisindaAcmaz()
        {
            // YZC opens through the helper, not a serial port
            Assert.False(Cekmece.Ac());
            // no POS printer
            Ayar.PosYazici = "";
            Assert.False(Cekmece.Ac(klasor));
            // a serial drawer is not opened through the helper
            Ayar.PosYazici = "POS-80";
            Ayar.CekmecePort = "COM7";
            Assert.False(Cekmece.Ac(klasor));

            Thread.Sleep(500);
            Assert.False(File.Exists(Path.Combine(klasor, "kasaac.log")));
        }
    }
}
