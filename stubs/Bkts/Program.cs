// A stand-in for the product-tracking service (BKTS) that Lib's BKTS class calls, for this project's tests
// and local runs: password sign-in (Token), the signed-in account (userInf), a GTIN's product, a GLN's
// company, the notices a business received with their items, and the goods-received confirmation
// (setTransactionAndDetail). It answers from bkts.json beside it: accounts, companies, products and
// notices (a notice is dated GunOnce days before today). Its data folder keeps that file as it changes: a
// confirmation marks the notice and its items received and is recorded under Onaylar. Replies are the
// library's envelope {Result, Data}; a refusal carries the list of errors {Code, Message}.
// Start: dotnet Bkts.dll --port P --data DIR [--parent PID]
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);
string klasor = builder.Configuration["data"] ?? "bkts-veri";
int parent = int.Parse(builder.Configuration["parent"] ?? "0");
builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["port"] ?? "8091"));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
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

// The service's data: its copy in the data folder, made from bkts.json beside the program on the first start.
string dosya = Path.Combine(Directory.CreateDirectory(klasor).FullName, "bkts.json");
if (!File.Exists(dosya)) File.Copy(Path.Combine(AppContext.BaseDirectory, "bkts.json"), dosya);
var json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var veri = JsonSerializer.Deserialize<Veri>(File.ReadAllText(dosya), json);
var oturumlar = new Dictionary<string, Hesap>(); // token -> signed-in account
object kilit = new();

IResult Cevap(bool result, object data) => Results.Json(new { Result = result, Data = data }, JsonSerializerOptions.Default);
IResult Hata(string kod, string mesaj) => Cevap(false, new[] { new { Code = kod, Message = mesaj } });
IResult Yetkisiz() => Results.Json(new { Message = "Authorization has been denied for this request." }, statusCode: 401);
Hesap Oturum(HttpRequest r)
{
    string a = r.Headers.Authorization.ToString();
    lock (kilit) return a.StartsWith("Bearer ") && oturumlar.TryGetValue(a.Substring(7), out var h) ? h : null;
}
string FirmaAdi(string gln) => veri.Firmalar.FirstOrDefault(f => f.Gln == gln)?.Ad;
// A business's GLN and key must be those of the signed-in account.
bool Anahtar(Hesap h, string gln, string key) => h.Gln == gln && h.Key == key;

// BKTS.GetToken: the password grant (form fields grant_type, username, Password).
app.MapPost("/Token", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    var h = veri.Hesaplar.FirstOrDefault(x => f["grant_type"] == "password" && x.KullaniciAdi == f["username"] && x.Parola == f["password"]);
    if (h == null) return Results.Json(new { error = "invalid_grant", error_description = "Kullanıcı adı veya parola hatalı." }, statusCode: 400);
    string token = Guid.NewGuid().ToString("N");
    lock (kilit) oturumlar[token] = h;
    return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86399 });
});

// BKTS.GetFirmaAdi: the signed-in account.
app.MapGet("/api/main/userInf", (HttpRequest r) =>
    Oturum(r) is Hesap h ? Cevap(true, new { UserName = h.KullaniciAdi, Comment = h.Unvan, h.Gln }) : Yetkisiz());

// BKTS.GtinToUrunAdi, GlnToFirmaAdi: a product's and a company's name.
app.MapGet("/api/main/getProductName", (HttpRequest r) =>
{
    if (Oturum(r) == null) return Yetkisiz();
    var u = veri.Urunler.FirstOrDefault(x => x.Gtin == r.Query["Gtin"]);
    return u != null ? Cevap(true, u.Ad) : Hata("10201", "Ürün kayıtlı değil: " + r.Query["Gtin"]);
});
app.MapGet("/api/main/getCompanyNameFromGln", (HttpRequest r) =>
{
    if (Oturum(r) == null) return Yetkisiz();
    string ad = FirmaAdi(r.Query["GlnNo"]);
    return ad != null ? Cevap(true, ad) : Hata("11102", "GLN kayıtlı değil: " + r.Query["GlnNo"]);
});

