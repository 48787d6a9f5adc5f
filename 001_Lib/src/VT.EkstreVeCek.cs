/*
 * Builds branch report data from SQL Server through Dapper: category shares of sales or intake,
 * stock statements, expense statements, serial number tracking, cheque payments shaped as cash-box
 * rows, and a filtered cheque list. Each method takes an open SqlConnection, runs raw SQL or
 * stored procedures, and then reshapes or totals the rows in memory. Settings read from Ayar and
 * Modul decide which queries run and, for cheque payments, whether anything is returned. Every
 * method catches any exception, logs it through Log.Yzdb with the class and method name, and
 * returns an empty list, so to a caller a failure looks like an empty report.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Data;

namespace Lib
{
    public partial class VT
    {

        /// <summary>
        /// Returns one row per category with summed Miktar and Tutar and the category's percent
        /// share of both totals. When giris is true, the rows come from intake sources: receipts
        /// from other branches, Tip 1 invoices, and optionally production and trays at cost.
        /// Otherwise they come from the branch's own receipts, Tip 2 invoices and optionally recipe
        /// ingredients at cost. Categories from ListKateg that have no rows are appended at the end
        /// as new objects that hold only the name.
        /// </summary>
        public static List<KategorizeOranlar> ListKategorizeOranlar(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool giris)
        {
            try
            {

                var data = new List<KategorizeOranlar>();
                // One parameter object serves every query in the method. bas and bit are used as
                // given, and between includes both ends, so a bit at midnight leaves out rows
                // later on that date.
                var prm = new { subeId = subeId, bas = bas, bit = bit };
                if (giris)
                {

                    // Keeps receipt lines with positive SatisFiyat and Miktar, Iptal and Ikram
                    // zero and a KasiyerId set. SubeId != @subeId together with CariId = @subeId
                    // selects receipts written at another branch that name this branch as their
                    // account. Each line's amount is SatisFiyat × Miktar, summed per category.
                    string sorgu = @"select 
                                    T.Kategori,
                                    sum(T.Tutar) as Tutar,
                                    sum(T.Miktar) as Miktar
                                    from (
                                    select 
                                    k.Kategori,
                                    (f.SatisFiyat * f.Miktar) as Tutar,
                                    f.Miktar as Miktar
                                    from frFis f
                                    inner join frUrun u on u.Id = f.UrunId
                                    inner join frKategori k on k.Id = u.KategoriId
                                    where f.SubeId != @subeId and f.CariId = @subeId and f.Iptal = 0 and f.Ikram =0
                                    and f.SatisFiyat > 0 and f.Miktar > 0
                                    and f.KasiyerId > 0
                                    and f.Tarih between @bas and @bit
                                    ) as T group by T.Kategori";
                    // Dapper maps columns by name, so only Kategori, Tutar and Miktar are filled
                    // here and the other properties keep their defaults.
                    var fisKategorileri = con.Query<KategorizeOranlar>(sorgu, prm).ToList();
                    data.AddRange(fisKategorileri);

                    // Invoice lines of this branch with Tip 1 and positive Fiyat and Miktar,
                    // summed per category as Fiyat × Miktar. A category can now appear twice in
                    // data, once from receipts and once from invoices; the merge loop further down
                    // joins them.
                    sorgu = @"select 
                                        T.Kategori,
                                        sum(T.Tutar) as Tutar,
                                        sum(T.Miktar) as Miktar
                                        from (
                                        select 
                                        k.Kategori,
                                        (fd.Fiyat * fd.Miktar) as Tutar,
                                        fd.Miktar as Miktar
                                        from frFaturaDetay fd
                                        inner join frFatura f on f.Id = fd.FaturaId
                                        inner join frUrun u on u.Id = fd.UrunId
                                        inner join frKategori k on k.Id = u.KategoriId
                                        where f.SubeId = @subeId and f.Tip = 1
                                        and fd.Fiyat > 0 and fd.Miktar > 0
                                        and f.Tarih between @bas and @bit
                                        ) as T group by T.Kategori";
                    var faturaKategorileri = con.Query<KategorizeOranlar>(sorgu, prm).ToList();
                    data.AddRange(faturaKategorileri);

                    // Cost rows are added only when Ayar.MaliyetHesapla is on. Their queries
                    // return Tutar 0, and the loop below gives them a value.
                    if (Ayar.MaliyetHesapla)
                    {
                        var getirilen = new List<KategorizeOranlar>();
                        // Production rows are not grouped, so each frUretim record in the range
                        // becomes its own item carrying the product's OzelFiyat1 and category.
                        var uretimSorgu = @"select 
                                            ur.UrunId,
                                            ur.Miktar,
                                            u.OzelFiyat1,
                                            0 as Tutar,
                                            ktg.Kategori
                                            from frUretim ur
                                            inner join frUrun u on u.Id = ur.UrunId
                                            inner join frKategori ktg on ktg.Id = u.KategoriId
                                            where ur.SubeId = @subeId and ur.Miktar > 0
                                            and ur.Tarih between @bas and @bit";
                        var uretilenler = con.Query<KategorizeOranlar>(uretimSorgu, prm).ToList();
                        getirilen.AddRange(uretilenler);

                        // Tray rows are added only for the master branch.
                        if (Ayar.Subem.MasterSube)
                        {
                            // The inner query also groups by Miktar, so equal quantities of a
                            // product collapse into one row before the outer query sums per
                            // product, price and category. For example, trays of 5, 5 and 3 give
                            // inner rows of 10 and 3, and an outer Miktar of 13.
                            var tpsi = @"select Sum(E.Miktar) as Miktar, E.OzelFiyat1, 0 as Tutar, E.Kategori, E.UrunId from (
                                            select 
                                            t.UrunId,
                                            sum(t.Miktar) as Miktar,
                                            u.OzelFiyat1,
                                            0 as Tutar,
                                            ktg.Kategori
                                            from frTepsi t
                                            inner join frUrun u on u.Id = t.UrunId
                                            inner join frKategori ktg on ktg.Id = u.KategoriId
                                            where t.SubeId = @subeId and t.Miktar > 0
                                            and t.Tarih between @bas and @bit
                                            group by t.Miktar, t.UrunId, u.OzelFiyat1, ktg.Kategori
											)as E group by E.OzelFiyat1, E.Kategori, E.UrunId
											order by E.UrunId";
                            var tepsiler = con.Query<KategorizeOranlar>(tpsi, prm).ToList();
                            getirilen.AddRange(tepsiler);
                        }

                        // Each item is priced from its recipe as of DateTime.Today, not as of the
                        // report dates. The sum of the recipe lines' BirimMaliyet becomes Maliyet,
                        // and OzelFiyat1 is used when there are no recipe lines. Tutar is then
                        // Maliyet × Miktar: recipe costs of 1.5 and 2.5 give Maliyet 4, and Miktar
                        // 10 gives Tutar 40. ListReceteDetay runs once per item, so a long list
                        // means many round trips.
                        foreach (var item in getirilen)
                        {
                            var receteDetay = ListReceteDetay(con, subeId, item.UrunId, DateTime.Today);
                            if (receteDetay.Count > 0)
                            {
                                item.Maliyet = receteDetay.Sum(u => u.BirimMaliyet);
                            }
                            else
                            {
                                item.Maliyet = item.OzelFiyat1;
                            }

                            item.Tutar = item.Maliyet * item.Miktar;
                        }
                        data.AddRange(getirilen);
                    }
                }
                else
                {
                    // Sales side: this branch's own receipt lines, with the same price, quantity,
                    // Iptal, Ikram and cashier filters as above, plus Seri and Sira both empty,
                    // summed per category.
                    var sorgu = @"select 
                                    T.Kategori,
                                    sum(T.Tutar) as Tutar,
                                    sum(T.Miktar) as Miktar
                                    from (
                                    select 
                                    k.Kategori,
                                    (f.SatisFiyat * f.Miktar) as Tutar,
                                    f.Miktar as Miktar
                                    from frFis f
                                    inner join frUrun u on u.Id = f.UrunId
                                    inner join frKategori k on k.Id = u.KategoriId
                                    where f.SubeId = @subeId and f.Iptal = 0 and f.Ikram =0
                                    and f.SatisFiyat > 0 and f.Miktar > 0
                                    and f.Seri = '' and f.Sira = '' and f.KasiyerId > 0
                                    and f.Tarih between @bas and @bit
                                    ) as T group by T.Kategori";
                    var fisKategorileri = con.Query<KategorizeOranlar>(sorgu, prm).ToList();
                    data.AddRange(fisKategorileri);

                    // Tip 2 invoice lines of this branch, summed per category in the same way as
                    // the Tip 1 query above.
                    sorgu = @"select 
                                        T.Kategori,
                                        sum(T.Tutar) as Tutar,
                                        sum(T.Miktar) as Miktar
                                        from (
                                        select 
                                        k.Kategori,
                                        (fd.Fiyat * fd.Miktar) as Tutar,
                                        fd.Miktar as Miktar
                                        from frFaturaDetay fd
                                        inner join frFatura f on f.Id = fd.FaturaId
                                        inner join frUrun u on u.Id = fd.UrunId
                                        inner join frKategori k on k.Id = u.KategoriId
                                        where f.SubeId = @subeId and f.Tip = 2
                                        and fd.Fiyat > 0 and fd.Miktar > 0
                                        and f.Tarih between @bas and @bit
                                        ) as T group by T.Kategori";
                    var faturaKategorileri = con.Query<KategorizeOranlar>(sorgu, prm).ToList();
                    data.AddRange(faturaKategorileri);

                    if (Ayar.MaliyetHesapla)
                    {
                        var getirilen = new List<KategorizeOranlar>();
                        // Estimates ingredient use. It takes recipe lines whose original product's
                        // unit is named 'Kg' and that were produced or put on trays at this branch
                        // in the range. For each line, Uretilen is the range's production plus
                        // tray quantity of the ingredient product itself, and lines where this is
                        // zero are dropped. Miktar is OrjMiktar × Uretilen / KullanilanMiktar, so
                        // 2 × 30 / 10 gives 6. The outer level sums Miktar per ingredient product,
                        // OzelFiyat1 and category.
                        var receteSorgu = @"select sum(B.Miktar) as Miktar, B.OzelFiyat1, B.Kategori, 0 as Tutar, B.UrunId from (
                                                select
                                                Y.KullanilanUrunId as UrunId,
                                                (Y.OrjMiktar * Y.Uretilen) / Y.KullanilanMiktar as Miktar,
                                                Y.OzelFiyat1,
                                                Y.Kategori
                                                from (
                                                select (E.UretimMiktar + E.TepsiMiktar) as Uretilen, E.OzelFiyat1, E.Kategori, E.KullanilanUrunId,
                                                E.KullanilanMiktar, E.OrjMiktar, E.OrjUrunId from (
                                                select
                                                (select isnull((sum(Miktar)),0) from frUretim where UrunId = T.KullanilanUrunId
                                                and Tarih between @bas and @bit and SubeId = @subeId) as UretimMiktar,
                                                (select isnull((sum(Miktar)),0) from frTepsi where UrunId = T.KullanilanUrunId
                                                and Tarih between @bas and @bit and SubeId = @subeId) as TepsiMiktar,
                                                T.Kategori,
                                                T.KullanilanUrunId,
                                                T.KullanilanMiktar,
                                                T.OrjMiktar,
                                                T.OrjUrunId,
                                                T.OzelFiyat1
                                                from (
                                                select
                                                ktg.Kategori,
                                                u.Id as UrunId,
                                                u.OzelFiyat1,
                                                rd.KullanilanMiktar,
                                                rd.OrjMiktar,
                                                rd.OrjUrunId,
                                                rd.KullanilanUrunId
                                                from frReceteDetay rd
                                                inner join frUrun u on u.Id = rd.KullanilanUrunId
                                                inner join frUrun orj on orj.Id = rd.OrjUrunId
                                                inner join frKategori ktg on ktg.Id = u.KategoriId
                                                inner join frBirim b on b.Id = orj.BirimId
                                                where b.Birim = 'Kg' and rd.OrjUrunId in (
						                                                select ur.UrunId from frUretim ur where ur.SubeId = @subeId and ur.Miktar > 0 
						                                                and ur.UrunId in (select OrjUrunId from frReceteDetay)
						                                                and ur.Tarih between @bas and @bit
						                                                union
						                                                select t.UrunId from frTepsi t where t.SubeId = @subeId and t.Miktar > 0 
						                                                and t.UrunId in (select OrjUrunId from frReceteDetay)
						                                                and t.Tarih between @bas and @bit
					                                                    )
					                                                ) as T
		                                                ) as E where (E.UretimMiktar + E.TepsiMiktar) > 0
		                                                )as Y
		                                                ) as B
		                                                group by B.OzelFiyat1, B.Kategori, B.UrunId ";
                        // The ingredient rows replace the empty list created just above.
                        getirilen = con.Query<KategorizeOranlar>(receteSorgu, prm).ToList();

                        // Same pricing as in the intake branch: recipe cost as of today, or
                        // OzelFiyat1 when there is no recipe, times the ingredient quantity.
                        foreach (var item in getirilen)
                        {
                            var receteDetay = ListReceteDetay(con, subeId, item.UrunId, DateTime.Today);
                            if (receteDetay.Count > 0)
                            {
                                item.Maliyet = receteDetay.Sum(u => u.BirimMaliyet);
                            }
                            else
                            {
                                item.Maliyet = item.OzelFiyat1;
                            }

                            item.Tutar = item.Maliyet * item.Miktar;
                        }
                        data.AddRange(getirilen);
                    }
                }

                // Merges rows by category name. The first row of a category is kept as the shared
                // object, and later rows add their Miktar and Tutar into it, so objects returned
                // by the queries are changed in place. Names must match exactly, so names that
                // differ in case or spacing stay separate.
                var sonList = new List<KategorizeOranlar>();

                foreach (var item in data)
                {
                    var bulunan = sonList.Where(u => u.Kategori == item.Kategori).FirstOrDefault();
                    if (bulunan == null)
                    {
                        sonList.Add(item);
                    }
                    else
                    {
                        bulunan.Miktar += item.Miktar;
                        bulunan.Tutar += item.Tutar;
                    }
                }
                // Each share is the row's value divided by the total, times 100: a Tutar of 250
                // out of a total of 1000 gives TutarOran 25. If a total is zero or negative, its
                // loop is skipped and that share property keeps its default.
                decimal toplam = sonList.Sum(u => u.Tutar);
                decimal toplamMkt = sonList.Sum(u => u.Miktar);
                if (toplam > 0)
                {
                    foreach (var item in sonList)
                    {
                        decimal oranCift = item.Tutar / toplam;
                        oranCift = oranCift * 100;
                        item.TutarOran = oranCift;
                    }
                }

                if (toplamMkt > 0)
                {
                    foreach (var item in sonList)
                    {
                        decimal oranCift = item.Miktar / toplamMkt;
                        oranCift = oranCift * 100;
                        item.MiktarOran = oranCift;
                    }
                }

                // This runs after the shares are computed, so categories added here get no share
                // values. They go to the end of the list in ListKateg's order.
                var kateg = ListKateg(con);
                foreach (var item in kateg)
                {
                    var bulunan = sonList.Where(u => u.Kategori == item.Kategori).FirstOrDefault();
                    if (bulunan == null)
                    {
                        var bosKategori = new KategorizeOranlar();
                        bosKategori.Kategori = item.Kategori;
                        sonList.Add(bosKategori);
                    }
                }

                return sonList;
            }
            catch (Exception ex)
            {
                // The error is logged with no extra detail, and the caller gets an empty list
                // instead of an exception.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<KategorizeOranlar>();
            }
        }

        /// <summary>
        /// Stock statement for one product and branch: rows from sp_StokHareket, followed by rows
        /// from sp_getKullanilanForStokEkstre, in that order and not sorted here.
        /// </summary>
        public static List<StokEkstreModel> ListStokEkstre(SqlConnection con, DateTime bas, DateTime bit, int urunId, int subeId)
        {
            try
            {
                var pr = new { bas = bas, bit = bit, subeId = subeId, urunId = urunId };

                // Arguments after the parameters are a null transaction, buffered true and a
                // command timeout of int.MaxValue seconds, so a slow procedure keeps running
                // instead of timing out. Both procedures get the same four named parameters.
                var list = con.Query<StokEkstreModel>("sp_StokHareket", pr, null, true, int.MaxValue, CommandType.StoredProcedure).ToList();
                var kul = con.Query<StokEkstreModel>("sp_getKullanilanForStokEkstre", pr, null, true, int.MaxValue, CommandType.StoredProcedure).ToList();
                list.AddRange(kul);
                return list;
            }
            catch (Exception ex)
            {
                // The log text carries urunId and subeId, so a failed statement can be traced back
                // to its inputs.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "urunId : " + urunId.ToString() + " subeId: " + subeId.ToString());
                return new List<StokEkstreModel>();
            }
        }

        /// <summary>
        /// Expense statement for one expense account Id. It combines cash-box outflows with
        /// FisTipiId 1 whose KaynakId is Id and bank movements flagged Masraf whose HedefId is Id,
        /// and Tip shows the source as Nakit or Banka.
        /// </summary>
        public static List<MasrafEkstre> ListMasrafEkstre(SqlConnection con, DateTime bas, DateTime bit, int Id, int subeId)
        {
            try
            {
                // UNION ALL keeps every row, so two expenses alike in Tarih, Tutar, Aciklama and
                // Tip are both listed.
                var sqr1 = @"
                        select Tarih, Tutar, Aciklama, 'Nakit' as Tip from frKasaHareket where IsGiris = 0 and SubeId = @subeId and FisTipiId = 1 and KaynakId = @Id
                        and Tarih between @bas and @bit
                        union all
                        select Tarih, Tutar, Aciklama, 'Banka' as Tip from frBankaHareket where Masraf = 1 and SubeId = @subeId and HedefId = @Id 
                        and Tarih between @bas and @bit";

                // bas is cut to midnight of its day and bit goes through Tarih.GunSonu before the
                // inclusive between. The rows from the two sources are interleaved by sorting on
                // Tarih in memory.
                var masraflar = con.Query<MasrafEkstre>(sqr1, new { subeId = subeId, Id = Id, bas = bas.Date, bit = Tarih.GunSonu(bit) }).OrderBy(u => u.Tarih).ToList();
                return masraflar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<MasrafEkstre>();
            }
        }

        public static List<SeriNoTakibiModel> RprSeriNoTakip(SqlConnection con, DateTime bas, DateTime bit, int tarihTipi)
        {
            try
            {
                // tarihTipi is passed through unchanged, and both dates go through Tarih.GunBasi
                // and Tarih.GunSonu before reaching sp_SeriNoTakip.
                var prs = new { bas = Tarih.GunBasi(bas), bit = Tarih.GunSonu(bit), tarihTipi = tarihTipi };
                var list = con.Query<SeriNoTakibiModel>("sp_SeriNoTakip", prs, null, true, int.MaxValue, CommandType.StoredProcedure).ToList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<SeriNoTakibiModel>();
            }
        }

        /// <summary>
        /// Turns payments in the range on cheques with TipId 2 and DurumId 4 into cash-box rows
        /// marked as outgoing: IsGiris false, GelirGider Gider, IslemTuru Çıktı.
        /// </summary>
        public static List<KasaModel> CekOdemelerForKasa(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var list = new List<KasaModel>();
                // With the cheque module off, the method returns before touching the database.
                if (!Modul.CekSenet)
                {
                    return list;
                }

                // co.* fills the payment fields, and the join adds each payment's cheque Numara
                // and BankaId.
                string sqr = @"SELECT co.*, c.Numara, c.BankaId FROM frCekOdeme co
                                inner join frCek c on c.Id = co.CekId
                                where co.Tarih between @bas and @bit
                                and c.TipId = 2 and c.DurumId = 4";
                var getList = con.Query<frCekOdeme>(sqr, new { bas = Tarih.GunBasi(bas), bit = Tarih.GunSonu(bit) }).ToList();

                foreach (var item in getList)
                {
                    // CariBilgi is called once per payment. A payment whose BankaId finds no
                    // account is left out of the result.
                    var bnk = CariBilgi(con, item.BankaId);
                    if (bnk != null)
                    {
                        // Every row uses fixed codes: FisTipiId 99, HedefCariTip 90, OdemeTipiId
                        // and KasaHareketId 0, and KaynakCariTip from Enums.CariTip.Banka. Id is
                        // the payment's Id, and both Tutar and SafDeger take the payment amount.
                        var km = new KasaModel();
                        km.Aciklama = item.Numara + " numaralı çek ödemesi";
                        km.FisTipiId = 99;
                        km.IsGiris = false;
                        km.OdemeTipiId = 0;
                        km.KasaHareketId = 0;
                        km.Tutar = item.Tutar;
                        km.KaynakId = item.BankaId;
                        km.Hedef = item.Numara + " ÇEK";
                        km.Cari = bnk.Ad;
                        km.Tarih = item.Tarih;
                        km.GelirGider = "Gider";
                        km.SafDeger = item.Tutar;
                        km.Tip = "Çek";
                        km.Id = item.Id;
                        km.KaynakCariTip = (int)Enums.CariTip.Banka;
                        km.HedefCariTip = 90;
                        km.IslemTuru = "Çıktı";
                        list.Add(km);
                    }
                }

                // Only the master branch gets the rows. Other branches get an empty list even
                // though the query and lookups above have already run.
                if (Ayar.Subem.MasterSube)
                {
                    return list;
                }
                else
                {
                    return new List<KasaModel>();
                }
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<KasaModel>();
            }
        }

        /// <summary>
        /// Cheques of one branch, each with account, bank and endorsee names, a status label and
        /// the total paid. Any filter given as zero or less is left out of the query.
        /// </summary>
        public static List<frCek> ListCek(SqlConnection con, int durumId, int tipId, int cariId, int bankaId, int subeId)
        {
            try
            {

                // Left joins keep cheques that have no account, endorsee or bank, and isnull turns
                // the missing names into empty strings. The CASE labels DurumId 1, 2 and 3 and
                // puts every other value under its last label. Odenen is the sum of the cheque's
                // frCekOdeme rows, or 0 when there are none.
                var sorgu = @"select
                                cek.*,
                                isnull((c.Ad),'') as CariAdi,
                                isnull((b.Ad),'') as Banka,
                                isnull((cr.Ad),'') as CiroEdilen,
                                (CASE
                                    WHEN cek.DurumId = 1 THEN 'Portföy'
                                    WHEN cek.DurumId = 2 THEN 'Ciro'
                                    WHEN cek.DurumId = 3 THEN 'İptal'
                                    ELSE 'Tahsil'
                                END) as Durum,
								isnull(((select sum(Tutar) from frCekOdeme where CekId = cek.Id)),0) as Odenen
                                from frCek cek
                                left join frCari c on c.Id = cek.CariId
                                left join frCari cr on cr.Id = cek.CiroCariId
                                left join frCari b on b.Id = cek.BankaId 
                                where cek.Id > 0 and cek.SubeId = @subeId ";
                // Filters are appended as fixed text with parameter names, so values never enter
                // the SQL string. Parameters in the object that the text does not reference are
                // ignored.
                if (durumId > 0) sorgu += " and cek.DurumId = @durumId ";
                if (tipId > 0) sorgu += " and cek.TipId = @tipId ";
                if (cariId > 0) sorgu += " and cek.CariId = @cariId ";
                if (bankaId > 0) sorgu += " and cek.BankaId = @bankaId ";

                // Sorting by Numara happens in memory after the query.
                var list = con.Query<frCek>(sorgu, new { subeId = subeId, durumId = durumId, tipId = tipId, cariId = cariId, bankaId = bankaId }).OrderBy(u => u.Numara).ToList();
                foreach (var item in list)
                {
                    // Time until the due date, counted from today's midnight.
                    var kalanSure = item.VadeTarih - DateTime.Today;
                    int gun = 0;
                    // KalanGun is the whole days left, a part day cut off: ten days ahead at
                    // midnight gives 10, and so does ten and a half.
                    gun = (int)kalanSure.TotalDays;
                    item.KalanGun = gun;
                    // Any due date more than a hundred years back, such as DateTime.MinValue,
                    // gives 0 days.
                    if (item.VadeTarih < DateTime.Today.AddYears(-100))
                    {
                        item.KalanGun = 0;
                    }

                    // When the list is filtered to tipId 2, every row's AlinanTarih is replaced by
                    // Tarih.YilBasi().
                    if (tipId == 2) item.AlinanTarih = Tarih.YilBasi();

                    // Overdue cheques show 0, so KalanGun is never negative.
                    if (item.KalanGun < 0)
                    {
                        item.KalanGun = 0;
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCek>();
            }
        }
    }
}
