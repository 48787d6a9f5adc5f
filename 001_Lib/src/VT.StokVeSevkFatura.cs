/*
 * Reads stock, price, production, user and shipment data from SQL Server through Dapper, and
 * writes sales invoices built from shipments or POS receipts. Each method takes an open
 * SqlConnection from the caller and runs either a stored procedure or a SQL text, mapping rows
 * onto model classes. Several methods then work out derived figures in memory: cost from recipe
 * lines, yesterday's carry-over, count differences and VAT totals. The invoice methods build
 * frFaturaDetay lines, total them and pass header and lines to DB.EkleFatura. Only after that do
 * they stamp the source shipment or receipt rows with the invoice series and number. Each method
 * catches any exception, logs it through Log.Yzdb with the class and method name, and returns an
 * empty list, null or false instead of throwing, so a caller sees a failure only through that
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Builds the price report from sp_ListMaliyet, passing the four filters as named
        /// parameters with a command timeout of int.MaxValue seconds. When Ayar.MaliyetHesapla is
        /// set, it fills Maliyet on each row from SonAlis when that is nonzero, or else from the
        /// row's recipe. A row with no last purchase and no recipe lines keeps the Maliyet the
        /// procedure returned.
        /// </summary>
        public static List<FiyatRaporu> ListFiyatRaporu(SqlConnection con, int umTip, int apTip, int subeId, int tekUrunId)
        {
            try
            {
                var p = new { apTip = apTip, umTip = umTip, subeId = subeId, tekUrunId = tekUrunId };
                var ret = con.Query<FiyatRaporu>("sp_ListMaliyet", p, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                if (Ayar.MaliyetHesapla)
                {
                    foreach (var sa in ret)
                    { //Alış fiyatı yoksa Maliyet hesapla
                        if (sa.SonAlis == 0)
                        {
                            // Runs one extra query per row that lacks a purchase price, and always
                            // evaluates the recipe at DateTime.Today, whatever the report filters
                            // are. Example: recipe lines with BirimMaliyet 1.20 and 0.80 give a
                            // Maliyet of 2.00.
                            var receteDetayList = ListReceteDetay(con, subeId, sa.Id, DateTime.Today);
                            if (receteDetayList.Count > 0)
                            {
                                sa.Maliyet = receteDetayList.Sum(u => u.BirimMaliyet);
                            }
                        }
                        else
                        {
                            sa.Maliyet = sa.SonAlis;
                        }
                    }
                }
                return ret;
            }
            catch (Exception hata)
            {
                // Logging and returning an empty list means a caller cannot tell a failed query
                // from a report with no rows; the same pattern repeats in every list method below.
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<FiyatRaporu>();
            }
        }



        /// <summary>
        /// Lists shelf-label candidates: active products with Tipi = 1, each with its unit, its
        /// category, TezgahFiyat as Fiyat and its barcode with the lowest frBarkod Id. The isnull
        /// turns a missing barcode into '', and the outer filter then drops those products, so
        /// every returned row has a barcode. The inner joins also drop products whose unit or
        /// category row is missing. BarkodMiktar starts at 1 and Sec at 0 as defaults for the
        /// caller.
        /// </summary>
        public static List<RafEtiketListModel> ListRafEtiketi(SqlConnection con)
        {
            try
            {
                string sql = @"select T.UrunId, T.UrunAdi, T.Kategori, T.Birim, T.BarkodMiktar, T.Fiyat, T.Barkod, 0 as Sec from (
                                select
                                u.Id as UrunId,
                                u.UrunAdi,
                                k.Kategori,
                                b.Birim,
                                1 as BarkodMiktar,
                                u.TezgahFiyat as Fiyat,
                                isnull(((select top(1) Barkod from frBarkod where UrunId = u.Id order by Id)),'') as Barkod
                                from frUrun u
                                inner join frBirim b on b.Id = u.BirimId
                                inner join frKategori k on k.Id = u.KategoriId
                                where u.Tipi = 1 and u.Aktif = 1
                                ) as T where T.Barkod != ''";
                var ret = con.Query<RafEtiketListModel>(sql).ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<RafEtiketListModel>();
            }
        }



        /// <summary>
        /// Runs sp_ListUretim twice, for trh and for the day before, so that yesterday's Kalan can
        /// become today's Dunden. The rows are then updated in place, and the changes show up in
        /// the returned list.
        /// </summary>
        public static List<UretimModel> ListUretim(SqlConnection con, DateTime trh, int subeId)
        {
            try
            {
                var p = new { trh = trh, subeId = subeId };
                var ret = con.Query<UretimModel>("sp_ListUretim", p, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();

                //Önceki gün hesap için
                var p2 = new { trh = trh.AddDays(-1), subeId = subeId };
                var dunkuList = con.Query<UretimModel>("sp_ListUretim", p2, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                foreach (var item in ret.ToList())
                {
                    // A product absent from yesterday's result starts with Dunden 0; if a product
                    // appears more than once yesterday, only the first row's Kalan is taken.
                    var dunku = dunkuList.Where(u => u.UrunId == item.UrunId).FirstOrDefault();
                    item.Dunden = (dunku != null) ? dunku.Kalan : 0;
                    // Tezgah is all inflows minus all outflows, with the closing Kalan counted as
                    // an outflow. Example: Dunden 5 + Uretim 20 + PlasiyerIade 1 = 26 in, and
                    // FaturaSatis 3 + PosSatis 10 + Plasiyer 4 + Fire 1 + Kalan 2 = 20 out, giving
                    // Tezgah 6. TezgahTutar is then 6 × TezgahFiyat.
                    item.Tezgah = item.Dunden + item.Uretim + item.SatinAlma + item.PlasiyerIade + item.SatinAlmaIade - (item.FaturaSatis + item.PosSatis + item.Plasiyer + item.Fire + item.Personel + item.Kalan);
                    item.TezgahTutar = item.Tezgah * item.TezgahFiyat;
                }

                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<UretimModel>();
            }
        }

        
        /// <summary>
        /// Passes both dates through Tarih.GunBasi and Tarih.GunSonu before handing them to
        /// sp_ListStokHareket, so the caller can pass dates with any time part.
        /// </summary>
        public static List<StokHareketModel> ListStokHareket(SqlConnection con, DateTime bas, DateTime bit, int umTip, int subeId)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                var p = new { bas = bas, bit = bit, umTip = umTip, subeId = subeId };
                var ret = con.Query<StokHareketModel>("sp_ListStokHareket", p, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<StokHareketModel>();
            }
        }



        /// <summary>
        /// Returns invoice lines with Tip = 1 for one product in one branch, newest first. Kaynak
        /// is the account name from frCari, or '-' when the account row or its name is missing.
        /// Both ids are formatted straight into the SQL text.
        /// </summary>
        public static List<SonAlisModel> ListSonAlislar(SqlConnection con, int subeId, int urunId)
        {
            try
            {
                string sql = string.Format(@"select
                                f.Tarih,
                                fd.Miktar,
                                fd.Fiyat,
                                f.KdvDahil,
                                isnull(((Select isnull((Ad),'-') from frCari where Id = f.CariId)),'-') as Kaynak
                                from frFatura f
                                inner join frFaturaDetay fd on fd.FaturaId = f.Id
                                where f.Tip = 1 and f.SubeId = {0} and fd.UrunId = {1}
                                order by f.Tarih desc",
                                        subeId, urunId);

                var ret = con.Query<SonAlisModel>(sql).ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<SonAlisModel>();
            }
        }



        /// <summary>
        /// Builds the stock count sheet from sp_ListStokSay. minSeviye is sent to the procedure and
        /// also picks the mode here. A value of 1 keeps rows below MinSeviye and 2 keeps rows above
        /// MaxSeviye; both of those return without strStok, Fark, FarkTutari or StokDegeri filled.
        /// Any other value fills those fields on every row.
        /// </summary>
        public static List<StokModel> ListStokSay(SqlConnection con, DateTime trh, int umTip, int subeId, int urunId, int minSeviye, int depoId)
        {
            try
            {
                trh = Tarih.GunBasi(trh);
                List<StokModel> gList = new List<StokModel>();
                var p = new { trh = trh, umTip = umTip, subeId = subeId, urunId = urunId, minSeviye = minSeviye };
                gList = con.Query<StokModel>("sp_ListStokSay", p, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                if (minSeviye == 1)
                {
                    return gList.Where(u => u.EskiMiktar < u.MinSeviye).ToList();
                }
                else if (minSeviye == 2)
                {
                    return gList.Where(u => u.EskiMiktar > u.MaxSeviye).ToList();
                }
                else
                {
                    foreach (var stok in gList)
                    {
                        // Drops the decimals from whole quantities by removing ",000", which only
                        // matches under a culture with a comma decimal separator. For example, 12
                        // becomes "12,000" and then "12", while 12.5 stays "12,500".
                        stok.strStok = stok.EskiMiktar.ToString("n3").Replace(",000", "");
                        // Both branches come out as SayimMiktari - EskiMiktar. Example: book 10
                        // and counted 7 gives 3, then -3; book 7 and counted 10 gives -3, which is
                        // replaced by 3. A shortage is therefore negative and a surplus positive.
                        decimal fark = (stok.EskiMiktar - stok.SayimMiktari);
                        if (fark > 0)
                            fark = fark * -1;
                        else if (fark < 0)
                            fark = (stok.SayimMiktari - stok.EskiMiktar);
                        else if (fark == 0)
                            fark = 0;

                        // The difference is always priced at OzelFiyat1, while the stock value
                        // uses OzelFiyat1 or TezgahFiyat depending on
                        // Ayar.StokDegeriSatisFiyatindan. Example: EskiMiktar 4 at OzelFiyat1 2.5
                        // gives a value of 10.
                        decimal farkTutari = fark * stok.OzelFiyat1;
                        decimal stokDegeri = stok.EskiMiktar * stok.OzelFiyat1;
                        decimal stokDegeriTezgah = stok.EskiMiktar * stok.TezgahFiyat;

                        stok.Fark = fark;
                        stok.FarkTutari = farkTutari;
                        if (Ayar.StokDegeriSatisFiyatindan)
                        {
                            stok.StokDegeri = stokDegeriTezgah; //satış fiyat
                        }
                        else
                        {
                            stok.StokDegeri = stokDegeri; //alış fiyat
                        }
                    }
                    return gList;
                }
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<StokModel>();
            }
        }





        /// <summary>
        /// Returns active users of one YetkiTipi, with the flag choosing between the two types
        /// labelled below.
        /// </summary>
        public static List<frKullanici> ListGarson(SqlConnection con, bool garson)
        {
            try
            {
                string sql = "select * from frKullanici where Aktif = 1 and YetkiTipi = 4"; //garson
                if (!garson)
                    sql = "select * from frKullanici where Aktif = 1 and YetkiTipi = 7"; //aspirci
                var ret = con.Query<frKullanici>(sql).ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKullanici>();
            }
        }





        /// <summary>
        /// Loads every user and filters in memory: apTip 1 keeps active users, 2 keeps inactive
        /// ones, and any other value returns them all.
        /// </summary>
        public static List<frKullanici> ListKullanici(SqlConnection con, int apTip)
        {
            try
            {
                List<frKullanici> ret = new List<frKullanici>();
                ret = con.Query<frKullanici>("select * from frKullanici").ToList();
                if (apTip == 1)
                    ret = ret.Where(u => u.Aktif == true).ToList();
                else if (apTip == 2)
                    ret = ret.Where(u => u.Aktif == false).ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKullanici>();
            }
        }



        /// <summary>
        /// Joins frYetki on its Id against the user's YetkiTipi and exposes frYetki's own YetkiTipi
        /// column as Yetki. The inner join drops active users whose YetkiTipi has no frYetki row.
        /// </summary>
        public static List<frKullanici> AktifKullanicilar(SqlConnection con)
        {
            try
            {
                var ret = con.Query<frKullanici>(@"select
                                                        k.*, y.YetkiTipi as Yetki
                                                        from frKullanici k
                                                        inner join frYetki y on y.Id = k.YetkiTipi
                                                        where k.Aktif = 1").ToList();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKullanici>();
            }
        }



        /// <summary>
        /// Returns the first frSevkiyat with the given Id. It returns null both when no row matches
        /// and when the query fails.
        /// </summary>
        public static frSevkiyat SevkiyatBilgi(SqlConnection con, int sevkId)
        {
            try
            {
                string sql = string.Format("select * from frSevkiyat where Id = {0}", sevkId);
                var ret = con.Query<frSevkiyat>(sql).FirstOrDefault();
                return ret;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }



        /// <summary>
        /// Makes one sales invoice from the given shipments, with one line per shipment priced from
        /// its Fiyat and totalled from its SatisTutari. The header takes its series and number from
        /// Ayar.FaturaSeri and Ayar.FaturaSira, is marked KdvDahil and Sevk, and its ToplamTutar is
        /// the sum of the line amounts. Returns true only when the insert and every shipment update
        /// finish.
        /// </summary>
        public static bool SevkFaturaKes(SqlConnection con, List<frSevkiyat> sevkiyatKontrol, int cid, DateTime fatTarih)
        {
            try
            {
                List<frFaturaDetay> detList = new List<frFaturaDetay>();
                foreach (frSevkiyat ur in sevkiyatKontrol)
                {
                    var fd = new frFaturaDetay()
                    {
                        Aciklama = "Sevkiyat Faturası", 
                        BirimId = ur.BirimId,
                        DepoId = 0,
                        Miktar = ur.Miktar,
                        FaturaId = 0,
                        Fiyat = ur.Fiyat,
                        UrunId = ur.UrunId,
                        RafId = 0,
                        Tutar = ur.SatisTutari
                    };
                    detList.Add(fd);
                }

                frFatura ft = new frFatura()
                {
                    SeriNo = Ayar.FaturaSeri,
                    SiraNo = Ayar.FaturaSira.ToString(),
                    CariId = cid,
                    GecikmeIslet = false,
                    KdvDahil = true,
                    OlusturanId = Login.KullaniciId,
                    Tarih = fatTarih,
                    Tip = (int)Enums.FaturaTip.Satis, //SATIŞ
                    EvrakTipi = (int)Enums.FaturaEvrakTipi.Sevkiyat, //SATIŞ FATURA
                    Iade = false,
                    Id = 0,
                    SubeId = Ayar.SubeId,
                    FaturaText = Genel.YazTemp,
                    Sevk = true,
                };
                ft.ToplamTutar = detList.Sum(u => u.Tutar);
                // The shipments are stamped only after DB.EkleFatura returns. Once FaturaSeri and
                // FaturaSira are no longer empty, ListSevkiyatForFatura stops offering these rows.
                // The statements run one by one with no transaction here, so an exception part-way
                // returns false with the earlier writes already done.
                ft.Id = DB.EkleFatura(con, ft, detList);

                foreach (var sevk in sevkiyatKontrol)
                {
                    Exec(con, string.Format("update frSevkiyat set FaturaSeri = '{0}', FaturaSira = '{1}' where Id = {2}", Ayar.FaturaSeri, Ayar.FaturaSira, sevk.Id));
                }

                return true;

            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }



        /// <summary>
        /// Makes one retail sales invoice from POS receipt rows and then stamps every receipt with
        /// its series and number. A receipt whose product UrunBilgi cannot find gets no invoice
        /// line and adds nothing to the total, but it is still stamped in the loop below. A missing
        /// VAT row throws at kdv.Oran and ends in the catch before anything has been written.
        /// </summary>
        public static bool PosFaturaKes(SqlConnection con, List<frFis> fisler, int cid, DateTime fatTarih, bool kdvDahil)
        {
            try
            {
                List<frFaturaDetay> detList = new List<frFaturaDetay>();
                decimal toplamTutar = 0;
                foreach (var ur in fisler)
                {
                    var urun = UrunBilgi(con, ur.UrunId);
                    if (urun != null)
                    {
                        var kdv = KdvBilgi(con, urun.KdvId);
                        var fd = new frFaturaDetay()
                        {
                            Aciklama = "Pos Faturası",
                            BirimId = urun.BirimId,
                            DepoId = 0,
                            Miktar = ur.Miktar,
                            FaturaId = 0,
                            Fiyat = ur.SatisFiyat,
                            UrunId = ur.UrunId,
                            RafId = 0,
                            Tutar = ur.Tutar,
                            KdvDahil = kdvDahil,
                            KdvOran = kdv.Oran
                        };
                        detList.Add(fd);
                        // The header total is built from Miktar × SatisFiyat, adding VAT when
                        // prices exclude it, while each line keeps the receipt's own Tutar.
                        // Example: 2 × 50 at 18% gives 100 × 1.18 = 118.
                        if (kdvDahil)
                        {
                            toplamTutar += ur.Miktar * ur.SatisFiyat;
                        }
                        else
                        {
                            decimal kdvOran = Convert.ToDecimal(kdv.Oran);
                            decimal kdvCarpan = (1 + kdvOran / 100);
                            toplamTutar += ur.Miktar * ur.SatisFiyat * kdvCarpan;
                        }
                    }
                }

                frFatura ft = new frFatura()
                {
                    SeriNo = Ayar.FaturaSeri,
                    SiraNo = Ayar.FaturaSiraIlk.ToString(),
                    CariId = cid,
                    GecikmeIslet = false,
                    KdvDahil = kdvDahil,
                    OlusturanId = Login.KullaniciId,
                    Tarih = fatTarih,
                    Tip = (int)Enums.FaturaTip.Satis, //SATIŞ
                    EvrakTipi = (int)Enums.FaturaEvrakTipi.Perakende, //SATIŞ PERAKENDE FİŞ
                    Iade = false,
                    Id = 0,
                    SubeId = Ayar.SubeId,
                    FaturaText = Genel.YazTemp
                };
                ft.ToplamTutar = toplamTutar;
                ft.Id = DB.EkleFatura(con, ft, detList);

                int sayi = fisler.Count;
                int tur = 0;

                // When CariTriggerKullanma is false the per-row trigger on frFis is switched off
                // for the batch of updates. The ALTER TABLE is table-wide, so other sessions
                // writing frFis also run without it until it is re-enabled. With no receipts
                // there is no last row to switch it back on at, so it is not switched off.
                if (!Ayar.CariTriggerKullanma && sayi > 0)
                    Exec(con, @"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                foreach (var fs in fisler)
                {
                    tur++;
                    // The ENABLE runs just before the last row's update, not after it, so only
                    // that final update fires trg_ListCari_frFis_Update; every earlier row is
                    // updated with the trigger off. With one receipt the trigger is never disabled
                    // in effect.
                    if (tur == sayi)
                        if (!Ayar.CariTriggerKullanma)
                            Exec(con, @"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");

                    // Each receipt gets the series, the number and the kdvDahil flag rendered by
                    // Format.Bit. The update also matches on the current branch, so a row with the
                    // same Id in another branch is not touched.
                    Exec(con, string.Format("update frFis set Seri = '{0}', Sira = '{1}', KdvDahil = {2} where Id = {3} and SubeId = {4}", Ayar.FaturaSeri, Ayar.FaturaSiraIlk, Format.Bit(kdvDahil), fs.Id, Ayar.SubeId));
                }

                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }



        /// <summary>
        /// Works like PosFaturaKes for an e-invoice: the series is fixed as "TB", the number is
        /// efNo, FaturaText holds pdfYol, and all prices are treated as VAT-exclusive. Product and
        /// VAT data come from the receipt rows themselves rather than from lookups. Progress is
        /// logged through Log.Yzdb at the start, for each input row, for each group and at the end.
        /// </summary>
        public static bool PosFaturaKesEF(SqlConnection con, List<frFis> fisler, int cid, DateTime fatTarih, string efNo, string pdfYol)
        {
            try
            {
                List<frFaturaDetay> detList = new List<frFaturaDetay>();
                decimal toplamTutar = 0;
                decimal toplamKdvTutari = 0;

                List<frFis> groupFisList = new List<frFis>();
                Log.Yzdb(con, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                    "PosFaturaKesEF basladik cariId = " + cid + " fatTarih : " + fatTarih.ToString("dd.MM.yyyy") + " efNo : " + efNo + " pdfYol : " + pdfYol
                    );
                //grouplama islemi urun ve fiyat ve kdv orana gore grouplandi
                foreach (var item in fisler)
                {
                    Log.Yzdb(con, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                    "Each fisler item UrunId = " + item.UrunId + " SatisFiyat = " + item.SatisFiyat + " kdvOran : " + item.KdvOran + " birimId : " + item.BirimId
                    );
                    // Rows with the same UrunId, SatisFiyat, KdvOran and BirimId are merged into
                    // the first such frFis object, which is the caller's own object, so its Miktar
                    // and Tutar are changed in the passed list. Example: Miktar 2 and 3 for the
                    // same product, price, rate and unit become one line with Miktar 5.
                    var urFis = groupFisList.Where(u => u.UrunId == item.UrunId && u.SatisFiyat == item.SatisFiyat && u.KdvOran == item.KdvOran && u.BirimId == item.BirimId).FirstOrDefault();
                    if (urFis == null)
                    {
                        groupFisList.Add(item);
                    }
                    else
                    {
                        urFis.Miktar = urFis.Miktar + item.Miktar;
                        urFis.Tutar = urFis.Tutar + item.Tutar;
                    }
                }

                foreach (var ur in groupFisList)
                {
                    var fd = new frFaturaDetay()
                    {
                        Aciklama = "Pos Faturası",
                        BirimId = ur.BirimId,
                        DepoId = 0,
                        Miktar = ur.Miktar,
                        FaturaId = 0,
                        Fiyat = ur.SatisFiyat,
                        UrunId = ur.UrunId,
                        RafId = 0,
                        Tutar = ur.Tutar,
                        KdvDahil = false,
                        KdvOran = ur.KdvOran
                    };
                    detList.Add(fd);
                    // For each group, net = Miktar × SatisFiyat and gross = net × (1 + rate/100);
                    // the VAT is gross minus net. Example: 5 × 10 = 50 at 20% gives gross 60 and
                    // VAT 10, and the header total sums the gross figures.
                    decimal kdvOran = Convert.ToDecimal(ur.KdvOran);
                    decimal kdvCarpan = (1 + kdvOran / 100);
                    decimal grKrTutar = ur.Miktar * ur.SatisFiyat;
                    toplamTutar += grKrTutar * kdvCarpan;

                    decimal kdvTutari = grKrTutar * kdvCarpan - grKrTutar;

                    toplamKdvTutari += kdvTutari;
                    Log.Yzdb(con, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                    "Each grupla tutar : " + grKrTutar + " tt: " + toplamTutar + " kdvTutari : " + kdvTutari + " ttKdv : " + toplamKdvTutari
                    );
                }

                frFatura ft = new frFatura()
                {
                    SeriNo = "TB",
                    SiraNo = efNo,
                    CariId = cid,
                    GecikmeIslet = false,
                    KdvDahil = false,
                    OlusturanId = Login.KullaniciId,
                    Tarih = fatTarih,
                    Tip = (int)Enums.FaturaTip.Satis, //SATIŞ
                    EvrakTipi = (int)Enums.FaturaEvrakTipi.Perakende, //SATIŞ PERAKENDE FİŞ
                    Iade = false,
                    Id = 0,
                    SubeId = Ayar.SubeId,
                    FaturaText = pdfYol
                };
                ft.ToplamTutar = toplamTutar;
                ft.Id = DB.EkleFatura(con, ft, detList);
                Log.Yzdb(con, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,
                    "PosFaturaKesEF Bitti ft.Id = " + ft.Id
                    );

                int sayi = fisler.Count;
                int tur = 0;
                // A null efNo becomes empty, and single quotes are doubled so the value fits
                // inside the quoted SQL literal; for example, A'1 is written as A''1.
                string efNoSql = (efNo ?? "").Replace("'", "''");

                if (!Ayar.CariTriggerKullanma && sayi > 0)
                    Exec(con, @"ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                foreach (var fs in fisler)
                {
                    tur++;
                    // As in PosFaturaKes, only the last receipt's update runs with the trigger on
                    // again; with an empty list it is never switched off.
                    if (tur == sayi)
                        if (!Ayar.CariTriggerKullanma)
                            Exec(con, @"ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");

                    // Receipts are stamped to match the header: series TB, number efNo and
                    // KdvDahil 0, limited to the current branch.
                    Exec(con, string.Format("update frFis set Seri = 'TB', Sira = '{0}', KdvDahil = 0 where Id = {1} and SubeId = {2}", efNoSql, fs.Id, Ayar.SubeId));
                }

                return true;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }


        
        /// <summary>
        /// Lists positive shipments for one account within a date range that have not yet been
        /// invoiced. The start is written as a bare date, which SQL Server reads as midnight; the
        /// end goes through Tarih.GunSonu and is written with its time. Each row also gets its
        /// product name, unit and VAT rate.
        /// </summary>
        public static List<frSevkiyat> ListSevkiyatForFatura(SqlConnection con, DateTime bas, DateTime bit, int plasiyerId, int cariId, bool irsaliyeli)
        {
            try
            {
                string sql = string.Format(@"select s.*,
                                        u.UrunAdi as Urun,
                                        b.Birim as Birim,
                                        kd.Oran as KdvOran
                                        from frSevkiyat s
                                        inner join frUrun u on u.Id = s.UrunId
                                        inner join frBirim b on b.Id = u.BirimId
                                        inner join frKdv kd on kd.Id = u.KdvId
                                        where s.Miktar > 0
                                        #kosul#
                                        and s.FaturaSeri = ''
                                        and s.FaturaSira = ''
                                        and s.CariId = {0} 
                                        and s.Tarih between '{1}' and '{2}' ",
                                            cariId, bas.ToString("yyyy-MM-dd"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));
                // The plasiyer filter is appended after the #kosul# placeholder, which still works
                // because Replace below searches the whole string.
                if (plasiyerId > 0)
                    sql += string.Format(" and s.PlasiyerId = {0} ", plasiyerId);
                // irsaliyeli true keeps shipments whose irsaliye series and number are both empty;
                // false keeps only those with both filled.
                string kosul = @"and s.IrsaliyeSeri != ''
                                    and s.IrsaliyeSira != ''";
                if (irsaliyeli)
                    kosul = @"and s.IrsaliyeSeri = ''
                                    and s.IrsaliyeSira = ''";

                sql = sql.Replace("#kosul#", kosul);

                var ret = con.Query<frSevkiyat>(sql).ToList();
                foreach (var sft in ret)
                {
                    // KdvDurumu starts as true and is overwritten by the KdvDahil of the first
                    // frCariFiyat row for this account and product, when one exists. This costs
                    // one query per shipment.
                    sft.KdvDurumu = true; // Cari Fiyat Kdv Dahil
                    //Carideki Fiyat
                    string sqlKdv = string.Format("select * from frCariFiyat where CariId = {0} and UrunId = {1}", sft.CariId, sft.UrunId);
                    var cfFiyat = con.Query<frCariFiyat>(sqlKdv).FirstOrDefault();
                    if (cfFiyat != null)
                        sft.KdvDurumu = cfFiyat.KdvDahil;
                    //Carideki Fiyat
                }

                // The rows are passed through SevkDetayHesapla, and its result is what the caller
                // receives.
                var retDetayli = SevkDetayHesapla(con, ret);

                return retDetayli.ToList();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSevkiyat>();
            }
        }



        /// <summary>
        /// Lists one day's shipments that have no irsaliye series or number yet. The plasiyer and
        /// servis filters apply only when their ids are greater than 0. The rows then pass through
        /// SevkDetayHesapla and afterwards SevkCfOlanlariTirasla, in that order.
        /// </summary>
        public static List<frSevkiyat> ListSevkiyatForIrsaliye(SqlConnection con, DateTime trh, int plasiyerId, int servisId)
        {
            try
            {
                string sql = string.Format(@"select s.*,
                                        u.UrunAdi as Urun,
                                        b.Birim as Birim,
                                        kd.Oran as KdvOran
                                        from frSevkiyat s
                                        inner join frUrun u on u.Id = s.UrunId
                                        inner join frBirim b on b.Id = u.BirimId
                                        inner join frKdv kd on kd.Id = u.KdvId
                                        where s.IrsaliyeSeri = ''
                                        and s.IrsaliyeSira = ''
                                        and s.Tarih between '{0}' and '{1}' ",
                                        trh.ToString("yyyy-MM-dd"), Tarih.GunSonu(trh).ToString("yyyy-MM-dd HH:mm:ss"));
                if (plasiyerId > 0)
                    sql += string.Format(" and s.PlasiyerId = {0} ", plasiyerId);
                if (servisId > 0)
                    sql += string.Format(" and s.ServisId = {0} ", servisId);
                var ret = con.Query<frSevkiyat>(sql).ToList();
                var retDetayli = SevkDetayHesapla(con, ret);

                //Satıcılı kullanımlar için tirasl
                var sevkiyatlar = SevkCfOlanlariTirasla(con, retDetayli);

                return sevkiyatlar.ToList();
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSevkiyat>();
            }
        }
    }
}
