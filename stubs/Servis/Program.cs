// A stand-in for the vendor's web services that Lib's Apim, Cek and Ftp call, for this project's tests
// and local runs: report upload (ZPost), the company register (Firma, FirmaEkle), the server date
// (AzTarihOnlineCek), backup upload (YedekBas) and the subscription check (AzTarihOgren, which always
// refuses). It keeps what it receives in its data folder and answers from it, in the ApiResult envelope
// ({Status, Message}) the library reads.
// Start: dotnet Servis.dll --port P --data DIR [--parent PID]
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
string veri = builder.Configuration["data"] ?? "servis-veri";
int parent = int.Parse(builder.Configuration["parent"] ?? "0");
builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["port"] ?? "8090"));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
Directory.CreateDirectory(veri);
if (parent != 0) // stop when that process is gone (tests)
    new Thread(() =>
    {
        while (true)
        {
            Thread.Sleep(1000);
            try { if (System.Diagnostics.Process.GetProcessById(parent).HasExited) Environment.Exit(0); }
            catch (ArgumentException) { Environment.Exit(0); }
        }
    }) { IsBackground = true }.Start();

// The company register: firmalar.json in the data folder, read on every call.
string firmalarDosyasi = Path.Combine(veri, "firmalar.json");
object kilit = new();
List<Firma> Firmalar() => File.Exists(firmalarDosyasi) ? JsonSerializer.Deserialize<List<Firma>>(File.ReadAllText(firmalarDosyasi)) : new();
IResult Sonuc(bool status, string message) => Results.Json(new { Status = status, Message = message }, JsonSerializerOptions.Default);
IResult FirmaSonuc(Firma f) => f == null ? Sonuc(false, "Firma bulunamadı") : Sonuc(true, JsonSerializer.Serialize(f));

// Apim.RaporGonder: each report is kept as it came, raporlar/N.json.
app.MapPost("/api/ZPost", async (HttpRequest r) =>
{
    string govde = await new StreamReader(r.Body).ReadToEndAsync();
    string klasor = Directory.CreateDirectory(Path.Combine(veri, "raporlar")).FullName;
    lock (kilit) File.WriteAllText(Path.Combine(klasor, (Directory.GetFiles(klasor).Length + 1) + ".json"), govde);
    return Sonuc(true, "Rapor alındı");
});

// Apim.Firma (through Cek.Veri): the company registered under that database name.
app.MapPost("/api/Firma", (string dbAdi) =>
{
    lock (kilit) return FirmaSonuc(Firmalar().FirstOrDefault(f => f.SqlData == dbAdi));
});

// Apim.FirmaEkle: registers the company (active), or updates the one already under that name.
app.MapPost("/api/FirmaEkle", (string dbAdi, string sqlParola, string acilisSaati) =>
{
    if (string.IsNullOrEmpty(dbAdi)) return Results.Text("Hata: dbAdi boş");
    lock (kilit)
    {
        var liste = Firmalar();
        var f = liste.FirstOrDefault(x => x.SqlData == dbAdi);
        if (f == null) liste.Add(f = new Firma { Id = liste.Count == 0 ? 1 : liste.Max(x => x.Id) + 1, FirmaAdi = dbAdi, SqlData = dbAdi, Aktif = true });
        f.SqlParola = sqlParola;
        f.AcilisSaati = acilisSaati;
        File.WriteAllText(firmalarDosyasi, JsonSerializer.Serialize(liste));
        return FirmaSonuc(f);
    }
});

// Cek.TarihOnline, Ftp.TarihOnayla: this machine's date and time.
app.MapGet("/api/AzTarihOnlineCek", () => Sonuc(true, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

// Cek.Gun: a database's subscription on a date, a licence-style check: always refused.
app.MapGet("/api/AzTarihOgren", (string trh, string dataAdi) => Sonuc(false, "Abonelik bulunamadı: " + dataAdi + " " + trh));

// Ftp.Bas: the uploaded files are kept for the registered company, yedekler/<FirmaId>/<file name>.
app.MapPost("/api/YedekBas", async (HttpRequest r) =>
{
    var form = await r.ReadFormAsync();
    int.TryParse(form["FirmaId"], out int firmaId);
    lock (kilit) if (!Firmalar().Any(f => f.Id == firmaId)) return Sonuc(false, "Firma bulunamadı");
    if (form.Files.Count == 0) return Sonuc(false, "Dosya yok");
    string klasor = Directory.CreateDirectory(Path.Combine(veri, "yedekler", firmaId.ToString())).FullName;
    var adlar = new List<string>();
    foreach (var dosya in form.Files)
    {
        // The client may send a Windows path as the file name: only its last part is kept.
        string ad = Path.GetFileName(dosya.FileName.Replace('\\', '/'));
        using (var s = File.Create(Path.Combine(klasor, ad))) await dosya.CopyToAsync(s);
        adlar.Add(ad);
    }
    return Sonuc(true, "Yedek alındı: " + string.Join(", ", adlar));
});

app.Run();

class Firma
{
    public int Id { get; set; }
    public string FirmaAdi { get; set; }
    public string SqlData { get; set; }
    public string SqlParola { get; set; }
    public string AcilisSaati { get; set; }
    public bool Aktif { get; set; }
}
