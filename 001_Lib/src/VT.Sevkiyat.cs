/*
 * Builds per-day frSevkiyat rows and several customer and branch reports from SQL Server through
 * Dapper. ListSevkiyat reads the day's stored rows, merges them with the customer price list,
 * inserts the rows that are new and passes the merged list to SevkDetayHesapla, which fills in
 * net, VAT and return amounts on each row in place. ListCariFaturaliEkstre builds a date-sorted
 * customer statement. Its invoice totals come from FaturaIskHesapla, and it adds cheques and
 * account movements. The remaining methods are single queries or stored procedure calls. Every
 * method catches any exception, logs it through Log.Yzdb on the same connection and returns an
 * empty list.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Keeps only the items whose customer has a price above zero for the product in
        /// frCariFiyat, in their original order. It runs one count query per item. Any exception
        /// returns an empty list rather than the items kept so far.
        /// </summary>
        public static List<frSevkiyat> SevkCfOlanlariTirasla(SqlConnection con, List<frSevkiyat> sevkiyatKontrol)
        {
            var list = new List<frSevkiyat>();
            try
            {
                foreach (var item in sevkiyatKontrol)
                {
                    string sql = "select count(Id) from frCariFiyat where CariId = @CariId and UrunId = @UrunId and Fiyat > 0";
                    var sayi = con.Query<int>(sql, new { item.CariId, item.UrunId }).FirstOrDefault();
                    if (sayi > 0)
                        list.Add(item);
                }
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSevkiyat>();
            }
        }

        /// <summary>
        /// Fills in the derived amounts of each row in place and returns a new list holding the
        /// same objects. KdvDurumu true means Fiyat already includes VAT, and false means VAT comes
        /// on top. KdvOran is a percentage turned into the factor kdvHesap, so 18 gives 1.18. For
        /// example, at 18% with Miktar 10, an inclusive Fiyat of 11.8 and an exclusive Fiyat of 10
        /// both end with SatisTutari 118, SatisTutariKdvHaric 100, KdvTutari 18 and Kdv18 18.
        /// </summary>
        public static List<frSevkiyat> SevkDetayHesapla(SqlConnection con, List<frSevkiyat> sevkList)
        {
            try
            {
                foreach (var sevk in sevkList)
                {
                    decimal kdv = Convert.ToDecimal(sevk.KdvOran);
                    decimal kdvHesap = 1 + (kdv / 100);
                    // The return amount is Iade units at Fiyat, grossed up only when the price
                    // excludes VAT, so it is VAT-inclusive before rounding to 2 places. With Iade
                    // 2, Fiyat 10 and 18% exclusive, it is 23.6.
                    decimal iades = sevk.Iade * sevk.Fiyat;
                    if (sevk.KdvDurumu == false)
                    {
                        iades = iades * kdvHesap;
                    }
                    decimal iade = Math.Round(iades, 2);
                    // tutar is the line at the stored price and brut its VAT-free part. For an
                    // inclusive line of 118 at 18%, brut is 100.
                    decimal tutar = sevk.Miktar * sevk.Fiyat;
                    decimal brut = tutar / kdvHesap;
                    // The price without VAT: a price that excludes VAT already is one.
                    decimal fiyat = sevk.KdvDurumu ? sevk.Fiyat / kdvHesap : sevk.Fiyat;
                    sevk.KdvsizFiyat = fiyat;
                    brut = Math.Round(brut, 5);
                    // For a price without VAT the line itself is the net amount. brut becomes
                    // tutar (100 in the example), and tutar is then grossed up to 118, so from
                    // here on brut is net and tutar gross for both flags.
                    if (sevk.KdvDurumu == false)
                    {
                        brut = brut + tutar - brut;
                        tutar = tutar * kdvHesap;
                    }
                    decimal satis = Math.Round(tutar, 2);
                    // Per-rate fields are set only for rates exactly 1, 8 or 18. Any other rate
                    // leaves Kdv1, Kdv8, Kdv18 and their totals as they already were on the
                    // object.
                    if (sevk.KdvDurumu == true)
                    {
                        // Inclusive price: VAT per unit is Fiyat minus its net part, and the rate
                        // total is the line at Fiyat, which is already gross.
                        if (kdv == 1)
                        {
                            decimal fiyat_kdv = sevk.Fiyat - fiyat;
                            sevk.Kdv1 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv1Toplam = sevk.Miktar * sevk.Fiyat;
                        }
                        else if (kdv == 8)
                        {
                            decimal fiyat_kdv = sevk.Fiyat - fiyat;
                            sevk.Kdv8 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv8Toplam = sevk.Miktar * sevk.Fiyat;
                        }
                        else if (kdv == 18)
                        {
                            decimal fiyat_kdv = sevk.Fiyat - fiyat;
                            sevk.Kdv18 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv18Toplam = sevk.Miktar * sevk.Fiyat;
                        }
                    }
                    else
                    {
                        // Exclusive price: the gross unit price is Fiyat times the factor, and VAT
                        // per unit is that minus Fiyat. The rate total is the gross line, e.g.
                        // 11.8 * 10 = 118 at 18%.
                        if (kdv == 1)
                        {
                            decimal kdv_fiyat = sevk.Fiyat * kdvHesap;
                            decimal fiyat_kdv = kdv_fiyat - sevk.Fiyat;
                            decimal kdv_toplam = kdv_fiyat * sevk.Miktar;
                            sevk.Kdv1 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv1Toplam = kdv_toplam;
                        }
                        else if (kdv == 8)
                        {
                            decimal kdv_fiyat = sevk.Fiyat * kdvHesap;
                            decimal fiyat_kdv = kdv_fiyat - sevk.Fiyat;
                            decimal kdv_toplam = kdv_fiyat * sevk.Miktar;
                            sevk.Kdv8 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv8Toplam = kdv_toplam;
                        }
                        else if (kdv == 18)
                        {
                            decimal kdv_fiyat = sevk.Fiyat * kdvHesap;
                            decimal fiyat_kdv = kdv_fiyat - sevk.Fiyat;
                            decimal kdv_toplam = kdv_fiyat * sevk.Miktar;
                            sevk.Kdv18 = fiyat_kdv * sevk.Miktar;
                            sevk.Kdv18Toplam = kdv_toplam;
                        }

                    }
                    // The sales amount is the rounded gross line minus the rounded gross return,
                    // e.g. 118 - 23.6 = 94.4 for the return example above.
                    sevk.SatisTutari = satis - iade;
                    sevk.SatisTutariKdvHaric = fiyat * sevk.Miktar;
                    if (sevk.KdvDurumu == true)
                        sevk.SatisTutariKdvHaric = fiyat * sevk.Miktar;
                    sevk.KdvTutari = Math.Round(tutar - brut, 2);
                    sevk.IadeTutari = iade;
                    sevk.KdvEklenmisFiyat = sevk.Fiyat * kdvHesap;
                }
                // The rows were changed in place, so the caller's objects carry the results. On an
                // exception, the rows processed before it keep their new values while an empty
                // list is returned.
                return sevkList.ToList();
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSevkiyat>();
            }
        }

        /// <summary>
        /// Returns the rows for one day and branch. With sevk false it returns only the stored rows
        /// from sp_ListSevkiyat, narrowed by rep and service when those ids are above zero. With
        /// sevk true it rebuilds the list from the price list: each price row is matched to a
        /// stored row, rows still without an Id are inserted, SevkDetayHesapla computes the
        /// amounts, and the result is ordered by route sequence, customer and product sequence.
        /// Stored rows that match no price row are left out.
        /// </summary>
        public static List<frSevkiyat> ListSevkiyat(SqlConnection con, DateTime trh, int plasiyerId, int servisId, bool sevk, int subeId)
        {
            try
            {
                List<frSevkiyat> sevkList = new List<frSevkiyat>();
                var prmsSevkiyat = new
                {
                    TarihBas = Tarih.GunBasi(trh),
                    TarihBit = Tarih.GunSonu(trh),
                    SubeId = subeId
                };
                // The stored procedure gets the whole day of trh, from GunBasi to GunSonu, and has
                // no practical timeout.
                var kayitliSevkler = con.Query<frSevkiyat>("sp_ListSevkiyat", prmsSevkiyat, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();

                if (plasiyerId > 0) kayitliSevkler = kayitliSevkler.Where(u => u.PlasiyerId == plasiyerId).ToList();
                if (servisId > 0) kayitliSevkler = kayitliSevkler.Where(u => u.ServisId == servisId).ToList();

                if (sevk == true)
                {
                    // Yields one row per customer price and route entry: a positive price for a
                    // product with Aktif and Sevkiyat set, the rep from frPlasiyerSira limited to
                    // users of the requested branch, and the balance from dbo.getCariBakiye up to
                    // the end of the day. A customer on several reps' routes yields one row for
                    // each rep.
                    string sql = @"select
                                        (dbo.getCariBakiye(c.Id, @Ezel, @TarihSon, @AyarSubeId, @SubeKod, 1)) as Bakiye,
                                        c.Id as CariId,
                                        ps.PlasiyerId as PlasiyerId,
                                        u.Id as UrunId,
                                        cf.KdvDahil as KdvDurumu,
                                        cf.Fiyat as Fiyat,
                                        ps.SiraNo,
                                        c.Ad as Cari,
                                        u.UrunAdi as Urun,
                                        b.Birim as Birim,
                                        kdv.Oran as KdvOran,
                                        u.TezgahFiyat as TezgahFiyat,
                                        k.Ad as PlasiyerAdi,
                                        u.SiraNo as UrunSiraNo,
                                        k.SubeId as SubeId
                                        from frCariFiyat cf
                                        inner join frCari c on c.Id = cf.CariId
                                        inner join frUrun u on u.Id = cf.UrunId
                                        inner join frKdv kdv on kdv.Id = u.KdvId
                                        inner join frBirim b on b.Id = u.BirimId
                                        inner join frPlasiyerSira ps on ps.CariId = c.Id
                                        inner join frKullanici k on k.Id = ps.PlasiyerId
                                        where c.Aktif = 1 and cf.Fiyat > 0 and u.Aktif = 1 and u.Sevkiyat = 1 and k.SubeId = @SubeId ";

                    if (plasiyerId > 0)
                        sql += " and PlasiyerId = @PlasiyerId ";

                    // Dates go to SQL as strings. The Ayar branch id and code feed only the
                    // balance function, while subeId filters the reps.
                    var prms = new
                    {
                        Ezel = Tarih.Ezel().ToString(),
                        TarihSon = Tarih.GunSonu(trh).ToString("yyyy-MM-dd HH:mm:ss"),
                        AyarSubeId = Ayar.SubeId,
                        SubeKod = Ayar.Subem.Kod,
                        SubeId = subeId,
                        PlasiyerId = plasiyerId
                    };
                    var liste = con.Query<frSevkiyat>(sql, prms).ToList();
                    foreach (var item in liste)
                    {
                        // An exact match needs customer, product, price, rep and VAT flag to
                        // agree. The stored rows were already narrowed by rep and service, so a
                        // stored row of another service is never found here.
                        frSevkiyat veri = kayitliSevkler.Where(u => u.CariId == item.CariId && u.UrunId == item.UrunId && u.Fiyat == item.Fiyat && u.PlasiyerId == item.PlasiyerId && u.KdvDurumu == item.KdvDurumu).FirstOrDefault();
                        if (veri == null)
                        {
                            // Fallback for a changed price or VAT flag: the day's record for the
                            // same customer, product and rep is reused with the price list's price,
                            // VAT flag, names and balance; it keeps its own shipment data and its Id,
                            // so it is updated rather than inserted again.
                            var eskiVeri = kayitliSevkler.Where(u => u.CariId == item.CariId && u.UrunId == item.UrunId && u.PlasiyerId == item.PlasiyerId).FirstOrDefault();
                            if (eskiVeri != null)
                            {
                                eskiVeri.Fiyat = item.Fiyat;
                                eskiVeri.PlasiyerId = item.PlasiyerId;
                                eskiVeri.KdvDurumu = item.KdvDurumu;
                                eskiVeri.PlasiyerAdi = item.PlasiyerAdi;
                                eskiVeri.Cari = item.Cari;
                                eskiVeri.Urun = item.Urun;
                                eskiVeri.Birim = item.Birim;
                                eskiVeri.Bakiye = item.Bakiye;
                                sevkList.Add(eskiVeri);

                            }
                            else
                            {
                                // With no stored row at all, this becomes a fresh row with empty
                                // document numbers, zero amounts, and the requested service and
                                // date. Its Id stays 0, which marks it for insertion below.
                                item.FaturaSeri = "";
                                item.FaturaSira = "";
                                item.IrsaliyeSeri = "";
                                item.IrsaliyeSira = "";
                                item.BankaTahsilat = 0;
                                item.CekTahsilat = 0;
                                item.Miktar = 0;
                                item.Iade = 0;
                                item.ServisId = servisId;
                                item.Tahsilat = 0;
                                item.Tarih = trh;
                                sevkList.Add(item);
                            }
                        }
                        else
                        {
                            // On an exact match, the price row keeps its current names, balance
                            // and sequence numbers and takes the stored row's Id, documents,
                            // quantities, collections, service and date. The VAT rate also comes
                            // from the stored row, not from the product.
                            item.Id = veri.Id;
                            item.FaturaSeri = veri.FaturaSeri;
                            item.FaturaSira = veri.FaturaSira;
                            item.IrsaliyeSeri = veri.IrsaliyeSeri;
                            item.IrsaliyeSira = veri.IrsaliyeSira;
                            item.BankaTahsilat = veri.BankaTahsilat;
                            item.CekTahsilat = veri.CekTahsilat;
                            item.Miktar = veri.Miktar;
                            item.Iade = veri.Iade;
                            item.ServisId = veri.ServisId;
                            item.Tahsilat = veri.Tahsilat;
                            item.Tarih = veri.Tarih;
                            item.KdvOran = veri.KdvOran;
                            item.KdvDurumu = veri.KdvDurumu;
                            sevkList.Add(item);
                        }
                    }
                    // Every row still at Id 0 is inserted through DB.EkleSevkiyat before the
                    // amounts are computed, and the returned id is written back onto the row.
                    var yeniSevkler = sevkList.Where(u => u.Id == 0).ToList();
                    foreach (var item in yeniSevkler)
                    {
                        int id = DB.EkleSevkiyat(con, item);
                        item.Id = id;
                    }
                    List<frSevkiyat> hesaplananList = SevkDetayHesapla(con, sevkList);

                    // OrderBy and ThenBy are stable, so rows equal on all three keys keep the
                    // order in which the price rows came.
                    return hesaplananList.OrderBy(c => c.SiraNo).ThenBy(c => c.CariId).ThenBy(u => u.UrunSiraNo).ToList();
                }
                else
                {
                    return kayitliSevkler.ToList();
                }
            }
            catch (Exception ex)
            {
                // If the exception follows some inserts, those rows stay in the database while the
                // caller gets an empty list.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSevkiyat>();
            }
        }

        /// <summary>
        /// This lookup and the three below return only rows with Aktif = 1. The SQL sets no order.
        /// </summary>
        public static List<frKdv> ListKdv(SqlConnection con)
        {
            try
            {
                var liste = con.Query<frKdv>("select * from frKdv where Aktif = 1").ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKdv>();
            }
        }

        public static List<frIptalSebep> ListIptalSebep(SqlConnection con)
        {
            try
            {
                var liste = con.Query<frIptalSebep>("select * from frIptalSebep where Aktif = 1").ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frIptalSebep>();
            }
        }

        public static List<frRaf> ListRaf(SqlConnection con)
        {
            try
            {
                var liste = con.Query<frRaf>("select * from frRaf where Aktif = 1").ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frRaf>();
            }
        }

        public static List<frPlasiyerServis> ListServis(SqlConnection con)
        {
            try
            {
                var liste = con.Query<frPlasiyerServis>("select * from frPlasiyerServis where Aktif = 1").ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frPlasiyerServis>();
            }
        }

        /// <summary>
        /// Passes the range and ids to sp_CariFaturaModel as given; unlike the other range methods
        /// here, bas and bit are not widened to whole days. The @ before each property name is only
        /// C# verbatim-identifier syntax, so the parameters are named TarihBas, TarihBit, SubeId
        /// and CariId.
        /// </summary>
        public static List<CariFaturaModel> ListCariFaturaModel(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId)
        {
            try
            {
                var prms = new
                {
                    @TarihBas = bas,
                    @TarihBit = bit,
                    @SubeId = subeId,
                    @CariId = cariId
                };
                var result = con.Query<CariFaturaModel>("sp_CariFaturaModel", prms, commandTimeout: int.MaxValue, commandType: CommandType.StoredProcedure).ToList();
                return result;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaModel>();
            }
        }

        /// <summary>
        /// Recomputes ToplamTutar of each invoice from its detail lines, with one query per
        /// invoice, and returns the same list with the invoices changed in place. An invoice
        /// without detail lines ends with a total of 0.
        /// </summary>
        public static List<frFatura> FaturaIskHesapla(SqlConnection con, List<frFatura> lst)
        {
            try
            {
                foreach (var fatura in lst)
                {
                    fatura.ToplamTutar = 0;
                    string sql = @"select fd.*, u.UrunAdi, b.Birim, fd.KdvOran as Kdv,
                                ISNULL((select (fd.Miktar * fd.Fiyat)),0) as Toplam,
                                ISNULL((select (fd.Miktar * fd.Fiyat)),0) as Tutar
                                from frFaturaDetay fd 
                                inner join frUrun u on u.Id = fd.UrunId
                                inner join frBirim b on b.Id = fd.BirimId
                                where fd.FaturaId = @FaturaId";
                    var liste = con.Query<frFaturaDetay>(sql, new { FaturaId = fatura.Id }).ToList();
                    foreach (var item in liste)
                    {
                        // Genel.IskHesapla runs on the line first, and its three discount amounts
                        // are then taken off Toplam. With Miktar 2 and Fiyat 50, Toplam is 100,
                        // and discounts of 10 and 5 leave Tutar 85.
                        Genel.IskHesapla(item);
                        item.Tutar = item.Toplam - item.Isk1Tutari - item.Isk2Tutari - item.Isk3Tutari;
                        fatura.ToplamTutar += item.Tutar;
                        // When the invoice's KdvDahil is false, the line's KdvTutari is added too,
                        // e.g. 85 plus 15.3 gives 100.3.
                        if (fatura.KdvDahil == false)
                            fatura.ToplamTutar += item.KdvTutari;
                    }
                }
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frFatura>();
            }
        }

        /// <summary>
        /// Builds one list of statement rows for a customer, branch and date range, sorted by date.
        /// Invoice rows carry SatisTutari or AlisTutari, and cheque and account-movement rows carry
        /// Tahsilat or Odeme. With fdDetaylar false, movements without a cash movement are hidden,
        /// except those starting with Tahsilat and external-card entries.
        /// </summary>
        public static List<CariFaturaliEkstreModel> ListCariFaturaliEkstre(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId, bool fdDetaylar)
        {
            try
            {
                var cari = VT.CariBilgi(con, cariId);
                var lst = new List<CariFaturaliEkstreModel>();
                // Reads only invoices with Iade = 0 for this branch and customer; the range is
                // widened to whole days and passed as strings.
                string sql = @"select f.* from frFatura f
                                        where f.Iade = 0 and f.SubeId = @SubeId and f.CariId = @CariId
                                        and  f.Tarih 
                                            between @TarihBas and @TarihBit";
                string tarihBas = Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss");
                string tarihBit = Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss");
                var liste = con.Query<frFatura>(sql, new { SubeId = subeId, CariId = cariId, TarihBas = tarihBas, TarihBit = tarihBit }).ToList();
                liste = VT.FaturaIskHesapla(con, liste);
                foreach (var item in liste)
                {
                    string aciklama = "";
                    // The wording depends on Tip and EvrakTipi. Satis gives the sales texts, and
                    // any other Tip the purchase texts. An EvrakTipi outside the four listed
                    // leaves the description empty, and the numbered texts start with
                    // SeriNo/SiraNo.
                    if (item.Tip == (byte)Enums.FaturaTip.Satis)
                    {
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFisi) aciklama = "Satış Fişi";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFaturasi) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Satış Faturası";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Sevkiyat) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Sevkiyat Satış Faturası";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Perakende) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Perakende Satış Faturası";
                    }
                    else
                    {
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFisi) aciklama = "Alım Fişi";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFaturasi) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Faturası";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Sevkiyat) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Sevkiyat Faturası";
                        if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Perakende) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Perakende Faturası";
                    }
                    // Invoices totalling zero or less are skipped. The total goes to AlisTutari
                    // for Alis invoices and to SatisTutari for every other Tip.
                    if (item.ToplamTutar > 0)
                    {
                        var eklenecek = new CariFaturaliEkstreModel()
                        {
                            Aciklama = aciklama,
                            CariId = cariId,
                            CariAdi = cari.Ad,
                            Tarih = item.Tarih,
                            SatisTutari = item.Tip == (byte)Enums.FaturaTip.Alis ? 0 : item.ToplamTutar,
                            AlisTutari = item.Tip == (byte)Enums.FaturaTip.Alis ? item.ToplamTutar : 0,
                        };
                        lst.Add(eklenecek);
                    }
                }
                // When the branch module is on and the customer's Tip is Sube, the invoices of
                // that branch against the current branch are read too. The query swaps the ids,
                // using cariId as SubeId and subeId as CariId, so one number serves as both a
                // customer id and a branch id.
                if (Modul.Sube == true)
                {
                    if (cari.Tip == (int)Enums.CariTip.Sube)
                    {
                        sql = @"select f.* from frFatura f
                                        where f.Iade = 0 and f.SubeId = @SubeId and f.CariId = @CariId
                                        and  f.Tarih 
                                            between @TarihBas and @TarihBit";
                        var listesube = con.Query<frFatura>(sql, new { SubeId = cariId, CariId = subeId, TarihBas = tarihBas, TarihBit = tarihBit }).ToList();
                        listesube = VT.FaturaIskHesapla(con, listesube);
                        foreach (var item in listesube)
                        {
                            string aciklama = "";
                            // Seen from the current branch the sides are mirrored: the other
                            // branch's Alis invoice is labelled and counted as a sale here, and
                            // any other type as a purchase.
                            if (item.Tip == (byte)Enums.FaturaTip.Alis)
                            {
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFisi) aciklama = "Satış Fişi";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFaturasi) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Satış Faturası";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Sevkiyat) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Sevkiyat Satış Faturası";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Perakende) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Perakende Satış Faturası";
                            }
                            else
                            {
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFisi) aciklama = "Alım Fişi";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.SatisFaturasi) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Faturası";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Sevkiyat) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Sevkiyat Faturası";
                                if (item.EvrakTipi == (byte)Enums.FaturaEvrakTipi.Perakende) aciklama = item.SeriNo + "/" + item.SiraNo + " No lu Alış Perakende Faturası";
                            }

                            if (item.ToplamTutar > 0)
                            {
                                var eklenecek = new CariFaturaliEkstreModel()
                                {
                                    Aciklama = aciklama,
                                    CariId = cariId,
                                    CariAdi = cari.Ad,
                                    Tarih = item.Tarih,
                                    AlisTutari = item.Tip == (byte)Enums.FaturaTip.Alis ? 0 : item.ToplamTutar,
                                    SatisTutari = item.Tip == (byte)Enums.FaturaTip.Alis ? item.ToplamTutar : 0,
                                };
                                lst.Add(eklenecek);
                            }
                        }
                    }
                }
                // Cheque rows map Borc to Odeme and Alacak to Tahsilat and carry no customer id or
                // name. They are all added, whatever fdDetaylar is.
                var cekList = VT.ListCekForEkstre(con, cariId, bas, bit, subeId);
                foreach (var item in cekList)
                {
                    var eklenecek = new CariFaturaliEkstreModel()
                    {
                        Tarih = item.Tarih,
                        Aciklama = item.Aciklama,
                        Odeme = item.Borc,
                        Tahsilat = item.Alacak
                    };
                    lst.Add(eklenecek);
                }

                var hrkt = VT.CariHareket(con, cariId, Tarih.GunBasi(bas), Tarih.GunSonu(bit), subeId).ToList();
                foreach (var item in hrkt)
                {
                    var eklenecek = new CariFaturaliEkstreModel()
                    {
                        Aciklama = item.Aciklama,
                        CariId = cariId,
                        CariAdi = cari.Ad,
                        Tarih = item.Tarih
                    };
                    // For a movement linked to a cash movement, only two kinds get an amount:
                    // MasrafGelir entries, and Transfer entries whose KasaHareketId equals the
                    // Virman system id and whose description starts with Virman - . The amount
                    // goes to Tahsilat when IsGiris is true and to Odeme otherwise, and other
                    // linked movements are listed with no amount.
                    if (item.KasaHareketId > 0)
                    {
                        if (item.KasaHareketTipi == (byte)Enums.KasaHareketTipi.MasrafGelir)
                        {
                            if (item.IsGiris == true)
                            {
                                eklenecek.Tahsilat = item.Tutar;
                            }
                            else
                            {
                                eklenecek.Odeme = item.Tutar;
                            }
                        }
                        if (item.KasaHareketTipi == (byte)Enums.KasaHareketTipi.Transfer && item.KasaHareketId == (int)Enums.SistemKasaId.Virman && item.Aciklama.StartsWith("Virman - "))
                        {
                            if (item.IsGiris == true)
                            {
                                eklenecek.Tahsilat = item.Tutar;
                            }
                            else
                            {
                                eklenecek.Odeme = item.Tutar;
                            }
                        }

                    }
                    else
                    {
                        // For an unlinked movement, a description starting with Tahsilat fills
                        // Tahsilat. A HariciKart entry fills Tahsilat when Alacak is above zero
                        // and Odeme when Borc is above zero, or both when both are. A null
                        // description makes StartsWith throw, and the catch then returns an empty
                        // statement.
                        if (item.Aciklama.StartsWith("Tahsilat"))
                        {
                            eklenecek.Tahsilat = item.Tutar;
                        }
                        if (item.KasaHareketTipi == (byte)Enums.KasaHareketTipi.HariciKart)
                        {
                            if (item.Alacak > 0)
                            {
                                eklenecek.Tahsilat = item.Tutar;
                            }
                            if (item.Borc > 0)
                            {
                                eklenecek.Odeme = item.Tutar;
                            }
                        }
                    }
                    // Linked movements are always listed. Unlinked ones are listed when fdDetaylar
                    // is true, or when they start with Tahsilat or are HariciKart entries. With
                    // fdDetaylar false, for example, an unlinked Tahsilat entry still appears.
                    bool eklenir = true;
                    if (fdDetaylar == false && item.KasaHareketId == 0)
                    {
                        eklenir = false;
                    }
                    if (item.KasaHareketId == 0 && item.Aciklama.StartsWith("Tahsilat"))
                    {
                        eklenir = true;
                    }
                    if (item.KasaHareketTipi == (byte)Enums.KasaHareketTipi.HariciKart)
                    {
                        eklenir = true;
                    }
                    if (eklenir == true)
                        lst.Add(eklenecek);
                }
                // OrderBy is stable, so rows with the same Tarih stay in the order they were
                // added: invoices, the other branch's invoices, cheques, then account movements.
                var sirali = lst.OrderBy(u => u.Tarih).ToList();

                return sirali;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaliEkstreModel>();
            }
        }

        /// <summary>
        /// Lists frFis rows as transfers. The source is the frCari row whose Id equals the row's
        /// SubeId, and the target is the row's CariId. Included rows have Iptal and Ikram at 0,
        /// positive SatisFiyat and Miktar, and a CariId above zero. Tutar is SatisFiyat times
        /// Miktar, computed in SQL, and the source and target filters apply only to ids above zero.
        /// </summary>
        public static List<SubeTransferRaporModel> ListSubeTransfer(SqlConnection con, DateTime bas, DateTime bit, int kaynakId, int hedefId)
        {
            try
            {

                string sql = @"select
                                    f.Tarih,
                                    f.FisNo,
                                    f.Aciklama,
                                    u.UrunAdi,
                                    b.Birim,
                                    kt.Kategori,
                                    f.Miktar,
                                    f.SatisFiyat as Fiyat,
                                    (f.SatisFiyat * f.Miktar) as Tutar,
                                    u.Id as UrunId,
                                    b.Id as BirimId,
                                    f.Id as FisId,
                                    f.KasiyerId as KullaniciId,
                                    kt.Id as KategoriId,
                                    c.Ad as Kaynak,
                                    ch.Ad as Hedef,
                                    c.Id as KaynakCariId,
                                    ch.Id as HedefCariId
                                    from frFis f
                                    inner join frUrun u on u.Id = f.UrunId
                                    inner join frBirim b on b.Id = u.BirimId
                                    inner join frKategori kt on kt.Id = u.KategoriId
                                    inner join frCari c on c.Id = f.SubeId
                                    inner join frCari ch on ch.Id = f.CariId
                                    where f.Iptal = 0 and f.Ikram = 0 and f.SatisFiyat > 0 and f.Miktar > 0 and f.CariId > 0 
                                    and f.Tarih between @TarihBas and @TarihBit ";
                if (kaynakId > 0)
                {
                    sql += " and c.Id = @KaynakId ";
                }
                if (hedefId > 0)
                {
                    sql += " and ch.Id = @HedefId";
                }
                // The bounds are strings with seconds forced to 00 and 59, so the end bound covers
                // the whole minute GunSonu falls in. KaynakId and HedefId are passed even when
                // their filter is not in the SQL.
                var prms = new
                {
                    TarihBas = Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:00"),
                    TarihBit = Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:59"),
                    KaynakId = kaynakId,
                    HedefId = hedefId
                };
                var lst = con.Query<SubeTransferRaporModel>(sql, prms).ToList();
                return lst;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<SubeTransferRaporModel>();
            }
        }
    }
}