// BKTS.GelenBildirimList: the notices the business received between two dates (dd.MM.yyyy), by
// document number and operation when given, and the items of one of them.
app.MapGet("/api/main/getReceivedTransactionList", (HttpRequest r) =>
{
    var h = Oturum(r);
    if (h == null) return Yetkisiz();
    var q = r.Query;
    if (!Anahtar(h, q["Gln"], q["Key"])) return Hata("11101", "Key ile GLN uyuşmuyor.");
    if (!DateTime.TryParseExact(q["StartDate"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var bas)
        || !DateTime.TryParseExact(q["EndDate"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var son))
        return Hata("11111", "Tarihler dd.MM.yyyy olmalı.");
    string belge = q["DocumentNumber"], tur = q["NotificationType"];
    lock (kilit)
        return Cevap(true, veri.Bildirimler
            .Where(b => b.Alici == h.Gln && b.Tarih >= bas && b.Tarih <= son && (string.IsNullOrEmpty(belge) || b.IrsaliyeNo == belge) && (string.IsNullOrEmpty(tur) || b.Islem == tur))
            .Select(b => new { HEADERID = b.BaslikId, HEADERSTATE = b.Durum, SENDER = b.Gonderen, RECEIVER = b.Alici, OPERATION = b.Islem, WAYBILLNUMBER = b.IrsaliyeNo, WAYBILLDATE = b.Tarih.ToString("s"), DETAILCOUNT = b.Kalemler.Count })
            .ToList());
});
app.MapGet("/api/main/getTransactionDetailList", (HttpRequest r) =>
{
    var h = Oturum(r);
    if (h == null) return Yetkisiz();
    var q = r.Query;
    if (!Anahtar(h, q["Gln"], q["Key"])) return Hata("11101", "Key ile GLN uyuşmuyor.");
    lock (kilit)
        return Cevap(true, veri.Bildirimler.Where(b => b.BaslikId == q["HeaderId"] && b.Alici == h.Gln).SelectMany(b => b.Kalemler)
            .Select(k => new
            {
                DETAILID = k.DetayId,
                // the GS1 element strings of the item's square code: GTIN (01), serial (21), expiry (17), lot (10)
                KAREKOD = "01" + k.Gtin + "21" + k.SeriNo + "17" + k.Skt.ToString("yyMMdd") + "10" + k.PartiNo,
                GTIN = k.Gtin, LOTNUMBER = k.PartiNo, SERIALNUMBER = k.SeriNo,
                PRODUCTIONDATE = k.Uretim.ToString("s"), EXPIRATIONDATE = k.Skt.ToString("s"),
                CARRIERLABEL1 = k.Palet, CARRIERLABEL2 = k.Koli, STATUS = k.Durum
            }).ToList());
});

// BKTS.AlisBildirimi: the goods-received confirmation (action P) of a notice, its header and items sent
// as JSON texts. Every item must be one the notice's sender shipped to this business and not yet received.
app.MapPut("/api/main/setTransactionAndDetail", (HttpRequest r, Gonderi g) =>
{
    var h = Oturum(r);
    if (h == null) return Yetkisiz();
    var bs = JsonSerializer.Deserialize<Baslik>(g.DocumentHeader, json);
    var satirlar = JsonSerializer.Deserialize<List<Satir>>(g.DocumentDetail, json);
    if (bs.ActionType != "P") return Hata("11021", "Bildirim türü yanlış: " + bs.ActionType);
    if (!Anahtar(h, g.Gln, g.Key) || !Anahtar(h, bs.Sender, bs.Key)) return Hata("11101", "Key ile GLN uyuşmuyor.");
    if (FirmaAdi(bs.Receiver) == null) return Hata("11102", "GLN kayıtlı değil: " + bs.Receiver);
    lock (kilit)
    {
        var b = veri.Bildirimler.FirstOrDefault(x => x.Alici == bs.Sender && x.Gonderen == bs.Receiver && x.IrsaliyeNo == bs.DocumentNumber);
        var kalemler = satirlar.Select(s => b?.Kalemler.FirstOrDefault(k => k.Gtin == s.GtinNumber && k.SeriNo == s.SerialNumber && k.PartiNo == s.LotNumber)).ToList();
        if (kalemler.Count == 0 || kalemler.Any(k => k == null || k.Durum != "Gönderildi"))
            return Hata("12002", "Alıma uygun olmayan ürün var: " + bs.DocumentNumber);
        kalemler.ForEach(k => k.Durum = "Alındı");
        b.Durum = "Onaylandı";
        veri.Onaylar.Add(new Onay { Tarih = DateTime.Now, BaslikId = b.BaslikId, Gln = g.Gln, DocumentHeader = g.DocumentHeader, DocumentDetail = g.DocumentDetail });
        File.WriteAllText(dosya, JsonSerializer.Serialize(veri, json));
        return Cevap(true, b.BaslikId);
    }
});

app.Run();

class Veri
{
    public List<Hesap> Hesaplar { get; set; }
    public List<Firma> Firmalar { get; set; }
    public List<Urun> Urunler { get; set; }
    public List<Bildirim> Bildirimler { get; set; }
    public List<Onay> Onaylar { get; set; }
}
class Hesap { public string KullaniciAdi { get; set; } public string Parola { get; set; } public string Gln { get; set; } public string Key { get; set; } public string Unvan { get; set; } }
class Firma { public string Gln { get; set; } public string Ad { get; set; } }
class Urun { public string Gtin { get; set; } public string Ad { get; set; } }
class Bildirim
{
    public string BaslikId { get; set; }
    public string Gonderen { get; set; }
    public string Alici { get; set; }
    public string Islem { get; set; }
    public string IrsaliyeNo { get; set; }
    public int GunOnce { get; set; }
    public string Durum { get; set; }
    public List<Kalem> Kalemler { get; set; }
    [JsonIgnore] public DateTime Tarih => DateTime.Today.AddDays(-GunOnce);
}
class Kalem
{
    public string DetayId { get; set; }
    public string Gtin { get; set; }
    public string PartiNo { get; set; }
    public string SeriNo { get; set; }
    public DateTime Uretim { get; set; }
    public DateTime Skt { get; set; }
    public string Palet { get; set; }
    public string Koli { get; set; }
    public string Durum { get; set; }
}
class Onay { public DateTime Tarih { get; set; } public string BaslikId { get; set; } public string Gln { get; set; } public string DocumentHeader { get; set; } public string DocumentDetail { get; set; } }
class Gonderi { public string Gln { get; set; } public string Key { get; set; } public string DocumentHeader { get; set; } public string DocumentDetail { get; set; } }
class Baslik { public string Sender { get; set; } public string Receiver { get; set; } public string Key { get; set; } public string ActionType { get; set; } public string DocumentNumber { get; set; } }
class Satir { public string GtinNumber { get; set; } public string LotNumber { get; set; } public string SerialNumber { get; set; } }
