/*
 * Static Dapper helpers on the partial VT class run against a SQL Server connection. They read
 * lookup rows and settings, create box and tray records with 12-character barcodes, resolve
 * scanned barcodes and QR texts to records, reprice receipt lines and run maintenance statements.
 * Each method wraps its database work in try/catch: a failure goes to Log.Yzdb with the class and
 * method name, and the method returns a neutral value (null, an empty list, "", 0 or false), so
 * callers see an error the same way as a missing row. Barcode creation inserts a record first to
 * learn its Id, builds the code from that Id and the quantity, and then hands the record to the
 * same insert method again. Branch values come from Ayar, and several methods send single
 * statements through Exec.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Dapper;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Reads the first frKategori row with the given Id, or null when none exists or the query
        /// fails; the int is formatted straight into the SQL text.
        /// </summary>
        public static frKategori KategoriBilgi(SqlConnection con, int Id)
        {
            try
            {
                var k = string.Format("select * from frKategori where Id = {0}", Id);
                var l = con.Query<frKategori>(k).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }
        public static frKategori KategoriBilgi(SqlConnection con, string kateg)
        {
            try
            {
                var k = "select * from frKategori where Kategori = @kateg";
                var l = con.Query<frKategori>(k, new { kateg }).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns one frIptalSebep row by Id, or null when it is absent or on error.
        /// </summary>
        public static frIptalSebep IptalSebepBilgi(SqlConnection con, int Id)
        {
            try
            {
                var k = string.Format("select * from frIptalSebep where Id = {0}", Id);
                var l = con.Query<frIptalSebep>(k).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns one frRaf row by Id, or null when it is absent or on error.
        /// </summary>
        public static frRaf RafBilgi(SqlConnection con, int Id)
        {
            try
            {
                var k = string.Format("select * from frRaf where Id = {0}", Id);
                var l = con.Query<frRaf>(k).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Returns one frAltKategori row by Id, or null when it is absent or on error.
        /// </summary>
        public static frAltKategori AltKategoriBilgi(SqlConnection con, int Id)
        {
            try
            {
                var k = string.Format("select * from frAltKategori where Id = {0}", Id);
                var l = con.Query<frAltKategori>(k).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Creates a box record and its barcode: "77", five Id digits and five quantity digits, 12
        /// characters in all. It returns the record with Id and Barkod set, or null when the insert
        /// gives no positive Id, the code is not 12 long, or an error occurs. koliId is placed on
        /// the record before the first insert.
        /// </summary>
        public static frKoli KoliBarkodOlustur(SqlConnection con, int koliId, decimal mik, int subeId, int depoId, bool adetli)
        {
            try
            {
                // Tarih is today's date with no time part, and Barkod is still unset when the
                // record is first inserted.
                frKoli koli = new frKoli()
                {
                    Id = koliId,
                    DepoId = depoId,
                    SubeId = subeId,
                    Tarih = DateTime.Today,
                };

                // DB.EkleKoli's result is used as the new Id; 0 or less skips the barcode and
                // leads to null.
                int Id = DB.EkleKoli(con, koli);

                if (Id > 0)
                {
                    string barkod = "77";
                    string idMetni = "";

                    // Only Ids of 1 to 5 digits are padded. A 6-digit Id leaves idMetni empty, the
                    // barcode comes out short, and the method returns null after the record has
                    // already been inserted.
                    int k = Id.ToString().Length;
                    if (k == 1) idMetni = "0000" + Id.ToString();
                    if (k == 2) idMetni = "000" + Id.ToString();
                    if (k == 3) idMetni = "00" + Id.ToString();
                    if (k == 4) idMetni = "0" + Id.ToString();
                    if (k == 5) idMetni = Id.ToString();

                    // Example: Id 42 has two digits, gets "000" in front, and the code so far is
                    // "7700042".
                    barkod = barkod + idMetni;

                    string miktar = "";

                    string mMik = "";

                    // Both branches run the same steps, so adetli does not change the digits
                    // produced.
                    if (!adetli)
                    {
                        // Quantity digits are the "f3" text (no thousands separator) with its
                        // decimal point removed and the zero decimals cut away. 2 gives "2.000",
                        // then "2", then "00002", and 20 gives "00020". 12.5 gives "12.500", then
                        // "12500", then "125" after two trailing zeros are cut, then "00125".
                        mMik = mik.ToString("f3");
                        mMik = mMik.Replace(",", ".").Replace(".000", "").Replace(".", "");
                        // sondan 2 sıfır kaldır
                        if (mik % 1 != 0 && mMik.Length > 0 && mMik.EndsWith("0")) mMik = mMik.Substring(0, mMik.Length - 1);
                        // ikinci defa
                        if (mik % 1 != 0 && mMik.Length > 0 && mMik.EndsWith("0")) mMik = mMik.Substring(0, mMik.Length - 1);
                    }
                    else
                    {
                        mMik = mik.ToString("f3");
                        mMik = mMik.Replace(",", ".").Replace(".000", "").Replace(".", "");
                        // sondan 2 sıfır kaldır
                        if (mik % 1 != 0 && mMik.Length > 0 && mMik.EndsWith("0")) mMik = mMik.Substring(0, mMik.Length - 1);
                        // ikinci defa
                        if (mik % 1 != 0 && mMik.Length > 0 && mMik.EndsWith("0")) mMik = mMik.Substring(0, mMik.Length - 1);
                    }

                    // Pads to five digits. Zero gives "0" and then "00000". Six or more digits,
                    // such as "123456" from 123.456, leave miktar empty, so the code is only 7
                    // long and the method returns null.
                    int i = mMik.Length;
                    if (i == 1) miktar = "0000" + mMik;
                    if (i == 2) miktar = "000" + mMik;
                    if (i == 3) miktar = "00" + mMik;
                    if (i == 4) miktar = "0" + mMik;
                    if (i == 5) miktar = mMik;

                    barkod = barkod + miktar;

                    // Only a full 12-character code is kept; the record then gets its Id and
                    // Barkod and goes to DB.EkleKoli a second time.
                    if (barkod.Length == 12)
                    {
                        koli.Id = Id;
                        koli.Barkod = barkod;
                        DB.EkleKoli(con, koli);
                        return koli;
                    }
                }
                return null;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Creates a tray record and its barcode: "66", six Id digits and four quantity digits, 12
        /// characters in all. A zero quantity returns null before anything is written. Other failed
        /// cases return null as in KoliBarkodOlustur.
        /// </summary>
        public static frTepsi TepsiBarkodOlustur(SqlConnection con, int urunId, int birimId, decimal mik, DateTime skt, int subeId, int depoId)
        {
            try
            {
                if (mik == 0) return null;
                frTepsi tepsi = new frTepsi()
                {
                    BirimId = birimId,
                    SKT = skt,
                    Miktar = mik,
                    SubeId = subeId,
                    DepoId = depoId,
                    UrunId = urunId,
                    Id = 0,
                    Tarih = DateTime.Today,
                    Ihracat = Login.Kullanicim.Parola == "15"
                };

                // The record is first inserted with Id 0 and no barcode, and the returned value
                // becomes its Id.
                int Id = DB.EkleTepsi(con, tepsi);

                if (Id > 0)
                {
                    string barkod = "66";
                    string idMetni = "";

                    // Trays use six Id digits where boxes use five. For example, Id 1234 becomes
                    // "001234" and the code so far is "66001234".
                    int i = Id.ToString().Length;
                    if (i == 1) idMetni = "00000" + Id.ToString();
                    if (i == 2) idMetni = "0000" + Id.ToString();
                    if (i == 3) idMetni = "000" + Id.ToString();
                    if (i == 4) idMetni = "00" + Id.ToString();
                    if (i == 5) idMetni = "0" + Id.ToString();
                    if (i == 6) idMetni = Id.ToString();

                    barkod = barkod + idMetni;

                    string miktar = "";

                    // The digits come from the decimal's default text with both separators
                    // removed, so its scale counts. 1.5m gives "15" and then "0015", 12 gives
                    // "0012", and 1.50m gives "150" and then "0150". Five or more digits leave
                    // miktar empty, and the code is not stored.
                    string j = mik.ToString().Replace(",", "").Replace(".", "");

                    int k = j.Length;
                    if (k == 1) miktar = "000" + j;
                    if (k == 2) miktar = "00" + j;
                    if (k == 3) miktar = "0" + j;
                    if (k == 4) miktar = j;

                    barkod = barkod + miktar;

                    // As with boxes, the code is kept only at exactly 12 characters, through a
                    // second DB.EkleTepsi call with Id and Barkod filled in.
                    if (barkod.Length == 12)
                    {
                        tepsi.Id = Id;
                        tepsi.Barkod = barkod;
                        DB.EkleTepsi(con, tepsi);
                        return tepsi;
                    }
                }
                return null;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Returns every frBarkod row of the product. The list is empty both when the product has
        /// none and when the query fails.
        /// </summary>
        public static List<frBarkod> UrunBarkodlari(SqlConnection con, int urunId)
        {
            try
            {
                var k = string.Format("select * from frBarkod where UrunId = {0}", urunId);
                var l = con.Query<frBarkod>(k).ToList();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return new List<frBarkod>();
            }
        }

        /// <summary>
        /// Finds a barcode row by its exact Barkod text. On error, the barcode number is added to
        /// the log entry.
        /// </summary>
        public static frBarkod BarkodBilgi(SqlConnection con, string barkodNo)
        {
            try
            {
                var k = "select * from frBarkod where Barkod = @barkodNo";
                var l = con.Query<frBarkod>(k, new { barkodNo }).FirstOrDefault();
                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "barkodNo : " + barkodNo + "");
                return null;
            }
        }

        /// <summary>
        /// Resolves a scanned QR text in two steps. It finds the first frBktsGelenBildirimDetay
        /// with that UrunKarekod, then loads its parent frBktsGelenBildirim by GelenBildirimId and
        /// attaches it as Ana. A detail is returned only together with its parent; either row
        /// missing gives null.
        /// </summary>
        public static frBktsGelenBildirimDetay KarekodCek(SqlConnection con, string qr)
        {
            try
            {
                var k = "select * from frBktsGelenBildirimDetay where UrunKarekod = @qr";
                var detay = con.Query<frBktsGelenBildirimDetay>(k, new { qr }).FirstOrDefault();
                if (detay != null)
                {
                    var m = string.Format("select * from frBktsGelenBildirim where Id = {0}", detay.GelenBildirimId);
                    var l = con.Query<frBktsGelenBildirim>(m).FirstOrDefault();
                    if (l != null)
                    {
                        detay.Ana = l;
                        return detay;
                    }
                }
                return null;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "qr : " + qr + "");
                return null;
            }
        }

        /// <summary>
        /// Resolves a scanned code to an active product. It tries the exact barcode first, then the
        /// barcode without its last character, then a 12-character label read as a PLU number plus
        /// a quantity. Returns null for blank input, for no match and on error.
        /// </summary>
        public static frUrun BarkodCek(SqlConnection con, string barkodNo)
        {
            // barkodNo must not be null, because Trim runs before the try block.
            barkodNo = barkodNo.Trim();
            if (barkodNo == "")
            {
                return null;
            }
            else
            {
                try
                {
                    frUrun u = new frUrun();
                    // The join to frBarkod finds the match, and the join to frBirim fills the unit
                    // name in Birim; products whose Aktif is not 1 never match.
                    u = con.Query<frUrun>(@"select u.*, br.Birim from frUrun u
                                                    inner join frBarkod b on b.UrunId = u.Id
                                                    inner join frBirim br on br.Id = u.BirimId
                                                    where b.Barkod = @barkodNo and u.Aktif = 1", new { barkodNo }).FirstOrDefault();

                    // Codes longer than 12 characters are tried again without their last
                    // character. barkodNo keeps the shorter value, so a 13-character input can
                    // reach the 12-character label branch below.
                    if (u == null && barkodNo.Length > 12)
                    {
                        // barkoda son hane yazılıp yazılmadığını kontrol et
                        barkodNo = barkodNo.Substring(0, barkodNo.Length - 1);
                        u = con.Query<frUrun>(@"select u.*, br.Birim from frUrun u
                                                    inner join frBarkod b on b.UrunId = u.Id
                                                    inner join frBirim br on br.Id = u.BirimId
                                                    where b.Barkod = @barkodNo and u.Aktif = 1", new { barkodNo }).FirstOrDefault();
                    }

                    if (u == null)
                    {
                        // Miktarlı barkod
                        if (barkodNo.Length == 12)
                        {
                            // Positions 0-1 are not checked, positions 2-6 hold the PLU number and
                            // positions 7-11 hold five quantity digits. For example,
                            // "280012301250" gives PLU text "00123" and quantity digits "01250".
                            string pluMetni = barkodNo.Substring(2, 5);
                            string miktarHaneleri = barkodNo.Substring(7, 5);

                            // Leading zeros are stripped. An all-zero PLU becomes empty and no
                            // lookup is made; non-digit text makes Convert.ToInt32 throw, which is
                            // logged and returns null.
                            while (pluMetni.StartsWith("0"))
                            {
                                pluMetni = pluMetni.Substring(1, pluMetni.Length - 1);
                            }
                            if (pluMetni != "")
                            {
                                int pluNo = Convert.ToInt32(pluMetni);
                                if (pluNo > 0)
                                {
                                    while (miktarHaneleri.StartsWith("0"))
                                    {
                                        miktarHaneleri = miktarHaneleri.Substring(1, miktarHaneleri.Length - 1);
                                    }
                                    if (miktarHaneleri.Length > 0)
                                    {
                                        string miktarMetni = "";
                                        // The digits are read as thousandths, so the last three
                                        // become the fraction: "1250" gives "1,250", "12345" gives
                                        // "12,345", "25" gives "0,025" and "5" gives "0,005".
                                        if (miktarHaneleri.Length == 5)
                                        {
                                            miktarMetni = miktarMetni + miktarHaneleri.Substring(0, 2) + ",";
                                            miktarMetni = miktarMetni + miktarHaneleri.Substring(2, 3);
                                        }
                                        if (miktarHaneleri.Length == 4)
                                        {
                                            miktarMetni = miktarMetni + miktarHaneleri.Substring(0, 1) + ",";
                                            miktarMetni = miktarMetni + miktarHaneleri.Substring(1, 3);
                                        }
                                        if (miktarHaneleri.Length == 3)
                                        {
                                            miktarMetni = miktarMetni + "0," + miktarHaneleri;
                                        }
                                        if (miktarHaneleri.Length == 2)
                                        {
                                            miktarMetni = miktarMetni + "0,0" + miktarHaneleri;
                                        }
                                        if (miktarHaneleri.Length == 1)
                                        {
                                            miktarMetni = miktarMetni + "0,00" + miktarHaneleri;
                                        }

                                        if (miktarMetni.Length > 0)
                                        {
                                            // Convert.ToDecimal parses with the current culture.
                                            // "1,250" becomes 1.25 only where the comma is the
                                            // decimal mark; where the comma groups thousands it
                                            // becomes 1250.
                                            decimal mik = Convert.ToDecimal(miktarMetni);

                                            if (mik > 0)
                                            {
                                                // The product is matched by PluNo among active
                                                // products. This query has no frBirim join, so Birim
                                                // is not filled here. The parsed amount is passed
                                                // back in trzMiktar.
                                                u = con.Query<frUrun>(string.Format("select * from frUrun where PluNo = {0} and Aktif = 1", pluNo)).FirstOrDefault();
                                                if (u != null)
                                                {
                                                    u.trzMiktar = mik;
                                                }
                                            }
                                        }

                                    }

                                }
                            }
                        }
                    }

                    return u;

                }
                catch (Exception hata)
                {
                    Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the trimmed code to the stored procedure sp_BarkodCekTepsi and returns its first
        /// row as a tray. Blank input, no row or an error gives null.
        /// </summary>
        public static frTepsi BarkodCekTepsi(SqlConnection con, string barkodNo)
        {
            barkodNo = barkodNo.Trim();
            if (barkodNo == "") return null;
            else
            {
                try
                {
                    var p = new
                    {
                        Barkod = barkodNo
                    };

                    // commandTimeout is int.MaxValue seconds, so the call has no practical time
                    // limit.
                    var tepsi = con.Query<frTepsi>("sp_BarkodCekTepsi", p, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: int.MaxValue).FirstOrDefault();

                    return tepsi;

                }
                catch (Exception hata)
                {
                    Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                    return null;
                }
            }
        }

        /// <summary>
        /// Parks a receipt. It creates a frMasa entry in the salon whose Tip is 3, then points the
        /// receipt's rows to that entry and sets their customer. Returns true when the updates
        /// touched any row.
        /// </summary>
        public static bool ExecFisiBeklet(SqlConnection con, int fisNo, int cariId, string tezgahtar)
        {
            try
            {
                // FirstOrDefault on int gives 0 when no salon has Tip 3, and the entry is then
                // created with SalonId 0.
                int bekleyenlerId = con.Query<int>("select Id from frSalon where Tip = 3").FirstOrDefault();

                // The entry's name is the tezgahtar text, or the receipt number when that text is
                // empty. Yukseklik holds the cariId here, while FiyatSec writes a price type into
                // the same column.
                var masa = new frMasa()
                {
                    Id = 0,
                    SalonId = bekleyenlerId,
                    Masa = tezgahtar == "" ? fisNo.ToString() : tezgahtar,
                    SubeId = Ayar.SubeId,
                    Yukseklik = cariId
                };

                var yazilanMasaId = DB.EkleMasa(con, masa);

                // Both updates run in one batch and change every row with this receipt number in
                // the Ayar.SubeId branch. The count Execute returns adds up the rows affected by
                // both statements.
                int kayit = con.Execute(string.Format(@"update frFis set MasaId = {0} where FisNo = {1} and SubeId = {2}
                                           update frFis set CariId = {3} where FisNo = {4} and SubeId = {5}", yazilanMasaId, fisNo, Ayar.SubeId, cariId, fisNo, Ayar.SubeId));

                return kayit > 0;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Runs any query text and returns the first column of its first row as a decimal. No row
        /// and an error both give 0, the same as a real zero; on error, the query text is logged.
        /// </summary>
        public static decimal ExecDec(SqlConnection con, string sorgu)
        {
            try
            {
                decimal kayit = con.Query<decimal>(sorgu).FirstOrDefault();

                return kayit;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, sorgu);
                return 0;
            }
        }

        /// <summary>
        /// Writes Cevap for the setting named AyarAdi. Returns true whenever no exception occurs,
        /// even when no row has that name, because the affected count is not checked.
        /// </summary>
        public static bool ParamYaz(SqlConnection con, string AyarAdi, string Cevap)
        {
            try
            {
                var vw = "Update frAyar set Cevap = @Cevap where AyarAdi = @AyarAdi";
                con.Execute(vw, new { Cevap, AyarAdi });
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, AyarAdi + " - " + Cevap);
                return false;
            }
        }
        /// <summary>
        /// Reads a setting's Cevap. An unknown name or an error gives "", while a row whose Cevap
        /// is NULL gives null.
        /// </summary>
        public static string ParamCek(SqlConnection con, string AyarAdi)
        {
            try
            {
                var vw = "select Cevap from frAyar where AyarAdi = @AyarAdi";
                var r = con.Query<frAyar>(vw, new { AyarAdi }).FirstOrDefault();
                if (r != null)
                    return r.Cevap;
                else
                    return "";
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, AyarAdi);
                return "";
            }
        }

        /// <summary>
        /// Loads the printers whose Aktif is 1. The list is empty when there are none and on error.
        /// </summary>
        public static List<frYazici> YazicilarCek(SqlConnection con)
        {
            try
            {
                var vw = "select * from frYazici where Aktif = 1";
                var r = con.Query<frYazici>(vw).ToList();
                return r;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return new List<frYazici>();
            }
        }

        /// <summary>
        /// Stores the note in Aciklama of the receipt row with this Id in the Ayar.SubeId branch.
        /// Returns true only when a row was updated.
        /// </summary>
        public static bool FiseNotEkle(SqlConnection con, int fisId, string not)
        {
            try
            {
                var p = "update frFis set Aciklama = @Aciklama where Id = @Id and SubeId = @SubeId";
                var k = con.Execute(p, new { Aciklama = not, Id = fisId, SubeId = Ayar.SubeId });
                return k > 0;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Maintenance pass: rebuilds and then reorganizes the primary key index of eight tables,
        /// empties three tables, then shrinks the database and a file. Each statement goes through
        /// Exec, which logs and swallows its own errors, so one failed step does not stop the next.
        /// The result is true no matter what each step returned.
        /// </summary>
        public static bool Bakim(SqlConnection con)
        {
            try
            {

                // ONLINE = OFF means each rebuild holds the table locked until the rebuild
                // finishes.
                Exec(con, "ALTER INDEX [PK_frFis] ON [dbo].[frFis] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frFis] ON [dbo].[frFis] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frOdeme] ON [dbo].[frOdeme] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frOdeme] ON [dbo].[frOdeme] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frFatura] ON [dbo].[frFatura] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frFatura] ON [dbo].[frFatura] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frFaturaDetay] ON [dbo].[frFaturaDetay] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frFaturaDetay] ON [dbo].[frFaturaDetay] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frKasaHareket] ON [dbo].[frKasaHareket] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frKasaHareket] ON [dbo].[frKasaHareket] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frBankaHareket] ON [dbo].[frBankaHareket] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frBankaHareket] ON [dbo].[frBankaHareket] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frCari] ON [dbo].[frCari] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frCari] ON [dbo].[frCari] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                Exec(con, "ALTER INDEX [PK_frUrun] ON [dbo].[frUrun] REBUILD PARTITION = ALL WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON)");
                Exec(con, "ALTER INDEX [PK_frUrun] ON [dbo].[frUrun] REORGANIZE  WITH ( LOB_COMPACTION = ON )");

                // TRUNCATE removes every row of these tables; it takes no filter.
                Exec(con, "truncate table frKullaniciLog");
                Exec(con, "truncate table frTabletMutfak");
                Exec(con, "truncate table frTabletAdisyon");

                // The connection's database name is used as the database for SHRINKDATABASE and as
                // the logical file name for SHRINKFILE. TRUNCATEONLY only releases free space at
                // the end of the file.
                Exec(con, string.Format("DBCC SHRINKDATABASE(N'{0}' )", con.Database));
                Exec(con, string.Format("DBCC SHRINKFILE (N'{0}' , 0, TRUNCATEONLY)", con.Database));

                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Runs one statement and returns whether it affected more than zero rows. Statements that
        /// report -1, such as DDL, TRUNCATE and DBCC, return false even when they succeed. Errors
        /// are logged with the statement text.
        /// </summary>
        public static bool Exec(SqlConnection con, string sorgu)
        {
            try
            {
                int kayit = con.Execute(sorgu);

                return kayit > 0;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, sorgu);
                return false;
            }
        }

        /// <summary>
        /// Calls sp_ListCariYenile with the branch Id and branch code from Ayar, with no practical
        /// time limit. Returns true when the first integer it returns is positive; no result row
        /// gives 0 and so false.
        /// </summary>
        public static bool CariListYenile(SqlConnection con)
        {
            try
            {
                var p = "exec sp_ListCariYenile @SubeId, @Kod";
                var e = con.Query<int>(p, new { SubeId = Ayar.SubeId, Kod = Ayar.Subem.Kod }, commandTimeout: int.MaxValue).FirstOrDefault();
                return e > 0;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Single-customer form of the refresh above. A cariId of 0 or less returns false without
        /// calling the procedure.
        /// </summary>
        public static bool CariListYenileTek(SqlConnection con, int cariId)
        {
            try
            {
                if (cariId > 0)
                {
                    var p = "exec sp_ListCariYenileTek @SubeId, @Kod, @CariId";
                    var e = con.Query<int>(p, new { SubeId = Ayar.SubeId, Kod = Ayar.Subem.Kod, CariId = cariId }, commandTimeout: int.MaxValue).FirstOrDefault();
                    return e > 0;
                }
                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }

        /// <summary>
        /// Reprices a receipt's lines from a product price column: fiyatTipi 2, 3 or 4 uses
        /// EkFiyat2, EkFiyat3 or EkFiyat4, and any other value uses TezgahFiyat. Only lines whose
        /// chosen product price differs from their current SatisFiyat are read, and each one gets
        /// its own UPDATE through Exec.
        /// </summary>
        public static bool FiyatSec(SqlConnection con, int fisNo, int subeId, int fiyatTipi, int masaId)
        {
            try
            {
                string fiyatAdi = "TezgahFiyat";
                if (fiyatTipi == 2) fiyatAdi = "EkFiyat2";
                if (fiyatTipi == 3) fiyatAdi = "EkFiyat3";
                if (fiyatTipi == 4) fiyatAdi = "EkFiyat4";

                // The chosen column name appears in both select lists and in the filter. ArabFiyat
                // is filled by column name, so only the property for that column gets a value.
                string s = string.Format(@"select T.Id, T.SatisFiyat, T.{0} from (
                                select f.Id, f.SatisFiyat, u.{1} from frFis f
                                inner join frUrun u on u.Id = f.UrunId
                                where f.FisNo = {2} and f.SubeId = {3}
                                ) as T where T.{4} != T.SatisFiyat", fiyatAdi, fiyatAdi, fisNo, subeId, fiyatAdi);

                List<ArabFiyat> k = con.Query<ArabFiyat>(s).ToList();

                // Type 1 copies TezgahFiyat even when it is 0. Types 2-4 skip lines whose extra
                // price is 0 or less. Any other type reads the TezgahFiyat rows but updates none
                // of them. Each UPDATE matches on the row Id alone.
                foreach (var p in k)
                {
                    if (fiyatTipi == 1)
                    {
                        Exec(con, string.Format("update frFis set SatisFiyat = {0} where Id = {1}", Format.Dec(p.TezgahFiyat), p.Id));
                    }
                    if (fiyatTipi == 2 && p.EkFiyat2 > 0)
                    {
                        Exec(con, string.Format("update frFis set SatisFiyat = {0} where Id = {1}", Format.Dec(p.EkFiyat2), p.Id));
                    }
                    if (fiyatTipi == 3 && p.EkFiyat3 > 0)
                    {
                        Exec(con, string.Format("update frFis set SatisFiyat = {0} where Id = {1}", Format.Dec(p.EkFiyat3), p.Id));
                    }
                    if (fiyatTipi == 4 && p.EkFiyat4 > 0)
                    {
                        Exec(con, string.Format("update frFis set SatisFiyat = {0} where Id = {1}", Format.Dec(p.EkFiyat4), p.Id));
                    }
                }
                // When a table is given, the price type is saved in that table's Yukseklik.
                // SatisBilgi is then called for the receipt with Ayar.SubeId rather than the
                // subeId argument.
                if (masaId > 0)
                {
                    Exec(con, string.Format("update frMasa set Yukseklik = {0} where Id = {1} and SubeId = {2}", fiyatTipi, masaId, subeId));
                    SatisBilgi(con, fisNo, 0, Ayar.SubeId, false, 0);
                }

                // Returns true even when no line changed, since the result of each Exec is
                // ignored.
                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, "");
                return false;
            }
        }
    }
}
