/*
 * Reads invoices, checks, payments, cash and bank movements, accounts and products from SQL Server
 * through Dapper for a partial VT class, mostly as filtered lists. Every method wraps its work in
 * a try block whose catch passes the exception, the class name and the method name to Log.Yzdb and
 * then returns an empty list or null, so a caller cannot tell a failed query from one that matched
 * nothing. Most filter values are interpolated straight into the SQL text, while the WebSifre and
 * SubeKodu values are sent as Dapper parameters. ListCekForEkstre is the one composite path: it
 * calls ListCekForTip five times with different CekEkstreTip values and ListCekForOdeme once,
 * turning each result into a debit or credit statement line. Date-range filters on bas and bit go
 * through Tarih.GunBasi and Tarih.GunSonu and are compared with BETWEEN, which includes both ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Dapper;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns invoices of the branch that fall due fewer days from now than
        /// Ayar.VadeHatirlatGunSayisi. Each invoice carries its remaining day count and, when it
        /// can be reloaded, an amount summed from its detail lines. Overdue invoices and those due
        /// today are left out, because their KalanGun ends at 0.
        /// </summary>
        public static List<VadesiYaklasanFatura> ListVadesiYaklasanFaturalar(SqlConnection con, int subeId)
        {
            try
            {
                // Rows dated on or after 2100-01-01 are excluded in SQL. KalanGun is selected as a
                // constant 0 only so the column exists, and the loop below fills it in. subeId is
                // written into the text, not passed as a parameter.
                string q = $@"select c.Ad as Cari, f.Id as FaturaId, f.ToplamTutar as Tutar, f.VadeTarihi as Vade, 0 as KalanGun from frFatura f
                                    inner join frCari c on c.Id = f.CariId
                                    where f.VadeTarihi < '2100-01-01'
                                    and f.SubeId = {subeId}";

                var liste = new List<VadesiYaklasanFatura>();

                // Sorting happens in memory after the query, so the returned list runs from
                // earliest to latest due date.
                var faturalar = con.Query<VadesiYaklasanFatura>(q).ToList().OrderBy(u => u.Vade).ToList();
                foreach (var item in faturalar)
                {
                    // Subtracting today's midnight gives a TimeSpan. When Vade has no time part,
                    // TotalDays is a whole number: a due date five days ahead gives 5, whose text
                    // "5" parses to 5. A Vade at 12:00 five days ahead gives 5.5, whose text does
                    // not parse as an int.
                    var gun = (item.Vade - DateTime.Today.Date);
                    int kalanGun = 0;
                    // When parsing fails, kalanGun stays 0, and a zero KalanGun keeps the invoice out
                    // of the list.
                    int.TryParse(gun.TotalDays.ToString(), out kalanGun);

                    item.KalanGun = kalanGun;
                    // Due dates more than 100 years in the past are forced to 0 explicitly. Such a
                    // date would give a large negative count, which the next check would also
                    // clamp to 0.
                    if (item.Vade < DateTime.Today.AddYears(-100))
                    {
                        item.KalanGun = 0;
                    }

                    // Past due dates give negative counts. Clamping them to 0 drops them together
                    // with invoices due today, since only KalanGun > 0 passes the next check.
                    if (item.KalanGun < 0)
                        item.KalanGun = 0;

                    if (item.KalanGun > 0)
                    {
                        // The bound is strict. With a setting of 7, an invoice 6 days out is
                        // listed and one 7 days out is not. A setting of 1 or less lists nothing.
                        if (item.KalanGun < Ayar.VadeHatirlatGunSayisi)
                        {
                            // FaturaDuzenle runs once for each invoice that is listed. When it
                            // returns an invoice, Tutar is replaced by the sum of KdvliTutar over
                            // FaturaDetayList; otherwise the ToplamTutar read by the query stays.
                            var fatura = FaturaDuzenle(con, item.FaturaId);
                            if (fatura != null)
                            {
                                var total = fatura.FaturaDetayList.Sum(u => u.KdvliTutar);
                                item.Tutar = total;
                            }

                            liste.Add(item);
                        }
                    }
                }

                return liste;
            }
            catch (Exception x)
            {
                // On any error, including one thrown while reloading an invoice, the rows gathered
                // so far are discarded and an empty list is returned.
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<VadesiYaklasanFatura>();
            }
        }

        /// <summary>
        /// Builds account statement lines for one cari from its check activity between bas and bit.
        /// Lines labelled as received checks and check payments become credits (Alacak), and lines
        /// labelled as given checks become debits (Borc). Every line carries the same
        /// KasaHareketTipi.
        /// </summary>
        public static List<CariHareket> ListCekForEkstre(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                // Lines are appended in the order of the calls below, so the caller receives them
                // grouped by check category rather than sorted by Tarih.
                List<CariHareket> ekstre = new List<CariHareket>();

                // Checks received from this cari (TipId 1) in DurumId 1 or 4, dated by AlinanTarih
                // and posted as credits.
                var alinanPortfoy = VT.ListCekForTip(con, cariId, bas, bit, CekEkstreTip.AlinanPortfoy, subeId);
                foreach (var item in alinanPortfoy)
                {
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = item.AlinanTarih,
                        Tutar = item.Tutar,
                        Aciklama = item.Numara + " numaralı alınan çek",
                        Borc = 0,
                        Alacak = item.Tutar,
                        KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                    };
                    ekstre.Add(ch);
                }

                // Received checks whose CiroCariId is this cari, dated by CiroTarih. They are
                // labelled as given checks and posted as debits.
                var alinanCiroEdilen = VT.ListCekForTip(con, cariId, bas, bit, CekEkstreTip.AlinanCiroEdilen, subeId);
                foreach (var item in alinanCiroEdilen)
                {
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = item.CiroTarih,
                        Tutar = item.Tutar,
                        Aciklama = item.Numara + " numaralı verilen çek",
                        Borc = item.Tutar,
                        Alacak = 0,
                        KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                    };
                    ekstre.Add(ch);
                }

                // Checks received from this cari in DurumId 2, matched on CariId and dated by
                // CiroTarih rather than AlinanTarih, posted as credits.
                var alinanCiroEdilenForAlinan = VT.ListCekForTip(con, cariId, bas, bit, CekEkstreTip.AlinanCiroEdilenForAlinan, subeId);
                foreach (var item in alinanCiroEdilenForAlinan)
                {
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = item.CiroTarih,
                        Tutar = item.Tutar,
                        Aciklama = item.Numara + " numaralı alınan çek",
                        Borc = 0,
                        Alacak = item.Tutar,
                        KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                    };
                    ekstre.Add(ch);
                }

                // Checks with TipId 2 in DurumId 2 or 4 whose CiroCariId is this cari, dated by
                // CiroTarih and posted as debits.
                var verilenCiroEdilen = VT.ListCekForTip(con, cariId, bas, bit, CekEkstreTip.VerilenCiroEdilen, subeId);
                foreach (var item in verilenCiroEdilen)
                {
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = item.CiroTarih,
                        Tutar = item.Tutar,
                        Aciklama = item.Numara + " numaralı verilen çek",
                        Borc = item.Tutar,
                        Alacak = 0,
                        KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                    };
                    ekstre.Add(ch);
                }

                // Checks received from this cari in DurumId 2 with CiroCariId 0, dated by
                // AlinanTarih like the portfolio group.
                var alinanCiro = VT.ListCekForTip(con, cariId, bas, bit, CekEkstreTip.AlinanCiro, subeId);
                foreach (var item in alinanCiro)
                {
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = item.AlinanTarih,
                        Tutar = item.Tutar,
                        Aciklama = item.Numara + " numaralı alınan çek",
                        Borc = 0,
                        Alacak = item.Tutar,
                        KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                    };
                    ekstre.Add(ch);
                }

                // Payment rows on checks with TipId 2 and DurumId 4 whose CiroCariId is this cari.
                // They become credits only when the cari is of bank type.
                var cekOdemeleri = VT.ListCekForOdeme(con, cariId, bas, bit, subeId);
                foreach (var item in cekOdemeleri)
                {
                    // CariBilgi is called once per payment row with the same cariId. Its Tip
                    // decides whether any payment line is added, and with no payment rows it is
                    // never called.
                    var cari = VT.CariBilgi(con, cariId);
                    if (cari.Tip == (int)Enums.CariTip.Banka)
                    {
                        CariHareket ch = new CariHareket()
                        {
                            Tarih = item.Tarih,
                            Tutar = item.Tutar,
                            Aciklama = item.Numara + " numaralı çek ödemesi",
                            Borc = 0,
                            Alacak = item.Tutar,
                            KasaHareketTipi = (int)Enums.KasaHareketTipi.CekCekVerilenEkstredeGozukur
                        };
                        ekstre.Add(ch);
                    }
                }

                return ekstre;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CariHareket>();
            }
        }

        /// <summary>
        /// Lists payments of the branch whose OdemeTipiId equals bankaId, dated within the range
        /// and ordered by Tarih. The Tutar &gt; 0 filter leaves out zero and negative amounts in
        /// SQL.
        /// </summary>
        public static List<frOdeme> ListOdeme(SqlConnection con, DateTime bas, DateTime bit, int subeId, int bankaId)
        {

            try
            {
                string q = $@"select * from frOdeme o
                                where o.OdemeTipiId = {bankaId}
                                and o.Tarih between '{Lib.Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Lib.Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                                and o.SubeId = {subeId} and o.Tutar > 0 order by o.Tarih";

                var list = con.Query<frOdeme>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frOdeme>();
            }
        }

        /// <summary>
        /// Returns one row per payment entry, not per check: a check paid in three parts yields
        /// three rows with the same Numara. Only checks with TipId 2 and DurumId 4 whose CiroCariId
        /// is the given cari and whose SubeId matches are read.
        /// </summary>
        public static List<frCekOdeme> ListCekForOdeme(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                string q = $@"select co.Tarih, co.Tutar, c.Numara from frCekOdeme co
                                inner join frCek c on c.Id = co.CekId
                                where c.TipId = 2
                                and c.DurumId = 4
                                and co.Tarih between '{Lib.Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Lib.Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                                and c.CiroCariId = {cariId} and c.SubeId = {subeId}";

                var list = con.Query<frCekOdeme>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCekOdeme>();
            }
        }

        /// <summary>
        /// Lists payment entries of DurumId 4 checks whose BankaId is bankaId, within the date
        /// range. Unlike ListCekForOdeme it filters on neither TipId nor SubeId, so checks of every
        /// branch are included.
        /// </summary>
        public static List<CekOdenenForBanka> VerilenCekForBankaOdeme(SqlConnection con, int bankaId, DateTime bas, DateTime bit)
        {
            try
            {
                string q = $@"select c.Numara, co.Tutar, co.Tarih from frCekOdeme co
                                    inner join frCek c on c.Id = co.CekId
                                    where co.Tarih between '{Lib.Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Lib.Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                                    and c.DurumId = 4 and c.BankaId = {bankaId}";

                var list = con.Query<CekOdenenForBanka>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CekOdenenForBanka>();
            }
        }

        /// <summary>
        /// Builds a check query from a shared base plus one extra filter chosen by tip, then sorts
        /// the result by Numara. Depending on tip, the cariId argument is matched against CariId,
        /// CiroCariId or BankaId.
        /// </summary>
        public static List<frCek> ListCekForTip(SqlConnection con, int cariId, DateTime bas, DateTime bit, CekEkstreTip tip, int subeId)
        {
            try
            {
                // Durum turns DurumId into text, and every value other than 1, 2 or 3, NULL
                // included, is shown as Tahsil. Odenen totals all frCekOdeme rows of the check and
                // gives 0 when there are none. Names come from left joins on frCari, so a missing
                // cari, endorsee or bank becomes an empty string instead of dropping the check.
                string q = $@"select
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
                                where cek.Id > 0 and cek.SubeId = {subeId}";

                // A tip value that matches none of the branches below adds no filter, so the query
                // returns every check of the branch with no cari or date limit.
                if (tip == CekEkstreTip.AlinanPortfoy)
                {
                    q += $@" and cek.DurumId in (1,4)
                             and cek.TipId = 1
                             and cek.AlinanTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.CariId = {cariId} and cek.SubeId = {subeId}";
                }
                else if (tip == CekEkstreTip.AlinanCiro)
                {
                    q += $@" and cek.DurumId = 2
                             and cek.TipId = 1
                             and cek.AlinanTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.CariId = {cariId}
                             and cek.CiroCariId = 0 and cek.SubeId = {subeId}";
                }
                else if (tip == CekEkstreTip.AlinanCiroEdilen)
                {
                    q += $@" and cek.DurumId = 2
                             and cek.TipId = 1
                             and cek.CiroTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.CiroCariId = {cariId} and cek.SubeId = {subeId}";
                }
                else if (tip == CekEkstreTip.AlinanCiroEdilenForAlinan)
                {
                    q += $@" and cek.DurumId = 2
                             and cek.TipId = 1
                             and cek.CiroTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.CariId = {cariId} and cek.SubeId = {subeId}";
                }
                else if (tip == CekEkstreTip.VerilenCiroEdilen)
                {
                    q += $@" and cek.DurumId in(2,4)
                             and cek.TipId = 2
                             and cek.CiroTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.CiroCariId = {cariId} and cek.SubeId = {subeId}";
                }
                else if (tip == CekEkstreTip.VerilenOdenenCekForBanka)
                {
                    // Here cariId is compared with BankaId, so the caller passes a bank account's
                    // id. The checks are dated by CiroTarih.
                    q += $@" and cek.DurumId in(4)
                             and cek.TipId = 2
                             and cek.CiroTarih between '{Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss")}' and '{Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss")}' 
                             and cek.BankaId = {cariId} and cek.SubeId = {subeId}";
                }

                // The SQL has no ORDER BY, so the order comes only from this in-memory sort on
                // Numara.
                var list = con.Query<frCek>(q).ToList().OrderBy(u => u.Numara).ToList();
                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCek>();
            }
        }

        /// <summary>
        /// Active accounts with a non-empty Kod. Rows whose Kod is NULL are also left out, since
        /// NULL != '' is not true in SQL.
        /// </summary>
        public static List<frCari> TSCari(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frCari where Kod != '' and Aktif = 1";

                var list = con.Query<frCari>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Same as TSCari but without the Kod filter, so active accounts with an empty or NULL Kod
        /// are included.
        /// </summary>
        public static List<frCari> TSTumCari(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frCari where Aktif = 1";

                var list = con.Query<frCari>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Payments of the branch whose Gon flag is 0 or NULL. A row with any other Gon value is
        /// skipped.
        /// </summary>
        public static List<frOdeme> TSOdeme(SqlConnection con, int subeId)
        {
            try
            {
                string q = $@"select * from frOdeme where SubeId = {subeId} and (Gon = 0 or Gon IS NULL)";

                var list = con.Query<frOdeme>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frOdeme>();
            }
        }

        /// <summary>
        /// Cash movements of the branch with Gon 0 or NULL, under the same rule as TSOdeme.
        /// </summary>
        public static List<frKasaHareket> TSKasaHareket(SqlConnection con, int subeId)
        {
            try
            {
                string q = $@"select * from frKasaHareket where (Gon = 0 or Gon IS NULL) and SubeId = {subeId}";

                var list = con.Query<frKasaHareket>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frKasaHareket>();
            }
        }

        /// <summary>
        /// Bank movements of the branch with Gon 0 or NULL, under the same rule as TSOdeme.
        /// </summary>
        public static List<frBankaHareket> TSBankaHareket(SqlConnection con, int subeId)
        {
            try
            {
                string q = $@"select * from frBankaHareket where (Gon = 0 or Gon IS NULL) and SubeId = {subeId}";

                var list = con.Query<frBankaHareket>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frBankaHareket>();
            }
        }

        /// <summary>
        /// Active products with a non-empty UrunKodu. NULL codes are excluded as well.
        /// </summary>
        public static List<frUrun> TSUrun(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frUrun where Aktif = 1 and UrunKodu != ''";

                var list = con.Query<frUrun>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Active products regardless of UrunKodu.
        /// </summary>
        public static List<frUrun> TSTumUrun(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frUrun where Aktif = 1";

                var list = con.Query<frUrun>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frUrun>();
            }
        }

        /// <summary>
        /// Finds the account whose WebSifre equals pass, which is sent as a Dapper parameter. A
        /// null pass matches nothing, because NULL = NULL is not true in SQL. Returns null when no
        /// row matches or the query fails. When several rows match it returns the first, in no
        /// defined order.
        /// </summary>
        public static frCari CariBulForWebSifre(SqlConnection con, string pass)
        {
            try
            {
                string q = $@"select * from frCari where WebSifre = @pass and WebSifre IS NOT NULL";

                var cari = con.Query<frCari>(q, new { pass }).FirstOrDefault();

                return cari;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Collects accounts by calling ListCari once for each true flag, in the fixed order
        /// tedarikci, perakende, bayi, banka, sube, personel. With all flags false the list is
        /// empty. Every call receives aktif as 1 or 0 and bakiyeli unchanged. An account returned
        /// by more than one call is not merged.
        /// </summary>
        public static List<frCari> ListCariForTip(SqlConnection con, bool tedarikci, bool perakende, bool bayi, bool banka, bool sube, bool personel, bool bakiyeli, bool aktif)
        {
            try
            {
                List<frCari> list = new List<frCari>();

                if (tedarikci)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Tedarikci, aktif ? 1 : 0, bakiyeli));

                if (perakende)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Perakende, aktif ? 1 : 0, bakiyeli));

                if (bayi)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Bayi, aktif ? 1 : 0, bakiyeli));

                if (banka)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Banka, aktif ? 1 : 0, bakiyeli));

                if (sube)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Sube, aktif ? 1 : 0, bakiyeli));

                if (personel)
                    list.AddRange(ListCari(con, (int)Enums.CariTip.Personel, aktif ? 1 : 0, bakiyeli));


                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Returns a single row whose AA holds the summed AcilisAlacak and AB the summed AcilisBorc
        /// of all Tip 5 accounts with the given SubeKodu, counting only frAcilisBakiye rows of
        /// subeId. An aggregate without GROUP BY always yields one row, and the outer isnull makes
        /// both totals 0 when no account matches.
        /// </summary>
        public static List<frCari> BankaAcilisBakiyeTpl(SqlConnection con, int subeId, string subeKodu)
        {
            try
            {
                string q = $@"select isnull((sum(T.AA)),0) as AA, isnull((sum(T.AB)),0) as AB from 
                                    (select
                                    isnull(((select isnull((sum(AcilisBorc)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {subeId})),0) as AB,
                                    isnull(((select isnull((sum(AcilisAlacak)),0) from frAcilisBakiye where CariId = c.Id and SubeId = {subeId})),0) as AA
                                    from frCari c
                                    where c.Tip = 5 and c.SubeKodu = @subeKodu
                                    ) as T";

                var list = con.Query<frCari>(q, new { subeKodu }).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Returns the first active Tip 5 account flagged MaasHesabi = 1 for the SubeKodu. It
        /// returns null when none exists or the query fails.
        /// </summary>
        public static frCari MaasBanka(SqlConnection con, string subeKodu)
        {
            try
            {
                string q = $@"select * from frCari where Tip = 5 and Aktif = 1 and MaasHesabi = 1 and SubeKodu = @subeKodu";

                frCari cari = con.Query<frCari>(q, new { subeKodu }).FirstOrDefault();

                return cari;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Accounts with Aktif = 0 only. Rows with a NULL Aktif appear neither here nor in the
        /// Aktif = 1 lists.
        /// </summary>
        public static List<frCari> ListPasifCari(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frCari where Aktif = 0";

                var list = con.Query<frCari>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Reads the frListCari row for the account in the branch. It returns the first match, or
        /// null when none exists or on error.
        /// </summary>
        public static frListCari CariForBakiye(SqlConnection con, int cariId, int subeId)
        {
            try
            {
                string q = $@"select * from frListCari where CariId = {cariId} and SubeId = {subeId}";

                frListCari cari = con.Query<frListCari>(q).FirstOrDefault();

                return cari;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }

        /// <summary>
        /// Every frCari row, active or not, with no branch filter.
        /// </summary>
        public static List<frCari> ListCari(SqlConnection con)
        {
            try
            {
                string q = $@"select * from frCari";

                var list = con.Query<frCari>(q).ToList();

                return list;
            }
            catch (Exception x)
            {
                Log.Yzdb(con, x, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frCari>();
            }
        }

    }
}
