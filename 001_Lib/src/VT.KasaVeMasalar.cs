/*
 * Reads cash, shipment and restaurant-table data from SQL Server through Dapper and shapes it into
 * model lists for display. Each public static method either builds SQL text or calls a stored
 * procedure on the caller's open SqlConnection. On any exception it logs through Lib.Log.Yzdb and
 * returns an empty list, so a caller sees failure and "no rows" the same way. KasaHareketleri
 * merges stored cash lines with lines it builds itself, then labels every line by its FisTipiId.
 * The table methods read the static settings Ayar.SubeId and Ayar.KuverYuzde and the Modul
 * switches; Masalar also deletes duplicate receipts and tables and writes table changes back.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Lib;
using RestSharp;

using System.Reflection;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Newtonsoft;
using Newtonsoft.Json.Serialization;

namespace Lib
{
    public partial class VT
    {

        /// <summary>
        /// Builds the cash ledger of branch subeId between bas and bit. cariId 0 means every
        /// account; cariId above 0 narrows the stored lines to that account's types 2, 3 and 8. The
        /// steps run in order: stored lines, incoming lines from other branches, staff payments,
        /// the previous-day carryover, then one labelling pass over all of them. Lines built here,
        /// not read from the table, have KasaHareketId 0.
        /// </summary>
        public static List<KasaModel> KasaHareketleri(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId)
        {
            try
            {
                // Only bas goes through Tarih.GunBasi; bit is used as passed, so the caller
                // decides how far into the last day the range reaches.
                bas = Tarih.GunBasi(bas);
                // gunluk keeps the normalised start, because bas is moved back a day further down
                // and the carryover line must still carry this date.
                DateTime gunluk = bas;
                List<KasaModel> list = new List<KasaModel>();
                // Dates go into the SQL as yyyy-MM-dd HH:mm:ss text, and between includes both
                // ends.
                string sorgu = string.Format(@"select Id as KasaHareketId, * from frKasaHareket
                                    where Tarih between '{0}' and '{1}'
                                    and SubeId = {2} ", bas.ToString("yyyy-MM-dd HH:mm:ss"),
                   bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId);

                if (cariId > 0)
                {
                    sorgu += string.Format(" and KaynakId = {0} and FisTipiId in (2,3,8)", cariId);
                }

                // The query result replaces the empty list created above; the lines built below
                // are appended to it.
                list = con.Query<KasaModel>(sorgu).ToList();


                // Incoming branch lines are added only when cariId is 0 or when the chosen
                // account's Tip is CariTip.Sube. An account id with no row leaves sorguYap false.
                bool sorguYap = false;
                if (cariId > 0)
                {
                    var secilenCari = CariBilgi(con, cariId);
                    if (secilenCari != null)
                    {
                        if (secilenCari.Tip == (int)Enums.CariTip.Sube) //plasıyer
                        {
                            sorguYap = true;
                        }
                    }
                }

                if (cariId == 0)
                {
                    sorguYap = true;
                }

                if (sorguYap)
                {
                    // With the Sube module off, no branch lines are added, whatever sorguYap says.
                    if (Modul.Sube)
                    {
                        string gelenSube = string.Format(@"select Id as KasaHareketId, * from frKasaHareket
                                    where Tarih between '{0}' and '{1}'
                                    and SubeId = {2} and FisTipiId = 2 and KaynakId = {3} and IsGiris = 0", bas.ToString("yyyy-MM-dd HH:mm:ss"),
                        bit.ToString("yyyy-MM-dd HH:mm:ss"), cariId, subeId);
                        // For all accounts, this picks type-2 outgoing lines that other branches
                        // recorded (SubeId differs) with this branch as KaynakId.
                        if (cariId == 0)
                        {
                            gelenSube = string.Format(@"select Id as KasaHareketId, * from frKasaHareket
                                    where Tarih between '{0}' and '{1}'
                                    and SubeId != {2} and FisTipiId = 2 and KaynakId = {3} and IsGiris = 0", bas.ToString("yyyy-MM-dd HH:mm:ss"),
                        bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId, subeId);
                        }


                        List<KasaModel> subCari = con.Query<KasaModel>(gelenSube).ToList();

                        // Each picked outgoing line becomes an incoming type-11 line here, keeping
                        // amount, date, KaynakId and the sender's SubeId. For example, a 500
                        // outgoing line from branch 3 is added as a 500 "Girdi" line named after
                        // branch 3.
                        foreach (var item in subCari)
                        {
                            // The branch name is read through CariBilgi using the branch id. A
                            // branch with no account row leaves the name empty.
                            string aciklama = CariBilgi(con, item.SubeId)?.Ad + " ŞUBEDEN";
                            // The source line's own description is added in parentheses unless it
                            // is the empty string.
                            if (item.Aciklama != "")
                            {
                                aciklama = aciklama + " (" + item.Aciklama + ")";
                            }


                            KasaModel kasaHareket = new KasaModel()
                            {
                                Aciklama = aciklama,
                                FisTipiId = 11,
                                IsGiris = true,
                                OdemeTipiId = 0,
                                KasaHareketId = 0,
                                Tutar = item.Tutar,
                                KaynakId = item.KaynakId,
                                Tarih = item.Tarih,
                                IslemTuru = "Girdi",
                                SubeId = item.SubeId
                            };
                            list.Add(kasaHareket);
                        }
                    }
                }

                // Staff entitlements for the same range and account become outgoing type-3 lines.
                // Only entries with a positive Odeme whose account row exists are added; a zero or
                // negative Odeme adds nothing.
                var personelHakedis = ListPersonelHakedis(con, bas, bit, cariId);

                foreach (var hakedis in personelHakedis)
                {
                    if (hakedis.Odeme > 0)
                    {
                        var plasiyer = CariBilgi(con, hakedis.CariId);
                        if (plasiyer != null)
                        {
                            KasaModel odemeSatiri = new KasaModel()
                            {
                                Aciklama = plasiyer.Ad + " Personel Ödemesi",
                                FisTipiId = 3,
                                IsGiris = false,
                                OdemeTipiId = 0,
                                KasaHareketId = 0,
                                Tutar = hakedis.Odeme,
                                KaynakId = hakedis.CariId,
                                Tarih = hakedis.Tarih,
                                IslemTuru = "Çıktı"
                            };
                            list.Add(odemeSatiri);
                        }
                    }
                }


                // Both ends move back one day, so for a one-day range the next query reads the
                // previous day. For a longer range the shifted range overlaps the original one.
                bas = bas.AddDays(-1);
                bit = bit.AddDays(-1);
                sorgu = string.Format(@"select Id as KasaHareketId, * from frKasaHareket
                                    where Tarih between '{0}' and '{1}'
                                    and SubeId = {2} ", bas.ToString("yyyy-MM-dd HH:mm:ss"),
                 bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId);

                if (cariId > 0)
                {
                    sorgu += string.Format(" and KaynakId = {0} and FisTipiId = 2", cariId);
                }

                // The carryover is the sum of Tutar over type-5 lines in the shifted range. The
                // type filter is applied in memory after all the rows are loaded.
                decimal devir = con.Query<KasaModel>(sorgu).Where(u => u.FisTipiId == 5).Sum(u => u.Tutar);


                // Only a positive total adds the incoming type-4 line, dated at gunluk with
                // KaynakId 0. A total of 0 or less adds no line.
                if (devir > 0)
                {
                    KasaModel devirSatiri = new KasaModel()
                    {
                        Aciklama = "Dünden Tezgah Devir",
                        FisTipiId = 4,
                        IsGiris = true,
                        OdemeTipiId = 0,
                        KasaHareketId = 0,
                        Tutar = devir,
                        KaynakId = 0,
                        Tarih = gunluk,
                        IslemTuru = "Girdi"
                    };
                    list.Add(devirSatiri);
                }

                // Labelling runs over stored and built lines alike. Each FisTipiId branch sets the
                // source name (Cari), the target name (Hedef), IslemTuru and HedefTipi. Types with
                // no branch, such as 4 and 5, keep empty Cari and Hedef. Types 7, 9, 10 and 11 are
                // labelled only when their module flag is on.
                foreach (var item in list)
                {
                    // GelirGider depends on IsGiris alone, whatever the line type.
                    item.GelirGider = item.IsGiris ? "Gelir" : "Gider";
                    // Precedence: type 8 is always "Banka", then OdemeTipiId 0 means "Nakit", as
                    // does type 7, whose OdemeTipiId holds the sales rep's account and not a
                    // payment type; otherwise the payment type name is looked up (empty when that
                    // account is gone). Type 10 is forced to "Banka" on the next line.
                    item.Tip = item.FisTipiId == 8 ? "Banka" : item.OdemeTipiId == 0 || item.FisTipiId == 7 ? "Nakit" : OdemeTipiBilgi(con, item.OdemeTipiId)?.OdemeTipi;
                    if (item.FisTipiId == 10) item.Tip = "Banka";


                    // These start empty, but a lookup below whose row is missing turns them to
                    // null through the ?. operator.
                    string hedef = "";
                    string cari = "";

                    // For expense lines KaynakId is an expense-type id, not an account id, so it
                    // is looked up with MasrafTipiBilgi.
                    if (item.FisTipiId == 1) //masraf
                    {
                        cari = "KASA";
                        hedef = MasrafTipiBilgi(con, item.KaynakId)?.MasrafTipi;
                        item.IslemTuru = "Çıktı";
                        item.HedefTipi = "Masraf";
                    }

                    // Direction picks the sides: an incoming line runs from the account to KASA,
                    // an outgoing one from KASA to the account. When the account row is missing,
                    // both names stay empty, yet HedefTipi and IslemTuru are still set.
                    if (item.FisTipiId == 2) //tahsilat/ödeme
                    {
                        var target = CariBilgi(con, item.KaynakId);
                        if (target != null)
                        {
                            cari = item.IsGiris ? target.Ad : "KASA";
                            hedef = item.IsGiris ? "KASA" : target.Ad;
                            // On an incoming line, a positive OdemeTipiId is read as a second
                            // account id, and that account replaces KASA as the target when its
                            // row exists.
                            if (item.OdemeTipiId > 0) //kasa virman
                            {
                                if (item.IsGiris)
                                {
                                    var virmanKasa = CariBilgi(con, item.OdemeTipiId);
                                    if (virmanKasa != null)
                                    {
                                        hedef = virmanKasa.Ad;
                                    }
                                }
                            }
                        }
                        item.HedefTipi = "Cari";
                        item.IslemTuru = item.IsGiris ? "Girdi" : "Çıktı";
                    }
                    // These include the staff payment lines built above, whose KaynakId is the
                    // entitlement's account.
                    if (item.FisTipiId == 3) //personel kasa çıktı
                    {
                        cari = "KASA";
                        // Here and in the type 7, 8, 10 and 11 branches, a missing cari leaves
                        // the name empty and the line is kept.
                        hedef = CariBilgi(con, item.KaynakId)?.Ad;
                        item.IslemTuru = "Çıktı";
                        item.HedefTipi = "Personel";
                    }
                    // Type 6 uses the fixed label "Genel" on the side that is not KASA.
                    if (item.FisTipiId == 6) //tezgah- Genel masraf
                    {
                        cari = item.IsGiris ? "Genel" : "KASA";
                        hedef = item.IsGiris ? "KASA" : "Genel";
                        item.IslemTuru = item.IsGiris ? "Girdi" : "Çıktı";
                        item.HedefTipi = "Genel";
                    }
                    // Without the Sevkiyat module, a type-7 line keeps empty names and whatever
                    // IslemTuru it already had.
                    if (item.FisTipiId == 7 && Modul.Sevkiyat) //kasa Plasiyer
                    {
                        cari = "Plasiyer";
                        hedef = CariBilgi(con, item.OdemeTipiId)?.Ad;
                        item.IslemTuru = item.IsGiris ? "Girdi" : "Çıktı";
                        item.HedefTipi = "Plasiyer";
                    }
                    if (item.FisTipiId == 8) //Banka
                    {
                        // The same account is looked up twice, once for each side, depending on
                        // direction.
                        cari = item.IsGiris ? CariBilgi(con, item.KaynakId)?.Ad : "KASA";
                        hedef = item.IsGiris ? "KASA" : CariBilgi(con, item.KaynakId)?.Ad;
                        item.IslemTuru = item.IsGiris ? "Girdi" : "Çıktı";
                        item.HedefTipi = "Banka";
                    }
                    // POS lines count as incoming whatever their IsGiris says, and only when the
                    // Pos module is on.
                    if (item.FisTipiId == 9 && Modul.Pos) //Pos
                    {
                        cari = "Kasiyer Kasası";
                        hedef = "KASA";
                        item.IslemTuru = "Girdi";
                        item.HedefTipi = "Pos";
                    }
                    // For type 10 the target account id comes from OdemeTipiId, as the Tip rule
                    // above also assumes for bank naming.
                    if (item.FisTipiId == 10 && Modul.Pos) //Pos
                    {
                        cari = "Kasiyer Kasası";
                        hedef = CariBilgi(con, item.OdemeTipiId)?.Ad;
                        item.IslemTuru = "Girdi";
                        item.HedefTipi = "Pos";
                    }
                    // The source is looked up by SubeId as an account id, the same way the branch
                    // name was found when these lines were built.
                    if (item.FisTipiId == 11 && Modul.Sube) //Şubeden
                    {
                        cari = CariBilgi(con, item.SubeId)?.Ad;
                        hedef = "KASA";
                        item.IslemTuru = "Girdi";
                        item.HedefTipi = "Şubeden";
                    }



                    // Null names from failed lookups are stored as they are.
                    item.Cari = cari;
                    item.Hedef = hedef;

                    // When both cari types are 0 and no IslemTuru was set above or when the line
                    // was made, the line is labelled as "Virman". HedefTipi changes only if it is
                    // still the empty string.
                    if (item.HedefCariTip == 0 && item.KaynakCariTip == 0 && string.IsNullOrEmpty(item.IslemTuru))
                    {
                        item.IslemTuru = "Virman";
                        if (item.HedefTipi == "") item.HedefTipi = "Virman";
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // A failure anywhere, including a lookup deep in the labelling pass, drops the
                // partial list and returns an empty one.
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<KasaModel>();
            }
        }

        /// <summary>
        /// Lists shipments not yet invoiced (empty FaturaSeri and FaturaSira) with positive Miktar,
        /// one row per customer and sales rep, with Tutar as the sum of Miktar × Fiyat. For
        /// example, 10 × 4 plus 5 × 2 gives a Tutar of 50.
        /// </summary>
        public static List<ListSevkFaturaModel> ListSevkFaturaKes(SqlConnection con, DateTime bas, DateTime bit, int plasiyerId, bool irsaliyeli)
        {
            try
            {
                // The range runs from midnight at the start of bas to the end of bit's day.
                string sorgu = string.Format(@"SELECT 
                                    c.Id as CariId,
                                    c.Ad as CariAd,
                                    c.FaturaAdresi as CariAdres,
                                    c.VD as CariVD,
                                    c.VN as CariVN,
                                    c.Il as CariIl,
                                    c.Ilce as CariIlce,
                                    c.Unvan as CariUnvan,
                                    p.Ad as PlasiyerAdi,
                                    p.Id as PlasiyerId,
                                    (
                                    sum(s.Miktar * s.Fiyat) 
                                    ) as Tutar
                                    FROM frSevkiyat s
                                    inner join frCari c on c.Id = s.CariId
                                    inner join frKullanici p on p.Id = s.PlasiyerId
                                    where s.Miktar > 0
                                    and s.Tarih between '{0}' and '{1}'
                                    and p.Id = {2}
                                    #kosul#
                                    and s.FaturaSeri = ''
                                    and s.FaturaSira = ''
                                    group by c.Id, c.Ad, c.Unvan, p.Ad, p.Id, c.FaturaAdresi, c.VD, c.VN, c.Il, c.Ilce",
                   bas.ToString("yyyy-MM-dd"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"),
                   plasiyerId);


                // With plasiyerId 0 the rep join is dropped, so shipments of every rep for one
                // customer merge into a single total, shown with a blank rep name and id 0.
                if (plasiyerId == 0)
                {
                    sorgu = string.Format(@"SELECT 
                                    c.Id as CariId,
                                    c.Ad as CariAd,
                                    c.FaturaAdresi as CariAdres,
                                    c.VD as CariVD,
                                    c.VN as CariVN,
                                    c.Il as CariIl,
                                    c.Ilce as CariIlce,
                                    c.Unvan as CariUnvan,
                                    '' as PlasiyerAdi,
                                    0 as PlasiyerId,
                                    (
                                    sum(s.Miktar * s.Fiyat) 
                                    ) as Tutar
                                    FROM frSevkiyat s
                                    inner join frCari c on c.Id = s.CariId
                                    where s.Miktar > 0
                                    #kosul#
                                    and s.FaturaSeri = ''
                                    and s.FaturaSira = ''
                                    and s.Tarih between '{0}' and '{1}'
                                    group by c.Id, c.Ad, c.Unvan, c.FaturaAdresi, c.VD, c.VN, c.Il, c.Ilce",
                     bas.ToString("yyyy-MM-dd"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));
                }

                // The #kosul# placeholder is filled after the query text is chosen, so both
                // variants share it. irsaliyeli true keeps shipments whose IrsaliyeSeri and
                // IrsaliyeSira are both empty; false keeps those where both are filled.
                string irsaliyeKosulu = @"and s.IrsaliyeSeri != ''
                                    and s.IrsaliyeSira != ''";

                if (irsaliyeli)
                    irsaliyeKosulu = @"and s.IrsaliyeSeri = ''
                                    and s.IrsaliyeSira = ''";



                sorgu = sorgu.Replace("#kosul#", irsaliyeKosulu);

                var liste = con.Query<ListSevkFaturaModel>(sorgu).ToList();

                foreach (var item in liste)
                {
                    // Every returned row starts selected.
                    item.Secili = true;
                }

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<ListSevkFaturaModel>();
            }
        }
        /// <summary>
        /// Turns shipments into account movement rows, joined with product, unit and VAT rate.
        /// cariId 0 means every customer. Only shipments with a quantity, a return or a collection
        /// are read.
        /// </summary>
        public static List<CariHareket> SevkHareketleri(SqlConnection con, DateTime bas, DateTime bit, int cariId)
        {
            try
            {
                List<CariHareket> liste = new List<CariHareket>();
                string sorgu = string.Format(@"select *, kd.Oran as KdvOran from frSevkiyat s 
                                inner join frUrun u on u.Id = s.UrunId 
                                inner join frBirim b on b.Id = u.BirimId 
                                inner join frKdv kd on kd.Id = u.KdvId
                                    where s.Tarih between '{0}' and '{1}'", bas.ToString("yyyy-MM-dd HH:mm:ss"),
                    bit.ToString("yyyy-MM-dd HH:mm:ss"));

                if (cariId > 0)
                {
                    sorgu += string.Format(" and s.CariId = {0} ", cariId);
                }

                sorgu += " and (s.Miktar > 0 or s.Iade > 0 or s.Tahsilat > 0) ";

                var sevkiyatlar = con.Query<frSevkiyat>(sorgu).ToList();

                // KdvDurumu defaults to true; a customer price row for the same product overrides
                // it with its KdvDahil flag. This costs one extra query per shipment.
                foreach (var item in sevkiyatlar)
                {
                    item.KdvDurumu = true;
                    string cfSorgu = string.Format("select * from frCariFiyat where CariId = {0} and UrunId = {1}", item.CariId, item.UrunId);
                    var cf = con.Query<frCariFiyat>(cfSorgu).FirstOrDefault();
                    if (cf != null)
                        item.KdvDurumu = cf.KdvDahil;
                }


                // The detail rows that SevkDetayHesapla returns supply the amounts and prices used
                // below, in place of the raw shipment rows.
                var detay = SevkDetayHesapla(con, sevkiyatlar);

                foreach (var item in detay)
                {
                    // Each detail row gives one line with the sale amount as Borc and the
                    // collection as Alacak. Fiyat is the plain price when KdvDurumu is true and
                    // the VAT-added price otherwise.
                    CariHareket cariHareket = new CariHareket()
                    {
                        Tarih = item.Tarih,
                        Miktar = item.Miktar,
                        UrunId = item.UrunId,
                        Fiyat = item.KdvDurumu ? item.Fiyat : item.KdvEklenmisFiyat ,
                        Borc = item.SatisTutari,
                        Alacak = item.Tahsilat,
                        BirimId = item.BirimId,
                        SeriNo = item.FaturaSeri,
                        SiraNo = item.FaturaSira,


                    };

                    liste.Add(cariHareket);
                    // A positive return adds a second, credit-only line with the return quantity
                    // and amount. It is flagged Iade and carries no invoice numbers.
                    if (item.Iade > 0)
                    {
                        CariHareket cariIade = new CariHareket()
                        {
                            Tarih = item.Tarih,
                            Miktar = item.Iade,
                            UrunId = item.UrunId,
                            Fiyat = item.KdvDurumu ? item.Fiyat : item.KdvEklenmisFiyat,
                            Borc = 0,
                            Alacak = item.IadeTutari,
                            BirimId = item.BirimId,
                            Iade = true

                        };

                        liste.Add(cariIade);
                    }
                }



                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<CariHareket>();
            }
        }
        /// <summary>
        /// Lists tables of hall slnId that have at least one row in frFis, with hall and table both
        /// in the current branch Ayar.SubeId. The grouping returns each table once, however many
        /// receipts it has. Only halls of Tip 1 match.
        /// </summary>
        public static List<frMasa> AcikMasalar(SqlConnection con, int slnId)
        {
            try
            {
                string sorgu = string.Format(@"select m.Id, m.Masa from frFis f
                                    inner join frMasa m on m.Id = f.MasaId
                                    inner join frSalon s on s.Id = m.SalonId
                                    where s.Tip = 1 and s.Id = {0} and s.SubeId = {1} and m.SubeId = {2}
                                    group by m.Id, m.Masa", slnId, Ayar.SubeId, Ayar.SubeId);

                var liste = con.Query<frMasa>(sorgu).ToList();

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }
        /// <summary>
        /// Reads halls through SP_GetSalonlar with the caller's parameters. For a logged-in user
        /// with YetkiTipi 4, halls flagged GarsonGormesin or Otel are removed. With no user logged
        /// in, the list is not filtered.
        /// </summary>
        public static List<frSalon> Salonlar(SqlConnection con, object param)
        {
            try
            {
                var liste = con.Query<frSalon>("SP_GetSalonlar", param, commandType: CommandType.StoredProcedure, commandTimeout: Int32.MaxValue).ToList();

                if (Login.Kullanicim != null)
                {
                    if (Login.Kullanicim.YetkiTipi == 4)
                    {
                        liste = liste.Where(u => !u.GarsonGormesin).ToList();
                        liste = liste.Where(u => !u.Otel).ToList();
                    }
                }

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frSalon>();
            }
        }
        /// <summary>
        /// Collects occupied tables (FisNo above 0) from the Tip 1 halls of the current branch, or
        /// from hall salonId alone when it is positive; a salonId not among those halls gives an
        /// empty list. With odenenDus, FisTutar becomes the unpaid rest, for example 250 − 100 paid
        /// = 150.
        /// </summary>
        public static List<frMasa> DoluMasalar(SqlConnection con, bool odenenDus, int salonId)
        {
            try
            {
                List<frMasa> doluMasalar = new List<frMasa>();
                var dynamicParameters = new { Tip = 1, SubeId = Ayar.SubeId };
                var salonlar = Salonlar(con, dynamicParameters);

                if(salonId > 0)
                {
                    salonlar = salonlar.Where(u => u.Id == salonId).ToList();
                }


                foreach (var item in salonlar)
                {
                    var param2 = new { SalonId = item.Id, SubeId = Ayar.SubeId,KuverYuzde = Ayar.KuverYuzde };
                    var list = con.Query<frMasa>("sp_GetMasalarYeni", param2, commandType: CommandType.StoredProcedure, commandTimeout: Int32.MaxValue)
                        .Where(u => u.FisNo > 0).ToList();

                    foreach (var item2 in list)
                    {
                        if (odenenDus)
                        {
                            item2.FisTutar -= item2.Odenen;
                        }
                    }
                    doluMasalar.AddRange(list);
                }

                return doluMasalar.ToList();
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }

        /// <summary>
        /// paketciId is used directly as the SalonId of the tables read.
        /// </summary>
        public static List<frMasa> PaketciMasalar(SqlConnection con, int paketciId, int subeId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frMasa where SalonId = {0} and SubeId = {1}", paketciId, subeId);

                var liste = con.Query<frMasa>(sorgu).ToList();

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }

        /// <summary>
        /// Takes the first Tip 2 hall of the branch that top(1) returns, with no ordering. With no
        /// such hall, the subquery yields no id and no tables match.
        /// </summary>
        public static List<frMasa> PaketMasalar(SqlConnection con, int subeId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frMasa where SalonId = (
                                select top(1) Id from frSalon where Tip = 2 and SubeId = {0}
                                )", subeId);

                var liste = con.Query<frMasa>(sorgu).ToList();

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }
        /// <summary>
        /// Returns the tables of one hall. An unknown hall gives an empty list. For Masa halls it
        /// first deletes duplicate receipts, then reads the tables, drops entries with a repeated
        /// table name, and clears stale state on empty tables in the database.
        /// </summary>
        public static List<frMasa> Masalar(SqlConnection con, int subeId, int salonId)
        {
            try
            {
                var param = new { SubeId = subeId, SalonId = salonId, KuverYuzde = Ayar.KuverYuzde };
                var salon = Bilgi.Salon(con, salonId);
                if (salon != null)
                {
                    if (salon.Tip == (int)SalonTipi.Masa)
                    {
                        //Mükerrer Fiş Kontrol ve Sil
                        List<MukerrerMasaKontrol> liste = new List<MukerrerMasaKontrol>();
                        // Rows are walked in the order returned. The first row for each MasaId is
                        // kept; each later one is logged and its receipt deleted with Ayar.SubeId,
                        // not the subeId argument.
                        var mukerrerKayitlar = con.Query<MukerrerMasaKontrol>("sp_GetMukerrerMasaKontrol", param, commandType: CommandType.StoredProcedure, commandTimeout: Int32.MaxValue).ToList();

                        foreach (var item in mukerrerKayitlar)
                        {
                            var tespitEdildi = liste.Where(u => u.MasaId == item.MasaId).FirstOrDefault();
                            if (tespitEdildi == null)
                            {
                                liste.Add(item);
                            }
                            else
                            {
                                Lib.Log.Yzdb(con, MethodBase.GetCurrentMethod().DeclaringType.Name,
                           MethodBase.GetCurrentMethod().Name, item.FisNo + " numaralı fiş mükerrer Masa : " + item.Masa);

                                Exec(con, string.Format("delete from frFis where FisNo = {0} and SubeId = {1}", item.FisNo, Ayar.SubeId));
                            }
                        }
                    }


                    List<frMasa> list = new List<frMasa>();

                    // This runs after the deletions above, so receipts removed there are not read
                    // again.
                    var masalar = con.Query<frMasa>("sp_GetMasalarYeni", param, commandType: CommandType.StoredProcedure, commandTimeout: Int32.MaxValue).ToList();

                    foreach (var item in masalar)
                    {
                        // Package halls skip the name check and keep every entry.
                        if (salon.Tip == (int)SalonTipi.Paket)
                        {
                            list.Add(item);
                        }
                        else
                        {
                            // Tables with timed items get SatisBilgi run on their receipt before
                            // they are checked and listed.
                            if (item.SureliSayisi > 0)
                            {
                                SatisBilgi(con, item.FisNo, 0, Ayar.SubeId, false, 0);
                            }
                            // A second entry with the same table name is logged and deleted. If
                            // several tables share that name in the hall, the last one is removed,
                            // with the receipt of the dropped entry; the entry already in the list
                            // keeps its receipt.
                            var ayniAdliMasa = list.Where(u => u.Masa == item.Masa).FirstOrDefault();
                            if (ayniAdliMasa != null)
                            {
                                Lib.Log.YazDB(con, new frLog()
                                {
                                    Form = "VT",
                                    Islem = "Masalar",
                                    SubeId = Ayar.SubeId,
                                    Tarih = DateTime.Now,
                                    Detay = ayniAdliMasa.Masa + " masasında " + item.FisNo + " numaralı fiş mükerrer!"
                                });

                                var ayniAdliMasalar = Liste.MasaByName(con, item.SalonId, item.Masa);

                                if (ayniAdliMasalar.Count > 1)
                                {
                                    Sil.Masa(con, ayniAdliMasalar.LastOrDefault().Id);
                                }
                                Exec(con, string.Format("delete from frFis where FisNo = {0} and SubeId = {1}", item.FisNo, Ayar.SubeId));
                            }
                            else
                            {
                                list.Add(item);
                            }
                        }
                    }

                    // The kept entries show their temporary name GeciciAd in place of the table
                    // name.
                    foreach (var item in list)
                    {
                        if (!string.IsNullOrEmpty(item.GeciciAd)) item.Masa = item.GeciciAd;
                        // An empty table still flagged Kuversiz has the flag cleared, both in the
                        // database through DB.EkleMasa and in the returned row.
                        if (item.FisNo == 0 && item.Kuversiz == true)
                        {
                            var masa = Bilgi.Masa(con, item.Id);

                            if (masa != null)
                            {
                                masa.Kuversiz = false;
                                DB.EkleMasa(con, masa);
                                item.Kuversiz = false;
                            }
                        }
                        // An empty table also loses its temporary name, both in the database and
                        // in the returned row, which shows the table's own name again.
                        if (!string.IsNullOrEmpty(item.GeciciAd) && item.FisNo == 0)
                        {
                            var masa = Bilgi.Masa(con, item.Id);

                            if (masa != null)
                            {
                                masa.GeciciAd = "";
                                DB.EkleMasa(con, masa);
                                item.Masa = masa.Masa;
                            }
                        }
                    }

                    if (Modul.Otel && salon.Otel)
                    {
                        foreach (var item in list)
                        {
                            if (item.FisTutar == 0)
                            {
                                if (item.DurumId == 999)
                                {
                                    item.FisTutar = 1;
                                }
                            }
                        }
                    }
                    return list;
                }
                return new List<frMasa>();
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }
        /// <summary>
        /// Reads held package rows through SP_BekletPaketDoldur for the given hall type and branch,
        /// without changing them.
        /// </summary>
        public static List<frMasa> BekletPaketler(SqlConnection con, int salonTip, int subeId)
        {
            try
            {
                var param = new { SalonTip = salonTip, SubeId = subeId };

                var liste = con.Query<frMasa>("SP_BekletPaketDoldur", param, commandType: CommandType.StoredProcedure, commandTimeout: Int32.MaxValue).ToList();

                return liste;
            }
            catch (Exception ex)
            {
                Lib.Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return new List<frMasa>();
            }
        }
    }
}
