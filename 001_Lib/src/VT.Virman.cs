/*
 * Builds lists of bank transfer and bank expense movements from frBankaHareket over a date range,
 * for branch screens and cash-style reports. Each method formats a SQL query, runs it through
 * Dapper's Query<T> on the caller's open SqlConnection, and either returns the rows as they are or
 * maps them into KasaModel entries. VirmanHareketleri adds to the branch's own transfers the
 * incoming transfers from other branches, when Modul.Sube is set, and then personnel bank
 * payments. The code reads shared state from Ayar.Subem (the current branch's Id and Kod). Every
 * method logs any exception through Log.Yzdb and returns an empty list, so callers get no rows on
 * failure rather than an exception.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns non-expense transfers (Masraf = 0) into cari cariId that other branches entered,
        /// because the branch filter is SubeId != subeId. It keeps only rows whose target cari
        /// carries the current branch's code and whose source cari does not. Example: with subeId
        /// 3, cariId 12 and current Kod "A", a row with SubeId 5, HedefId 12, target SubeKodu "A"
        /// and source SubeKodu "B" is returned, while the same row with SubeId 3 is not.
        /// </summary>
        public static List<frBankaHareket> CariVirmanHareketleriGelen(SqlConnection con, DateTime bas, DateTime bit, int cariId,int subeId)
        {
            try
            {
                // Both bounds go through the Tarih helpers before formatting; the format string
                // keeps whole seconds only, so any fraction of a second is dropped from the
                // bounds.
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                // The outer select over the derived table T is needed because SQL Server does not
                // allow a select-list alias such as HedefBankaKodu in the WHERE clause of the same
                // query level. The isnull wrappers turn a missing frCari row into '' or 0 instead
                // of NULL.
                string sqlQuery = string.Format(
                    @"select T.Id, T.Tutar, T.Aciklama, 
                            T.SubeId, T.KaynakId, T.HedefId, T.Tarih, T.Masraf, 
                            T.Kaynak, T.Hedef, T.KaynakCariTip, T.HedefCariTip, 
                            T.KaynakBankaKodu, T.HedefBankaKodu from (
                                    select b.Id, b.Tutar, b.Aciklama, b.SubeId, b.KaynakId, b.HedefId, b.Tarih, b.Masraf,
                                        isnull(((select Ad from frCari where Id = b.KaynakId)),'') as Kaynak,
                                        isnull(((select Ad from frCari where Id = b.HedefId)),'') as Hedef,
                                        isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                        isnull(((select Tip from frCari where Id = b.HedefId)),0) as HedefCariTip,
										isnull(((select SubeKodu from frCari where Id = b.KaynakId)),'') as KaynakBankaKodu,
										isnull(((select SubeKodu from frCari where Id = b.HedefId)),'') as HedefBankaKodu
                                        from frBankaHareket b where b.Masraf = 0 and b.SubeId != {0} and b.HedefId = {1}
                                        and b.Tarih between '{2}' and '{3}'
										) as T
										where T.HedefBankaKodu = @Kod and T.KaynakBankaKodu != @Kod",
                    subeId, cariId,
                    bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));
                // Dapper maps columns to frBankaHareket properties by name, so the aliases Kaynak,
                // Hedef, KaynakCariTip and the rest must match property names. Kod is never sent
                // as null, because in SQL a comparison with NULL matches no row.
                var list = con.Query<frBankaHareket>(sqlQuery, new { Kod = Ayar.Subem.Kod ?? "" }).ToList();
                return list;
            }
            catch (Exception ex)
            {
                // The log call records the declaring type and method names. The empty list that
                // follows makes a failed query look the same to the caller as a range with no
                // rows.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                return new List<frBankaHareket>();
            }
        }
        /// <summary>
        /// Returns transfers between the current branch and the branch with id subeId, in one
        /// direction chosen by gelen. Only the SubeId filter and the two code parameters differ
        /// between the directions; the query text is the same for both.
        /// </summary>
        public static List<frBankaHareket> CariVirmanHareketleriGG(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId,bool gelen)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                bit = Tarih.GunSonu(bit);
                // The code of the other branch comes from the cari with Id subeId. In both
                // directions it is compared against the source or target SubeKodu of the rows.
                frCari cari = CariBilgi(con, subeId);
                string q = "";
                string q2 = "";
                string hedefKod = "";
                string kaynakKod = "";
                // Example with gelen true and subeId 4: rows need SubeId 4, a target cari with the
                // current branch's code, and a source cari with the code of cari 4.
                if (gelen)
                {
                    q = string.Format(" b.SubeId = {0} ", subeId);
                 q2 = "where T.HedefBankaKodu = @HedefKod and T.KaynakBankaKodu = @KaynakKod";
                    hedefKod = Ayar.Subem.Kod;
                    kaynakKod = cari.Kod;
                }
                else{
                    // When gelen is false the SubeId filter takes cariId instead of subeId, and
                    // the two codes swap places, so rows run from the current branch's code to the
                    // other branch's code.
                    q = string.Format(" b.SubeId = {0} ", cariId);
                     q2 = "where T.HedefBankaKodu = @HedefKod and T.KaynakBankaKodu = @KaynakKod";
                    hedefKod = cari.Kod;
                    kaynakKod = Ayar.Subem.Kod;

                }
                // Placeholder {0} takes the SubeId condition and {3} the code filter on T. The
                // filter sits outside the derived table for the same alias reason as in
                // CariVirmanHareketleriGelen.
                string sqlQuery = string.Format(
                    @"select T.Id, T.Tutar, T.Aciklama, 
                            T.SubeId, T.KaynakId, T.HedefId, T.Tarih, T.Masraf, 
                            T.Kaynak, T.Hedef, T.KaynakCariTip, T.HedefCariTip, 
                            T.KaynakBankaKodu, T.HedefBankaKodu from (
                                    select b.Id, b.Tutar, b.Aciklama, b.SubeId, b.KaynakId, b.HedefId, b.Tarih, b.Masraf,
                                        isnull(((select Ad from frCari where Id = b.KaynakId)),'') as Kaynak,
                                        isnull(((select Ad from frCari where Id = b.HedefId)),'') as Hedef,
                                        isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                        isnull(((select Tip from frCari where Id = b.HedefId)),0) as HedefCariTip,
										isnull(((select SubeKodu from frCari where Id = b.KaynakId)),'') as KaynakBankaKodu,
										isnull(((select SubeKodu from frCari where Id = b.HedefId)),'') as HedefBankaKodu
                                        from frBankaHareket b where b.Masraf = 0 and {0}
                                        and b.Tarih between '{1}' and '{2}'
										) as T
										{3}",
                    q,
                    bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"),
                    q2);
                // Null codes become '' so the parameters are never NULL, which in SQL would make
                // the equality filters match nothing.
                var list = con.Query<frBankaHareket>(sqlQuery, new { HedefKod = hedefKod ?? "", KaynakKod = kaynakKod ?? "" }).ToList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                return new List<frBankaHareket>();
            }
        }
        /// <summary>
        /// Lists bank expense rows (Masraf = 1) that branch subeId entered in the range, each
        /// mapped to an outgoing KasaModel. Hedef is looked up in frMasrafTipi by HedefId rather
        /// than in frCari, so it holds the expense type's name.
        /// </summary>
        public static List<KasaModel> BankaMasraflari(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                List<KasaModel> masraflar = new List<KasaModel>();
                // The query returns the literal 98 as HedefCariTip for every row, and the mapping
                // below copies that value into the model.
                string sqlQuery = string.Format(
                    @"select b.*,
                                        isnull(((select Ad from frCari where Id = b.KaynakId)),'') as Kaynak,
                                        isnull(((select MasrafTipi from frMasrafTipi where Id = b.HedefId)),'') as Hedef,
                                        isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                        98 as HedefCariTip
                                        from frBankaHareket b where b.Masraf = 1 and b.SubeId = {0}
                                        and b.Tarih between '{1}' and '{2}'",
                    subeId,
                    bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));
                // No parameter object is passed, because every value in this query is formatted
                // into the text.
                var list = con.Query<frBankaHareket>(sqlQuery).ToList();
                foreach (var i in list)
                {
                    // Each expense becomes an entry with IsGiris false and GelirGider "Gider", and
                    // SafDeger equals Tutar. Cari holds the source bank's name and Hedef holds the
                    // expense type's name.
                    KasaModel ks = new KasaModel()
                    {
                        Aciklama = i.Aciklama,
                        FisTipiId = 98,
                        IsGiris = false,
                        OdemeTipiId = 0,
                        KasaHareketId = 0,
                        Tutar = i.Tutar,
                        KaynakId = i.KaynakId,
                        Hedef = i.Hedef,
                        Cari = i.Kaynak,
                        Tarih = i.Tarih,
                        GelirGider = "Gider",
                        SafDeger = i.Tutar,
                        Tip = "Banka Masraf",
                        Id = i.Id,
                        KaynakCariTip = i.KaynakCariTip,
                        HedefCariTip = i.HedefCariTip,
                    };
                    masraflar.Add(ks);
                }

                return masraflar;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                return new List<KasaModel>();
            }
        }
        /// <summary>
        /// Collects every movement of branch subeId in the range as KasaModel rows: its own
        /// transfers first, then other branches' transfers into this branch's bank code, then
        /// personnel bank payments. The result keeps that order.
        /// </summary>
        public static List<KasaModel> VirmanHareketleri(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                bas = Tarih.GunBasi(bas);
                List<KasaModel> hareketler = new List<KasaModel>();
                // This query fetches the transfers that branch subeId entered itself. Unlike the
                // other queries, it does not read the cari codes.
                string sqlQuery = string.Format(
                    @"select b.*,
                                        isnull(((select Ad from frCari where Id = b.KaynakId)),'') as Kaynak,
                                        isnull(((select Ad from frCari where Id = b.HedefId)),'') as Hedef,
                                        isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                        isnull(((select Tip from frCari where Id = b.HedefId)),0) as HedefCariTip
                                        from frBankaHareket b where b.Masraf = 0 and b.SubeId = {0}
                                        and b.Tarih between '{1}' and '{2}'",
                    subeId,
                    bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));
                var list = con.Query<frBankaHareket>(sqlQuery).ToList();

                // For each transfer, a bank-type side is resolved to the branch that owns the
                // bank. The code loads the bank cari, takes its SubeKodu, and loads the cari with
                // that code; its Id is kept only if its Tip is Sube, and any other case leaves 0.
                // This can cost up to four extra queries per row.
                foreach (var i in list)
                {
                    int hedefsubeId = 0;
                    int kaynaksubeId = 0;
                    // The target side is resolved only when the target is a Banka-type cari. An
                    // empty SubeKodu skips the lookup by code.
                    if (i.HedefCariTip == (int)Enums.CariTip.Banka)
                    {
                        frCari hedefBanka = CariBilgi(con, i.HedefId);
                        if (hedefBanka != null)
                        {
                            if (hedefBanka.SubeKodu != "")
                            {
                                var hedefSube = CariBilgiForKod(con, hedefBanka.SubeKodu);
                                if (hedefSube != null)
                                {
                                    if (hedefSube.Tip == (int)Enums.CariTip.Sube)
                                    {
                                        hedefsubeId = hedefSube.Id;
                                    }
                                }
                            }
                        }
                    }
                    // The source side follows the same steps and fills KaynakBankaSubeId.
                    if (i.KaynakCariTip == (int)Enums.CariTip.Banka)
                    {
                        frCari kaynakBanka = CariBilgi(con, i.KaynakId);
                        if (kaynakBanka != null)
                        {
                            if (kaynakBanka.SubeKodu != "")
                            {
                                var kaynakSube = CariBilgiForKod(con, kaynakBanka.SubeKodu);
                                if (kaynakSube != null)
                                {
                                    if (kaynakSube.Tip == (int)Enums.CariTip.Sube)
                                    {
                                        kaynaksubeId = kaynakSube.Id;
                                    }
                                }
                            }
                        }
                    }
                    // Transfer rows are always entries (IsGiris true) with FisTipiId 99. Their
                    // IslemTuru starts as "Virman" and is narrowed on the next lines.
                    KasaModel ks = new KasaModel()
                    {
                        Aciklama = i.Aciklama,
                        FisTipiId = 99,
                        IsGiris = true,
                        OdemeTipiId = 0,
                        KasaHareketId = 0,
                        Tutar = i.Tutar,
                        KaynakId = i.KaynakId,
                        Hedef = i.Hedef,
                        Cari = i.Kaynak,
                        Tarih = i.Tarih,
                        GelirGider = "Virman",
                        SafDeger = i.Tutar,
                        Tip = "Virman",
                        Id = i.Id,
                        KaynakCariTip = i.KaynakCariTip,
                        HedefCariTip = i.HedefCariTip,
                        IslemTuru = "Virman",
                        HedefBankaSubeId = hedefsubeId,
                        KaynakBankaSubeId = kaynaksubeId
                    };
                    // A bank target gives "Girdi" and a bank source gives "Çıktı". When both sides
                    // are banks the second assignment runs last, so the row ends as "Çıktı".
                    if (i.HedefCariTip == (int)Enums.CariTip.Banka) ks.IslemTuru = "Girdi";
                    if (i.KaynakCariTip == (int)Enums.CariTip.Banka) ks.IslemTuru = "Çıktı";
                    hareketler.Add(ks);
                }


                // Incoming transfers from other branches are added only when Modul.Sube is set.
                if (Modul.Sube)
                {
                    // The filters match CariVirmanHareketleriGelen without the HedefId condition.
                    // The SubeId exclusion here uses Ayar.Subem.Id, not the subeId argument.
                    sqlQuery = string.Format(
                        @"select T.Id, T.Tutar, T.Aciklama, 
                            T.SubeId, T.KaynakId, T.HedefId, T.Tarih, T.Masraf, 
                            T.Kaynak, T.Hedef, T.KaynakCariTip, T.HedefCariTip, 
                            T.KaynakBankaKodu, T.HedefBankaKodu from (
                                    select b.Id, b.Tutar, b.Aciklama, b.SubeId, b.KaynakId, b.HedefId, b.Tarih, b.Masraf,
                                        isnull(((select Ad from frCari where Id = b.KaynakId)),'') as Kaynak,
                                        isnull(((select Ad from frCari where Id = b.HedefId)),'') as Hedef,
                                        isnull(((select Tip from frCari where Id = b.KaynakId)),0) as KaynakCariTip,
                                        isnull(((select Tip from frCari where Id = b.HedefId)),0) as HedefCariTip,
										isnull(((select SubeKodu from frCari where Id = b.KaynakId)),'') as KaynakBankaKodu,
										isnull(((select SubeKodu from frCari where Id = b.HedefId)),'') as HedefBankaKodu
                                        from frBankaHareket b where b.Masraf = 0 and b.SubeId != {0}
                                        and b.Tarih between '{1}' and '{2}'
										) as T
										where T.HedefBankaKodu = @Kod and T.KaynakBankaKodu != @Kod",
                        Ayar.Subem.Id,
                        bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));
                    // The list variable is reused, so the first query's rows are no longer
                    // reachable through it. They are already copied into hareketler.
                    list = con.Query<frBankaHareket>(sqlQuery, new { Kod = Ayar.Subem.Kod ?? "" }).ToList();
                    // These rows pass through the same branch resolution and IslemTuru rules as
                    // the branch's own transfers.
                    foreach (var i in list)
                    {
                        int hedefsubeId = 0;
                        int kaynaksubeId = 0;
                        if (i.HedefCariTip == (int)Enums.CariTip.Banka)
                        {
                            frCari hedefBanka = CariBilgi(con, i.HedefId);
                            if (hedefBanka != null)
                            {
                                if (hedefBanka.SubeKodu != "")
                                {
                                    var hedefSube = CariBilgiForKod(con, hedefBanka.SubeKodu);
                                    if (hedefSube != null)
                                    {
                                        if (hedefSube.Tip == (int)Enums.CariTip.Sube)
                                        {
                                            hedefsubeId = hedefSube.Id;
                                        }
                                    }
                                }
                            }
                        }
                        if (i.KaynakCariTip == (int)Enums.CariTip.Banka)
                        {
                            frCari kaynakBanka = CariBilgi(con, i.KaynakId);
                            if (kaynakBanka != null)
                            {
                                if (kaynakBanka.SubeKodu != "")
                                {
                                    var kaynakSube = CariBilgiForKod(con, kaynakBanka.SubeKodu);
                                    if (kaynakSube != null)
                                    {
                                        if (kaynakSube.Tip == (int)Enums.CariTip.Sube)
                                        {
                                            kaynaksubeId = kaynakSube.Id;
                                        }
                                    }
                                }
                            }
                        }
                        KasaModel ks = new KasaModel()
                        {
                            Aciklama = i.Aciklama,
                            FisTipiId = 99,
                            IsGiris = true,
                            OdemeTipiId = 0,
                            KasaHareketId = 0,
                            Tutar = i.Tutar,
                            KaynakId = i.KaynakId,
                            Hedef = i.Hedef,
                            Cari = i.Kaynak,
                            Tarih = i.Tarih,
                            GelirGider = "Virman",
                            SafDeger = i.Tutar,
                            Tip = "Virman",
                            Id = i.Id,
                            KaynakCariTip = i.KaynakCariTip,
                            HedefCariTip = i.HedefCariTip,
                            IslemTuru = "Virman",
                            HedefBankaSubeId = hedefsubeId,
                            KaynakBankaSubeId = kaynaksubeId
                        };
                        if (i.HedefCariTip == (int)Enums.CariTip.Banka) ks.IslemTuru = "Girdi";
                        if (i.KaynakCariTip == (int)Enums.CariTip.Banka) ks.IslemTuru = "Çıktı";
                        hareketler.Add(ks);
                    }
                }

                // MaasHesap serves only as a gate: when MaasBanka returns null for the current
                // branch code, no personnel payments are added.
                var MaasHesap = MaasBanka(con, Ayar.Subem.Kod);
                if (MaasHesap != null)
                {
                    // The personnel payment records are read for the same bas and bit range.
                    var hakedisler = ListPersonelHakedis(con, bas, bit, 0);
                    foreach(var i in hakedisler)
                    {
                        // Only records paid in part by bank with a bank set are used. A record is
                        // skipped when the personnel cari or the bank cari cannot be loaded.
                        if (i.BankaOdeme > 0 && i.BankaId > 0)
                        {
                            var CariPersonel = CariBilgi(con, i.CariId);
                            if (CariPersonel != null)
                            {
                                var bankam = CariBilgi(con, i.BankaId);
                                if (bankam != null)
                                {
                                    // Example: BankaOdeme 1500 from bank cari 7 gives Tutar 1500,
                                    // SafDeger 1500 and KaynakId 7. Cari holds the bank name,
                                    // Hedef the personnel name, and the row is an outgoing "Çıktı"
                                    // from Banka to Personel.
                                    KasaModel ks = new KasaModel()
                                    {
                                        Aciklama = "Personel Ödemesi -"+bankam.Ad,
                                        FisTipiId = 99,
                                        IsGiris = false,
                                        OdemeTipiId = 0,
                                        KasaHareketId = 0,
                                        Tutar = i.BankaOdeme,
                                        KaynakId = bankam.Id,
                                        Hedef = CariPersonel.Ad,
                                        Cari = bankam.Ad,
                                        Tarih = i.Tarih,
                                        GelirGider = "Gider",
                                        SafDeger = i.BankaOdeme,
                                        Tip = "Gider",
                                        Id = i.Id,
                                        KaynakCariTip = (int)Enums.CariTip.Banka,
                                        HedefCariTip = (int)Enums.CariTip.Personel,
                                        IslemTuru = "Çıktı",
                                        
                                    };
                                    hareketler.Add(ks);
                                }
                            }
                        }
                    }
                }
                // Because of the order of the three steps, callers receive own transfers, then
                // incoming transfers, then payroll rows.
                return hareketler;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the per-row lookups, discards all
                // rows collected so far and returns an empty list.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
                    MethodBase.GetCurrentMethod().Name);
                return new List<KasaModel>();
            }
        }
    }
}
