/*
 * Builds end-of-day "Z" report data for a date range [bas, bit], in two families. The subeId
 * methods run stored procedures or built SQL through Dapper against live sales tables. ZCek puts
 * their results into one ZModel, optionally scales it down through Yuzdele, derives cash totals
 * and stores the model in Genel.Z. The firmaId methods read rows from frZ...Mobil tables whose
 * Bas/Bit span lies inside the range, merge them by key and add "n2" strings ending in " ₼";
 * ZCekMobil sums these and attaches each detail list. Every method catches its own exceptions,
 * passes them to a Log method and returns null or an empty list.
 */
using Dapper;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Lib
{
    /// <summary>
    /// All members are static. The shared state read or written here is Ayar.RaporYuzde (Yuzdele
    /// may overwrite it), Ayar.ZStoklar, Ayar.ZStokIslemleri, Ayar.SubeId and Genel.Z (ZCek assigns
    /// it). Calls on one SqlConnection run one after another, so each method completes all its
    /// queries before returning.
    /// </summary>
    public class Z
    {
        /// <summary>
        /// Returns one frZMobil that totals every stored frZMobil row for the firm inside the
        /// range, with the nine mobile detail lists attached. The result is null both when no row
        /// matches and when any step throws, so a caller cannot tell these two cases apart from the
        /// return value.
        /// </summary>
        public static frZMobil ZCekMobil(SqlConnection con, DateTime bas, DateTime bit, int subeId, int firmaId)
        {
            try
            {
                // A stored row matches only when its whole span lies inside the request. For a
                // request of 08:00 to 23:00, a row stored for 09:00 to 22:00 is included, but a
                // row for 07:00 to 12:00 is not, because its Bas is earlier than the requested
                // start.
                string sorgu = string.Format(@"select * from frZMobil 
                                where FirmaId = {0} 
                                and Bas >= '{1}' and Bit <= '{2}'", firmaId, bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));

                // The query text is handed to Log.YazMobil before it runs, with the class and
                // method names taken from reflection. The query text is therefore recorded even if
                // the query later throws.
                Log.YazMobil(con, "sorgu : " + sorgu, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                // Dapper maps the columns to frZMobil properties by name. ToList fully reads the
                // rows before any summing, so every Sum below works over the same in-memory list.
                var lst = con.Query<frZMobil>(sorgu).ToList();

                // Only a non-empty result builds a model; an empty one falls through to the log
                // call and a null return.
                if (lst.Count > 0)
                {
                    // The model takes the requested bas and bit, not the bounds of the stored
                    // rows. Its totals may therefore cover a shorter span than the one it reports.
                    frZMobil Z = new frZMobil();
                    Z.Bas = bas;
                    Z.Bit = bit;
                    Z.FirmaId = firmaId;
                    // Each str field is the sum over all matched rows, formatted with "n2" in the
                    // current culture (group separators, two decimals), followed by " ₼". For
                    // example, rows of 1200.5 and 300 give "1,500.50 ₼" under an English culture.
                    Z.strAcikHesap = lst.Sum(u => u.AcikHesap).ToString("n2") + " ₼";
                    Z.strCariNakitGelir = lst.Sum(u => u.CariNakitGelir).ToString("n2") + " ₼";
                    Z.strCariBankaGelir = lst.Sum(u => u.CariBankaGelir).ToString("n2") + " ₼";
                    Z.strCariGider = lst.Sum(u => u.CariGider).ToString("n2") + " ₼";
                    Z.strCiroFis = lst.Sum(u => u.CiroFis).ToString("n2") + " ₼";
                    // Iskonto, IkramToplam and NakitGider get a leading "-", and NakitGelir gets a
                    // leading "+". These signs are added to the text only; the numeric fields set
                    // at 62, 65, 68 and 69 hold the plain sums.
                    Z.strIskonto = "-" + lst.Sum(u => u.Iskonto).ToString("n2") + " ₼";
                    Z.strMasa = lst.Sum(u => u.Masa).ToString("n2") + " ₼";
                    Z.strMasraf = lst.Sum(u => u.Masraf).ToString("n2") + " ₼";
                    Z.strNakitGelir = "+" + lst.Sum(u => u.NakitGelir).ToString("n2") + " ₼";
                    Z.strIptalTutari = lst.Sum(u => u.IptalTutari).ToString("n2") + " ₼";
                    Z.strPaket = lst.Sum(u => u.Paket).ToString("n2") + " ₼";
                    Z.strTezgah = lst.Sum(u => u.Tezgah).ToString("n2") + " ₼";
                    Z.strNakitKalan = lst.Sum(u => u.NakitKalan).ToString("n2") + " ₼";
                    Z.strToplam = lst.Sum(u => u.Toplam).ToString("n2") + " ₼";
                    Z.strNakitGider = "-" + lst.Sum(u => u.NakitGider).ToString("n2") + " ₼";
                    // The open-ticket amount string and AcikFisSayisi are taken from the last row
                    // in the order the rows arrive, not summed. The numeric AcikFisTutari at 55 is
                    // the sum, so the text and the number can differ when several rows match.
                    // LastOrDefault cannot be null here, because the list is non-empty.
                    Z.strAcikFisTutari = lst.LastOrDefault().AcikFisTutari.ToString("n2") + " ₼";
                    Z.strIkramToplam = "-" + lst.Sum(u => u.IkramToplam).ToString("n2") + " ₼";
                    Z.AcikFisSayisi = lst.LastOrDefault().AcikFisSayisi;
                    // Ticket, complimentary and cancellation counts are integer sums across all
                    // matched rows.
                    Z.FisSayisi = lst.Sum(u => u.FisSayisi);
                    Z.IkramSayisi = lst.Sum(u => u.IkramSayisi);
                    Z.IptalSayisi = lst.Sum(u => u.IptalSayisi);

                    // The numeric fields repeat the sums behind the strings above, so code working
                    // with the model can calculate with numbers instead of parsing the formatted
                    // text.
                    Z.AcikFisTutari = lst.Sum(u => u.AcikFisTutari);
                    Z.AcikHesap = lst.Sum(u => u.AcikHesap);
                    Z.CariNakitGelir = lst.Sum(u => u.CariNakitGelir);
                    Z.CariBankaGelir = lst.Sum(u => u.CariBankaGelir);
                    Z.CariGider = lst.Sum(u => u.CariGider);
                    Z.Masraf = lst.Sum(u => u.Masraf);
                    Z.Masa = lst.Sum(u => u.Masa);
                    Z.Iskonto = lst.Sum(u => u.Iskonto);
                    Z.NakitKalan = lst.Sum(u => u.NakitKalan);
                    Z.CiroFis = lst.Sum(u => u.CiroFis);
                    Z.IkramToplam = lst.Sum(u => u.IkramToplam);
                    Z.Tezgah = lst.Sum(u => u.Tezgah);
                    Z.IptalTutari = lst.Sum(u => u.IptalTutari);
                    Z.NakitGelir = lst.Sum(u => u.NakitGelir);
                    Z.NakitGider = lst.Sum(u => u.NakitGider);
                    Z.Paket = lst.Sum(u => u.Paket);
                    Z.Toplam = lst.Sum(u => u.Toplam);

                    // Each detail list is loaded with the same bas, bit and firmaId through its
                    // own query on con. Each of these methods returns an empty list rather than
                    // null when it fails, so the Sum calls at 88 and 89 can still run.
                    Z.frZAcikHesapSatislarMobil = ZAcikHesapSatislarMobil(con, bas, bit, firmaId);
                    Z.frZCariGelirlerMobil = ZCariGelirlerMobil(con, bas, bit, firmaId);
                    Z.frZCariGiderlerMobil = ZCariGiderlerMobil(con, bas, bit, firmaId);
                    Z.frZGarsonMobil = ZGarsonMobil(con, bas, bit, firmaId);
                    Z.frZGelirlerMobil = ZGelirlerMobil(con, bas, bit, firmaId);
                    Z.frZIptalIkramMobil = ZIptalIkramlarMobil(con, bas, bit, firmaId);
                    Z.frZKategoriCirolarMobil = ZKategoriCirolarMobil(con, bas, bit, firmaId);
                    Z.frZMasrafDetaylarMobil = ZMasraflarMobil(con, bas, bit, firmaId);
                    Z.frZUrunSatisDetaylarMobil = ZUrunSatisDetaylarMobil(con, bas, bit, firmaId);

                    // The four pie fields are set to empty strings; nothing in this method fills
                    // them.
                    Z.pieGarsonlar = "";
                    Z.pieKategCirolar = "";
                    Z.pieNakitKK = "";
                    Z.pieTezgahMasaPaket = "";

                    // Total income sums the merged income rows. Total expense adds current-account
                    // expenses to expense details: 100 in frZCariGiderlerMobil and 50 in
                    // frZMasrafDetaylarMobil give "150.00 ₼".
                    Z.strToplamGelir = Z.frZGelirlerMobil.Sum(u => u.Tutar).ToString("n2") + " ₼";
                    Z.strToplamGider = (Z.frZCariGiderlerMobil.Sum(u => u.Tutar) + Z.frZMasrafDetaylarMobil.Sum(u => u.Tutar)).ToString("n2") + " ₼";
                    return Z;
                }
                // Reached only when the query returned no rows. A fixed message is passed to
                // Log.YazMobil and null is returned.
                Log.YazMobil(con, "lst boş geldi", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                return null;
            }
            catch (Exception exc ) 
            {
                // The exception is passed along with the firmaId text, so the failing firm can be
                // identified from the record.
                Log.YazMobil(con, exc, "firmaId : " + firmaId, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
        /// <summary>
        /// Runs only sp_Z for the branch and range and returns its first row, with none of the
        /// detail lists or derived totals that ZCek adds. The result is null when the procedure
        /// returns no row or throws.
        /// </summary>
        public static ZModel ZDetaysizCek(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // Dapper takes commandTimeout in seconds, so int.MaxValue puts no practical limit
                // on how long sp_Z may run. The anonymous object's property names become the
                // procedure's @SubeId, @Bas and @Bit parameters.
                ZModel m = con.Query<ZModel>("sp_Z", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                return m;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
        /// <summary>
        /// Scales tt to Ayar.RaporYuzde percent. With RaporYuzde 30, an amount of 200 becomes 200 *
        /// 30 / 100 = 60. Negative amounts scale in the same proportion.
        /// </summary>
        public static decimal Yuzdele(decimal tt)
        {
            // A setting of zero is replaced by 30 in the shared Ayar.RaporYuzde itself, not just
            // for this call. After the first call with a zero setting, every later caller sees 30.
            if (Ayar.RaporYuzde == 0) Ayar.RaporYuzde = 30;
            // Multiplying before dividing keeps decimal precision: 333 * 30 / 100 gives exactly
            // 99.9.
            return (tt * Ayar.RaporYuzde) / 100;
        }
        /// <summary>
        /// Collects fitness-module totals for the range. Two sums of Tutar split by payment type,
        /// and a count, come from three scalar queries. The lists of load and read movements are
        /// filtered in memory. Any failure returns null, with nothing partially filled.
        /// </summary>
        public static ZFitnessModel ZFitness(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                ZFitnessModel M = new ZFitnessModel();
                // GirisKart sums Tutar over frFitnessHareket rows with IslemTipiId 1 and
                // OdemeTipiId above zero; GirisNakit at 134 sums the same rows with OdemeTipiId 0.
                // The isnull(…,0) makes an empty range give 0 instead of NULL. The Format.Trh text
                // is placed in the SQL without quotes around it, so it must already form a valid
                // SQL date expression.
                M.GirisKart = VT.ExecDec(con, string.Format(@"select isnull((sum(Tutar)),0) from frFitnessHareket 
                                                        where IslemTipiId = 1 and Tarih between {0} and {1}
                                                        and OdemeTipiId > 0", Format.Trh(bas, true), Format.Trh(bit, true)));
                M.GirisNakit = VT.ExecDec(con, string.Format(@"select isnull((sum(Tutar)),0) from frFitnessHareket 
                                                        where IslemTipiId = 1 and Tarih between {0} and {1}
                                                        and OdemeTipiId = 0", Format.Trh(bas, true), Format.Trh(bit, true)));
                // GirisSayisi counts rows with IslemTipiId 2, a different type from the two sums
                // above. BETWEEN includes both ends of the range.
                M.GirisSayisi = VT.ExecInt(con, string.Format(@"select count(Id) from frFitnessHareket where IslemTipiId = 2
                                                       and Tarih between {0} and {1}", Format.Trh(bas, true), Format.Trh(bit, true)));

                // Liste.FitnessHareket(con, 0) is called once for each list, and each result is
                // filtered in memory by the inclusive range and by IslemTipiId 1 or 2.
                M.HareketlerYukleme = Liste.FitnessHareket(con, 0).Where(u => u.Tarih >= bas && u.Tarih <= bit && u.IslemTipiId == 1).ToList();
                M.HareketlerOkuma = Liste.FitnessHareket(con, 0).Where(u => u.Tarih >= bas && u.Tarih <= bit && u.IslemTipiId == 2).ToList();

                return M;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
        /// <summary>
        /// Builds the desktop Z report. sp_Z supplies the header row; if it returns none, null
        /// comes back with no details loaded and Genel.Z unchanged. The details are loaded first
        /// and the sahte block then overwrites most of them. The cash totals are computed after
        /// that block, so they reflect whatever the block left.
        /// </summary>
        public static ZModel ZCek(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool sahte)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // Uses the same sp_Z call as ZDetaysizCek. FirstOrDefault yields null when the
                // procedure returns no row, which skips everything up to the return.
                ZModel m = con.Query<ZModel>("sp_Z", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (m != null)
                {
                    // Only ZGelirler receives sahte, so the income rows are already scaled inside
                    // that call. The other lists are either kept as loaded or replaced with empty
                    // lists at 231.
                    m.Gelirler = ZGelirler(con, bas, bit, subeId, sahte);
                    m.GarsonCirolar = ZGarson(con, bas, bit, subeId);
                    m.GarsonKuverCirolar = ZGarsonKuver(con, bas, bit, subeId);
                    // ZIptalIkramlar is called separately for each list. Rows with Tip "IKRAM" go
                    // to Ikramlar and rows with "IPTAL" go to Iptaller; a row with any other Tip
                    // lands in neither list.
                    m.Ikramlar = ZIptalIkramlar(con, bas, bit, subeId).Where(u => u.Tip == "IKRAM").ToList();
                    m.Iptaller = ZIptalIkramlar(con, bas, bit, subeId).Where(u => u.Tip == "IPTAL").ToList();
                    m.KategoriCirolar = ZKategoriCirolar(con, bas, bit, subeId);
                    m.UrunSatislari = ZUrunSatisDetaylar(con, bas, bit, subeId);
                    m.AcikHesapSatislar = ZAcikHesapSatislar(con, bas, bit, subeId);
                    m.AcikHesapSatislarCariBazli = ZAcikHesapSatislarCariBazli(con, bas, bit, subeId);
                    m.Masraflar = ZMasraflar(con, bas, bit, subeId);
                    m.CariGelirler = ZCariGelirler(con, bas, bit, subeId);
                    m.CariGiderler = ZCariGiderler(con, bas, bit, subeId);
                    m.MasaBazliSatislar = ZMasaBazliSatislar(con, bas, bit, subeId);
                    m.KuverMobil = ZKuver(con, bas, bit, subeId);
                    m.PaketciRaporu = ZPaketciRaporu(con, bas, bit, subeId);

                    // Deleted tickets come from Liste.SilinenFis using only the range, with no
                    // branch argument. Each one is copied field by field into a new
                    // frZSilinenFisMobil, so the report holds its own objects rather than the ones
                    // returned by Liste.SilinenFis.
                    var fisler = Liste.SilinenFis(con, bas, bit);
                    List<frZSilinenFisMobil> lst = new List<frZSilinenFisMobil>();
                    foreach (frFisTemps t in fisler)
                    {
                        frZSilinenFisMobil frz = new frZSilinenFisMobil()
                        {
                            SiparisTarihi = t.SiparisTarihi,
                            PcAdi = t.PcAdi,
                            PcKullanici = t.PcKullanici,
                            LocalIp = t.LocalIp,
                            Miktar = t.Miktar,
                            Iptal = t.Iptal,
                            Ikram = t.Ikram,
                            SalonMasa = t.SalonMasa,
                            GarsonAdi = t.GarsonAdi,
                            Fiyat = t.Fiyat,
                            FisNo = t.FisNo,
                            FisId = t.FisId,
                            SilenKasiyer = t.SilenKasiyer,
                            SilinmeTarihi = t.SilinmeTarihi,
                            CariAdi = t.CariAdi,
                            Birim = t.Birim,
                            Tipi = t.Tipi,
                            UrunAdi = t.UrunAdi,
                            Yazdirildi = t.Yazdirildi,
                            Aciklama = t.Aciklama
                        };
                        lst.Add(frz);
                    }
                    m.SilinenFisler = lst;

                    // Stoklar starts as an empty list, so it is never null for callers. It is
                    // filled only when Ayar.ZStoklar is on and there are fewer than 1000 active
                    // products.
                    m.Stoklar = new List<StokModel>();
                    if (Ayar.ZStoklar)
                    {
                        // The count of active frUrun rows decides whether the stock list is built
                        // at all; at 1000 or more active products the list stays empty.
                        int urunSay = VT.ExecInt(con, "select count(Id) from frUrun where Aktif = 1");
                        if (urunSay < 1000)
                        {
                            // The stock call uses DateTime.Now and Ayar.SubeId rather than bas,
                            // bit or subeId. The stock shown is therefore as of the moment the
                            // report is built, for the branch in Ayar.SubeId.
                            m.Stoklar = VT.ListStokSay(con, DateTime.Now, 1, Ayar.SubeId, 0, 0, 0);
                            // Only items with EskiMiktar above zero are kept, listed from largest
                            // to smallest quantity.
                            m.Stoklar = m.Stoklar.Where(u => u.EskiMiktar > 0).ToList().OrderByDescending(u => u.EskiMiktar).ToList();
                        }
                    }

                    // PosIslemDetaylari also starts empty and is filled only when
                    // Ayar.ZStokIslemleri is on.
                    m.PosIslemDetaylari = new List<PosIslemDetayModel>();
                    if (Ayar.ZStokIslemleri)
                    {
                        // POS operations are listed for the day the report starts. Current-account
                        // transfers and "İkram" rows are dropped.
                        var posIslemler = VT.ListelePosIslem(con, bas);
                        m.PosIslemDetaylari = posIslemler.Where(u => u.Islem != "Cari Transfer" && u.Islem != "İkram").ToList();
                    }

                    // With sahte set, the four sales totals are scaled by Yuzdele; with a setting
                    // of 30, a Toplam of 1000 becomes 300. Ticket counts, open-ticket values,
                    // discount and complimentary totals become zero, and eleven detail lists are
                    // emptied. Gelirler (already scaled), GarsonKuverCirolar, KuverMobil,
                    // PaketciRaporu, SilinenFisler, Stoklar and PosIslemDetaylari keep their
                    // loaded contents.
                    if (sahte)
                    {
                        // Each Yuzdele call can set Ayar.RaporYuzde to 30 if it is zero, so all
                        // four totals use the same percentage.
                        m.Tezgah = Yuzdele(m.Tezgah);
                        m.Masa = Yuzdele(m.Masa);
                        m.Paket = Yuzdele(m.Paket);
                        m.Toplam = Yuzdele(m.Toplam);

                        // CiroFis and FisSay are set to zero, not scaled.
                        m.CiroFis = 0;
                        m.FisSay = 0;

                        // New empty lists are assigned rather than null, so the Sum and Where
                        // calls at 259 to 263 still work in sahte mode.
                        m.GarsonCirolar = new List<ZGarson>();
                        m.CariGelirler = new List<ZCariGelirler>();
                        m.MasaBazliSatislar = new List<ZMasaBazliSatis>();
                        m.AcikHesapSatislar = new List<ZAcikHesapSatislar>();
                        m.AcikHesapSatislarCariBazli = new List<ZAcikHesapSatislarCariBazli>();
                        m.AcikFisTutari = 0;
                        m.AcikFisSayisi = 0;
                        m.CariGiderler = new List<ZCariGiderler>();
                        m.Ikramlar = new List<ZIptalIkram>();
                        m.IkramToplam = 0;
                        m.Iptaller = new List<ZIptalIkram>();
                        m.Iskonto = 0;
                        m.KategoriCirolar = new List<ZKategoriCirolar>();
                        m.Masraflar = new List<ZMasrafDetaylar>();
                        m.UrunSatislari = new List<ZUrunSatisDetaylar>();

                    }

                    // tplNakitMasraf sums only expense rows whose Tip is exactly "Nakit". In sahte
                    // mode Masraflar is empty, so this total is 0.
                    m.tplNakitMasraf = m.Masraflar.Where(u => u.Tip == "Nakit").Sum(u => u.Tutar);
                    // The cash outflow adds every current-account expense, whatever its type, to
                    // the cash expense rows. For example, 100 of current-account expenses plus 40
                    // of cash expenses give 140, shown at 261 as "-140.00".
                    m.tplNakitGider = m.CariGiderler.Sum(u => u.Tutar) + m.Masraflar.Where(u => u.Tip == "Nakit").Sum(u => u.Tutar);
                    m.strTplNakitGider = "-" + m.tplNakitGider.ToString("n2");
                    // Only current-account income with Tip "Nakit" is counted, and its text gets a
                    // leading "+".
                    m.strTplNakitGelir = "+" + m.CariGelirler.Where(u => u.Tip == "Nakit").Sum(u => u.Tutar).ToString("n2");
                    // Cash remaining is cash sales income minus cash outflow plus cash
                    // current-account income. With 1000 cash income, 140 outflow and 60 cash
                    // current-account income, this gives 920. In sahte mode both current-account
                    // lists and Masraflar are empty, so the figure equals the scaled cash income.
                    m.tplNakitKalan = m.Gelirler.Where(u => u.Tip == "Nakit").Sum(u => u.Tutar) - m.tplNakitGider + m.CariGelirler.Where(u => u.Tip == "Nakit").Sum(u => u.Tutar);
                    
                    // The service share is the total of the per-waiter cover shares from
                    // ZGarsonKuver. It is not cleared in sahte mode.
                    m.tplServisHakki = m.GarsonKuverCirolar.Sum(u => u.Tutar);
                    m.strTplServisHakki = m.tplServisHakki.ToString("n2");
                    // Cash left after service is the cash remaining minus that share: 920 - 50 =
                    // 870.
                    m.tplNakitKalanServisle = m.tplNakitKalan - m.tplServisHakki;
                    m.strTplNakitKalanServisle = m.tplNakitKalanServisle.ToString("n2");

                    // The discount and complimentary strings get a "-" in front of the numeric
                    // value; in sahte mode both values are 0, giving "-0.00".
                    m.strIskonto = "-" + m.Iskonto.ToString("n2");
                    m.strIkramToplam = "-" + m.IkramToplam.ToString("n2");

                    

                    // Genel.Z is replaced only after every field above has been set. A failure
                    // anywhere earlier leaves the previous Genel.Z in place.
                    Genel.Z = m;
                }
                return m;
            }
            catch (Exception exc)
            {
                // The exception message goes to Log.YazTxt and the exception itself to Log.Yzdb,
                // then null is returned. Callers therefore receive null both on failure and when
                // sp_Z returns no row.
                Log.YazTxt("ZModel ZCek exc : " + exc.Message);
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }
        /// <summary>
        /// Returns income rows per payment type from sp_ZGelir. The rows are scaled when sahte is
        /// set, ranked with "Nakit" first, and given percentage shares. On failure an empty list is
        /// returned.
        /// </summary>
        public static List<ZGelir> ZGelirler(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool sahte)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // The rows come from the procedure as they are; this method neither merges nor
                // filters them.
                List<ZGelir> lst = con.Query<ZGelir>("sp_ZGelir", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // Scaling happens before ranking and before percentages. Because every row is
                // multiplied by the same factor, the Oran shares come out the same as without
                // scaling.
                if (sahte)
                {
                    foreach (var t in lst)
                    {
                        t.Tutar = Yuzdele(t.Tutar);
                    }
                }
                // Every "Nakit" row gets SiraNo 0. The other rows get 1, 2, 3 and so on, in
                // descending order of Tutar. For Nakit 500, Kart 300 and a third type at 800, the
                // order becomes Nakit 0, the 800 row 1, Kart 2.
                int siraNo = 0;
                // The Tip test is an exact, case-sensitive string comparison; a row typed "NAKIT"
                // is numbered with the non-cash rows.
                foreach (var t in lst.Where(u => u.Tip == "Nakit").ToList())
                {
                    t.SiraNo = siraNo;
                }
                // Ties in Tutar keep their procedure order, because OrderByDescending is a stable
                // sort.
                foreach (var t in lst.Where(u => u.Tip != "Nakit").ToList().OrderByDescending(u => u.Tutar).ToList())
                {
                    siraNo++;
                    t.SiraNo = siraNo;
                }

                // Oran is each row's percent of the total. Nakit 500 out of a total of 1600 gives
                // 31.25, with strOran "%31.25". When the total is zero or negative, Oran and
                // strOran are left as Dapper mapped them.
                decimal toplam = lst.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in lst)
                    {
                        // Dividing first and then multiplying by 100 keeps full decimal precision;
                        // the rounding to two places happens only in the "n2" string.
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                    }
                }

                // The stable OrderBy puts the SiraNo 0 rows first, in their original order,
                // followed by the ranked non-cash rows.
                return lst.OrderBy(u => u.SiraNo).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZGelir>();
            }
        }
        /// <summary>
        /// Mobile version of ZGelirler. It reads stored frZGelirlerMobil rows for the firm inside
        /// the range, merges them by Tip, ranks them the same way and adds percentage and amount
        /// strings.
        /// </summary>
        public static List<frZGelirlerMobil> ZGelirlerMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                // The span rule is the same as in ZCekMobil: only rows whose Bas and Bit both fall
                // inside the request are read.
                string sorgu = string.Format(@"select * from frZGelirlerMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);
                List<frZGelirlerMobil> lst = con.Query<frZGelirlerMobil>(sorgu).ToList();
                List<frZGelirlerMobil> l = new List<frZGelirlerMobil>();

                // Merging keeps the first row seen for each Tip as the result object and adds each
                // later row's Tutar into it. Fields of later rows other than Tutar are dropped.
                // Two stored "Kart" rows of 100 and 50 become one "Kart" row of 150.
                foreach (var item in lst)
                {
                    // Each lookup scans the merged list so far; the Tip match is exact and
                    // case-sensitive.
                    frZGelirlerMobil t = l.Where(u => u.Tip == item.Tip).FirstOrDefault();
                    if (t == null)
                    {
                        l.Add(item);
                    }
                    else
                    {
                        t.Tutar = t.Tutar + item.Tutar;
                    }
                }


                // The ranking is the same as in ZGelirler: "Nakit" rows get 0 and the others 1, 2
                // and so on by descending amount, all after merging.
                int siraNo = 0;
                foreach (var t in l.Where(u => u.Tip == "Nakit").ToList())
                {
                    t.SiraNo = siraNo;
                }
                foreach (var t in l.Where(u => u.Tip != "Nakit").ToList().OrderByDescending(u => u.Tutar).ToList())
                {
                    siraNo++;
                    t.SiraNo = siraNo;
                }

                // strTutar is set inside the same total-above-zero branch as Oran. With a zero or
                // negative total, all three text fields stay as mapped.
                decimal toplam = l.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in l)
                    {
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                        t.strTutar = t.Tutar.ToString("n2") + " ₼";
                    }
                }

                // Sorting by SiraNo puts the cash rows first.
                return l.OrderBy(u => u.SiraNo).ToList();
            }
            catch (Exception exc)
            {
                // Only the message text is passed to the log, together with firmaId; an empty list
                // is returned.
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZGelirlerMobil>();
            }


        }
        /// <summary>
        /// Returns current-account income rows from sp_ZCariGelirler, oldest first. ZCek later
        /// keeps only the "Nakit" rows for the cash totals.
        /// </summary>
        public static List<ZCariGelirler> ZCariGelirler(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // Rows with equal Tarih keep the order the procedure returned, because OrderBy is
                // stable.
                List<ZCariGelirler> lst = con.Query<ZCariGelirler>("sp_ZCariGelirler", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZCariGelirler>();
            }
        }
        /// <summary>
        /// Mobile current-account income. It reads stored rows inside the range, adds a "dd.MM.yyyy
        /// HH:mm" date string and a "₼" amount string, and sorts by Tarih. Rows are not merged.
        /// </summary>
        public static List<frZCariGelirlerMobil> ZCariGelirlerMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                // Bas and Bit are formatted as "yyyy-MM-dd HH:mm:ss" text and compared with the
                // stored span columns.
                string sorgu = string.Format(@"select * from frZCariGelirlerMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);
                List<frZCariGelirlerMobil> lst = con.Query<frZCariGelirlerMobil>(sorgu).ToList();
                // The strings are set on every row, including zero amounts, so the display fields
                // are always filled.
                foreach (var t in lst)
                {
                    t.strTarih = t.Tarih.ToString("dd.MM.yyyy HH:mm");
                    t.strTutar = t.Tutar.ToString("n2") + " ₼";
                }
                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZCariGelirlerMobil>();
            }
        }
        /// <summary>
        /// Builds current-account expenses from cash movements rather than from a stored procedure.
        /// The movements come from VT.KasaHareketleri for the range and branch; rows with HedefTipi
        /// "Masraf" are removed, and only outgoing rows with FisTipiId other than 99 are kept.
        /// </summary>
        public static List<ZCariGiderler> ZCariGiderler(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                // The "Masraf" filter compares strings exactly.
                List<KasaModel> hareketler = VT.KasaHareketleri(con, bas, bit, 0, subeId).Where(u => u.HedefTipi != "Masraf").ToList();
                // The range is applied again in memory, inclusive at both ends. IsGiris false
                // marks an outgoing row, and rows with FisTipiId 99 are left out.
                List<KasaModel> cikislar = hareketler.Where(u => u.IsGiris == false && u.Tarih >= bas && u.Tarih <= bit && u.FisTipiId != 99).ToList();
                List<ZCariGiderler> lst = new List<ZCariGiderler>();

                foreach (var item in cikislar)
                {
                    // Hedef is copied into CariAdi as it is, so null or empty targets come through
                    // unchanged.
                    string cariAdi = item.Hedef;

                    ZCariGiderler n = new ZCariGiderler()
                    {
                        Tarih = item.Tarih,
                        CariAdi = cariAdi,
                        Tutar = item.Tutar,
                        Aciklama = item.Aciklama
                    };
                    lst.Add(n);
                }

                // Rows keep the order VT.KasaHareketleri returned, with no sort.
                return lst;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZCariGiderler>();
            }
        }
        /// <summary>
        /// Mobile current-account expenses. It uses the same span rule, formatting and Tarih sort
        /// as ZCariGelirlerMobil, over frZCariGiderlerMobil.
        /// </summary>
        public static List<frZCariGiderlerMobil> ZCariGiderlerMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frZCariGiderlerMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);
                List<frZCariGiderlerMobil> lst = con.Query<frZCariGiderlerMobil>(sorgu).ToList();
                foreach (var t in lst)
                {
                    t.strTarih = t.Tarih.ToString("dd.MM.yyyy HH:mm");
                    t.strTutar = t.Tutar.ToString("n2") + " ₼";
                }
                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con,exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZCariGiderlerMobil>();
            }
        }
        /// <summary>
        /// Per-table sales. The SQL computes a net amount and payments for each ticket. It keeps
        /// only tickets whose salon Tip is 1, whose net amount is positive, and whose cash plus
        /// card payments exactly equal that net amount. The C# loop then totals these tickets per
        /// table name.
        /// </summary>
        public static List<ZMasaBazliSatis> ZMasaBazliSatislar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                List<ZMasaBazliSatis> lst = new List<ZMasaBazliSatis>();

                // The innermost select works line by line over frFis: percent and fixed discounts
                // from frFisIskonto, the current-account name, the salon Tip, the table name, the
                // line value (for one line Id, price times quantity, counting only lines not
                // complimentary and not cancelled), cash (OdemeTipiId 0) and non-cash (above 0 but
                // not 99) payments with CariId 0. The middle select groups by ticket and sums line
                // values. The outer select subtracts both discounts. Example: net 100 paid 60 cash
                // and 40 card is kept; 50 cash and 30 on account is dropped.
                string sorgu = string.Format(@"select Y.Masa, Y.Tutar, Y.FisNo from (
                                select
                                E.YuzdeIsk,
                                E.TutarIsk,
                                E.FisNo,
                                E.Masa,
                                max(E.Tarih) as Tarih,
                                E.MasaTip,
                                E.Cari,
                                E.Seri,
                                E.Sira,
                                (E.Tutar - E.YuzdeIsk - E.TutarIsk) as Tutar,
                                (E.Nakit) as Nakit,
                                (E.Pos) as Pos
                                from
                                (
                                select
                                T.YuzdeIsk,
                                T.TutarIsk,
                                T.FisNo,
                                T.Nakit,
                                T.Pos,
                                (CASE
                                    WHEN T.MasaTip = 0 THEN 'HIZLI SATIS'
                                    ELSE T.Masa
                                END) as Masa,
                                max(T.Tarih) as Tarih, T.MasaTip, T.Cari, T.Seri, T.Sira, sum(T.Tutar) as Tutar from
                                (
                                select
                                (select isnull(((select isnull((sum(Tutar)),0) from frFisIskonto
                                where FisNo = f.FisNo and Yuzde = 1 and Tutar > 0 and SubeId = {0})),0)) as YuzdeIsk,
                                (select isnull(((select isnull((sum(Tutar)),0) from frFisIskonto
                                where FisNo = f.FisNo and Yuzde = 0 and Tutar > 0 and SubeId = {1})),0)) as TutarIsk,
                                f.FisNo,
                                f.Tarih,
                                f.Seri,
                                f.Sira,
                                isnull(((select Ad from frCari where Id = f.CariId)),'') as Cari,
                                ISNULL(((select s.Tip from frMasa m
                                inner join frSalon s on s.Id = m.SalonId
                                where m.Id = f.MasaId)),0) as MasaTip,
                                isnull(((select isnull((Masa), '') from frMasa where Id = f.MasaId)),'') as Masa,
                                isnull(((select CAST((sum(SatisFiyat) * sum(Miktar)) as decimal(18,8)) from frFis where Id = f.Id and SubeId = {2} and f.Ikram = 0 and f.Iptal = 0 and f.SatisFiyat > 0 and f.Miktar > 0)),0) as Tutar,
                                isnull(((select isnull((sum(Tutar)),0) from frOdeme where OdemeTipiId = 0 and SubeId = {3} and FisNo = f.FisNo and CariId = 0)),0) as Nakit,
                                isnull(((select isnull((sum(Tutar)),0) from frOdeme where OdemeTipiId > 0 and OdemeTipiId != 99 and SubeId = {4} and FisNo = f.FisNo and CariId = 0)),0) as Pos
                                from frFis f where f.SubeId = {5} and f.Tarih between '{6}' and '{7}'
                                ) as T
                                group by T.FisNo, T.Masa, T.MasaTip, T.Cari, T.Seri, T.Sira, T.YuzdeIsk, T.TutarIsk, T.Nakit, T.Pos
                                ) as E
                                group by E.FisNo, E.Masa, E.MasaTip, E.Cari, E.Seri, E.Sira, E.Tutar, E.YuzdeIsk, E.TutarIsk, E.Nakit, E.Pos
                                ) as Y where Y.MasaTip = 1 and ((Y.Nakit + Y.Pos) = Y.Tutar) and Y.Tutar > 0",
                                 subeId,
                                 subeId,
                                 subeId,
                                 subeId,
                                 subeId,
                                 subeId,
                                 bas.ToString("yyyy-MM-dd HH:mm:ss"),
                                 bit.ToString("yyyy-MM-dd HH:mm:ss"));


                // Each row holds Masa, Tutar and FisNo for one qualifying ticket, so a table can
                // appear many times.
                List<ZMasaBazliSatis> toplanmamis = con.Query<ZMasaBazliSatis>(sorgu).ToList();
                // Merging keeps the first ticket row per table name. Sayi counts that table's
                // tickets and Tutar adds them up. Tickets of 40 and 60 on the same table give Sayi
                // 2 and Tutar 100.
                foreach (var item in toplanmamis)
                {
                    // Table names are matched exactly, so two tables with the same name in
                    // different salons are counted together.
                    ZMasaBazliSatis masa = lst.Where(u => u.Masa == item.Masa).FirstOrDefault();
                    if (masa == null)
                    {
                        item.Sayi = 1;
                        lst.Add(item);
                    }
                    else
                    {
                        masa.Sayi = masa.Sayi + 1;
                        masa.Tutar += item.Tutar;
                    }
                }
                // Tables are listed from highest to lowest total.
                return lst.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZMasaBazliSatis>();
            }
        }
        /// <summary>
        /// Returns expense detail rows from sp_ZMasraf, oldest first. ZCek reads their Tip,
        /// treating "Nakit" rows as cash expenses.
        /// </summary>
        public static List<ZMasrafDetaylar> ZMasraflar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                List<ZMasrafDetaylar> lst = con.Query<ZMasrafDetaylar>("sp_ZMasraf", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZMasrafDetaylar>();
            }
        }
        /// <summary>
        /// Per-courier summary of package tickets. The SQL builds one row per frPaketFis entry
        /// whose ticket has a non-cancelled line in the range. It then groups by courier name,
        /// summing amount, cash and card payments and counting entries.
        /// </summary>
        public static List<frZPaketciRaporuMobil> ZPaketciRaporu(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {

            List<frZPaketciRaporuMobil> lst = new List<frZPaketciRaporuMobil>();
            try
            {
                // Tutar sums quantity times price over non-cancelled lines of the ticket. Nakit is
                // payments with OdemeTipiId 0, Kart those above 0. Paketci is the Masa text of the
                // frMasa row named by PaketciId. A courier with three package tickets of 20 each
                // gets Sayi 3 and Tutar 60.
                string sorgu = string.Format(@"select SUM(T.Tutar) as Tutar, SUM(T.Nakit) as Nakit, SUM(T.Kart) as Kart, T.Paketci, COUNT(T.Paketci) as Sayi from
                                (
                                select
                                isnull(((select SUM(f.Miktar * f.SatisFiyat) from frFis f where f.FisNo = pf.FisNo and f.Iptal = 0)),0) as Tutar,
                                isnull(((select SUM(Tutar) from frOdeme where SubeId = {0} and FisNo = pf.FisNo and OdemeTipiId = 0)),0) as Nakit,
                                isnull(((select SUM(Tutar) from frOdeme where SubeId = {1} and FisNo = pf.FisNo and OdemeTipiId > 0)),0) as Kart, 
                                c.Masa as Paketci
                                from frPaketFis pf
                                inner join frMasa c on c.Id = pf.PaketciId
                                where pf.SubeId = {2} and pf.FisNo in (
                                select FisNo from frFis where Tarih between {3} and {4} and SubeId = {5} and Iptal = 0
                                )
                                )
                                as T group by T.Paketci", subeId, subeId, subeId, Format.Trh(bas, true), Format.Trh(bit, true), subeId);

                // The grouped rows are mapped into PaketciRaporu and then copied into the returned
                // frZPaketciRaporuMobil type.
                List<PaketciRaporu> paketci = con.Query<PaketciRaporu>(sorgu).ToList();

                // Rows whose Paketci strings are equal under C#'s exact comparison are combined by
                // adding Kart, Sayi, Nakit and Tutar; otherwise a new entry is copied from the
                // row.
                foreach (var pBilgi in paketci)
                {
                    frZPaketciRaporuMobil p = lst.Where(u => u.Paketci == pBilgi.Paketci).FirstOrDefault();
                    if (p == null)
                    {
                        frZPaketciRaporuMobil yeniPaketci = new frZPaketciRaporuMobil()
                        {
                            Kart = pBilgi.Kart,
                            Sayi = pBilgi.Sayi,
                            Nakit = pBilgi.Nakit,
                            Paketci = pBilgi.Paketci,
                            Tutar = pBilgi.Tutar
                        };
                        lst.Add(yeniPaketci);
                    }
                    else
                    {
                        p.Kart = p.Kart + pBilgi.Kart;
                        p.Sayi = p.Sayi + pBilgi.Sayi;
                        p.Nakit = p.Nakit + pBilgi.Nakit;
                        p.Tutar = p.Tutar + pBilgi.Tutar;
                    }
                }

                // The courier list keeps query order, with no sort.
                return lst;
            }
            catch (Exception exc)
            {
                // The catch returns a new empty list, not the partly filled lst.
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frZPaketciRaporuMobil>();
            }
        }
        /// <summary>
        /// Returns frFisKuver rows with date, waiter and table text attached. SubeId is bound as a
        /// Dapper parameter, while the range goes into the SQL as Format.Trh text.
        /// </summary>
        public static List<ZKuver> ZKuver(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                // Covers are included only for tickets with a non-cancelled line of the branch in
                // the range.
                // Date, waiter and table come from the first ticket line found, with defaults when
                // it is missing.
                string sorgu = string.Format(@"select
                                k.*,
                                isnull(((select top(1) Tarih from frFis where FisNo = k.FisNo)),'1900-01-01') as Tarih,
                                isnull(((select top(1) kg.Ad from frFis ff inner join frKullanici kg on kg.Id = ff.GarsonId where ff.FisNo = k.FisNo)),'') as Garson,
                                isnull((
                                (select top(1) ms.Masa + ' ' + s.Salon from frFis ff 
                                inner join frMasa ms on ms.Id = ff.MasaId 
                                inner join frSalon s on s.Id = ms.SalonId
                                where ff.FisNo = k.FisNo
                                )),'') as SalonMasa
                                from frFisKuver k
                                where k.FisNo in 
                                (
                                select distinct FisNo from frFis where Iptal = 0 and Tarih between {0} and {1} and SubeId = @SubeId
                                )", Format.Trh(bas, true), Format.Trh(bit, true));

                // Dapper supplies @SubeId from the anonymous object; the returned rows are not
                // sorted in C#.
                List<ZKuver> liste = con.Query<ZKuver>(sorgu, new { SubeId = subeId }).ToList();

                return liste;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZKuver>();
            }
        }
        /// <summary>
        /// Mobile expense details. It uses the same span rule, "dd.MM.yyyy HH:mm" and "₼"
        /// formatting and Tarih sort as the other mobile list readers.
        /// </summary>
        public static List<frZMasrafDetaylarMobil> ZMasraflarMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                // The firm filter is applied together with the span filter, so each firm sees only
                // its own stored rows.
                string sorgu = string.Format(@"select * from frZMasrafDetaylarMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);

                List<frZMasrafDetaylarMobil> lst = con.Query<frZMasrafDetaylarMobil>(sorgu).ToList();
                foreach (var t in lst)
                {
                    t.strTarih = t.Tarih.ToString("dd.MM.yyyy HH:mm");
                    t.strTutar = t.Tutar.ToString("n2") + " ₼";
                }
                return lst.OrderBy(u=>u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZMasrafDetaylarMobil>();
            }
        }
        /// <summary>
        /// Product sales prepared for export. The rows from sp_ZUrunSatislarForExcel are merged by
        /// product name and sorted by quantity. An average unit price is added. Quantities are
        /// formatted, and timed products get a duration suffix on their name.
        /// </summary>
        public static List<ZUrunSatisDetaylarForExcel> ZUrunSatisDetaylarForExcel(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {

            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // The procedure may return several rows for one product name; the merge below
                // combines them.
                List<ZUrunSatisDetaylarForExcel> ls = con.Query<ZUrunSatisDetaylarForExcel>("sp_ZUrunSatislarForExcel", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                List<ZUrunSatisDetaylarForExcel> lst = new List<ZUrunSatisDetaylarForExcel>();
                // The first row per UrunAdi is kept, and later rows add their Tutar and Miktar to
                // it. Rows of 2 units for 30 and 1 unit for 15 become 3 units for 45.
                foreach (var item in ls)
                {
                    ZUrunSatisDetaylarForExcel p = lst.Where(u => u.UrunAdi == item.UrunAdi).FirstOrDefault();
                    if (p == null)
                    {
                        lst.Add(item);
                    }
                    else
                    {
                        p.Tutar = p.Tutar + item.Tutar;
                        p.Miktar = p.Miktar + item.Miktar;
                    }
                }
                // Sorted by merged quantity, highest first, before the name suffixes are added.
                lst = lst.OrderByDescending(u => u.Miktar).ToList();
                // Fiyat is the average price per unit: 45 / 3 = 15, shown as "15.00". Rows with
                // zero or negative quantity keep their mapped Fiyat and strFiyat.
                foreach (var item in lst)
                {
                    if (item.Miktar > 0)
                    {
                        item.Fiyat = item.Tutar / item.Miktar;
                        item.strFiyat = item.Fiyat.ToString("n2");
                    }
                }

                // The duration suffix is added after merging and sorting, so changing UrunAdi here
                // cannot affect the grouping.
                foreach (var item in lst)
                {
                    // "n3" gives three decimals in the current culture, and every ",000" is then
                    // removed. Under a culture that uses a comma as the decimal mark, 3 becomes
                    // "3,000" and then "3", while 2.5 stays "2,500".
                    item.strMiktar = item.Miktar.ToString("n3").Replace(",000", "");
                    // Only products with Sureli set get a duration, and only when both Miktar and
                    // the average price are positive.
                    if (item.Sureli)
                    {
                        if (item.Miktar > 0)
                        {
                            // The average price is recomputed here, independently of Fiyat set
                            // above.
                            decimal fiyat = item.Tutar / item.Miktar;
                            if (fiyat > 0)
                            {

                                // Tutar * 60 / (Tutar / Miktar) equals Miktar * 60, so the
                                // quantity is read as hours and turned into minutes. A quantity of
                                // 0.75 gives 45 minutes and " (45 daq)".
                                decimal ddakka = item.Tutar * 60;
                                ddakka = ddakka / fiyat;
                                // The cast to int drops any fraction of a minute: 0.51 hours gives
                                // 30.6 and then 30.
                                int dakika = (int)ddakka;

                                // Exactly 60 minutes gets " (1 saat)". More than 60 is split into
                                // hours and leftover minutes, and less than 60 is shown as minutes
                                // alone.
                                if (dakika == 60)
                                {
                                    item.UrunAdi = item.UrunAdi + " (1 saat)";
                                }
                                else if (dakika > 60)
                                {
                                    // Going through TimeSpan and back gives whole hours by
                                    // truncation. 120 minutes gives 2 hours and "(2 saat 0 daq)".
                                    TimeSpan t = TimeSpan.FromMinutes(dakika);
                                    int dak = (int)t.TotalMinutes;
                                    if (dak > 0)
                                    {
                                        // TotalHours is fractional; the int cast keeps whole hours
                                        // only, and the remainder becomes kalanDakika.
                                        int hours = (int)t.TotalHours;
                                        int min = (int)t.TotalMinutes;
                                        string strS = "";
                                        // Within this branch dakika is above 60, so hours is at
                                        // least 1.
                                        if (hours > 0)
                                        {
                                            // kalanDakika holds the minutes left over after whole hours,
                                            // not hours. For 90 minutes it is 30, giving "(1 saat
                                            // 30 daq)".
                                            int kalanDakika = min - (60 * hours);
                                            strS = "(" + hours + " saat " + kalanDakika + " daq)";
                                        }
                                        else
                                        {
                                            strS = "(" + min + " daq)";
                                        }
                                        item.UrunAdi = item.UrunAdi + " " + strS;
                                    }
                                }
                                else
                                {
                                    // Durations under an hour, including 0 minutes for very small
                                    // quantities, are shown as plain minutes.
                                    item.UrunAdi = item.UrunAdi + " (" + dakika + " daq)";
                                }

                            }
                        }
                    }
                }
                // The list keeps the quantity order set at 730.
                return lst;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZUrunSatisDetaylarForExcel>();
            }
        }
        /// <summary>
        /// Same merge, quantity formatting and duration suffix as ZUrunSatisDetaylarForExcel, but
        /// over sp_ZUrunSatislar and without the average Fiyat fields. ZCek stores the result in
        /// UrunSatislari.
        /// </summary>
        public static List<ZUrunSatisDetaylar> ZUrunSatisDetaylar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // As in the export version, several rows may share a product name and are combined
                // below.
                List<ZUrunSatisDetaylar> ls = con.Query<ZUrunSatisDetaylar>("sp_ZUrunSatislar", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                List<ZUrunSatisDetaylar> lst = new List<ZUrunSatisDetaylar>();
                // Merging by exact UrunAdi adds Tutar and Miktar into the first row seen for that
                // name.
                foreach (var item in ls)
                {
                    ZUrunSatisDetaylar p = lst.Where(u => u.UrunAdi == item.UrunAdi).FirstOrDefault();
                    if (p == null)
                    {
                        lst.Add(item);
                    }
                    else
                    {
                        p.Tutar = p.Tutar + item.Tutar;
                        p.Miktar = p.Miktar + item.Miktar;
                    }
                }
                // Sorting happens before the name suffix is added, as in the export version.
                lst = lst.OrderByDescending(u => u.Miktar).ToList();


                // Every row gets strMiktar; only Sureli rows with positive quantity and price get
                // a duration suffix.
                foreach (var item in lst)
                {
                    item.strMiktar = item.Miktar.ToString("n3").Replace(",000", "");
                    if (item.Sureli)
                    {
                        if (item.Miktar > 0)
                        {
                            decimal fiyat = item.Tutar / item.Miktar;
                            if (fiyat > 0)
                            {

                                // As in the export version, the minutes equal Miktar * 60
                                // truncated: 2.25 gives 135, and then "(2 saat 15 daq)".
                                decimal ddakka = item.Tutar * 60;
                                ddakka = ddakka / fiyat;
                                int dakika = (int)ddakka;

                                // Exactly one hour is shown as " (1 saat)", without minutes.
                                if (dakika == 60)
                                {
                                    item.UrunAdi = item.UrunAdi + " (1 saat)";
                                }
                                else if (dakika > 60)
                                {
                                    // Whole hours and leftover minutes are derived through
                                    // TimeSpan, as in the export version.
                                    TimeSpan t = TimeSpan.FromMinutes(dakika);
                                    int dak = (int)t.TotalMinutes;
                                    if (dak > 0)
                                    {
                                        int hours = (int)t.TotalHours;
                                        int min = (int)t.TotalMinutes;
                                        string strS = "";
                                        if (hours > 0)
                                        {
                                            // kalanDakika holds the leftover minutes, as in the Excel
                                            // version.
                                            int kalanDakika = min - (60 * hours);
                                            strS = "(" + hours + " saat " + kalanDakika + " daq)";
                                        }
                                        else
                                        {
                                            strS = "(" + min + " daq)";
                                        }
                                        item.UrunAdi = item.UrunAdi + " " + strS;
                                    }
                                }
                                else
                                {
                                    // Shorter durations keep the plain-minutes form.
                                    item.UrunAdi = item.UrunAdi + " (" + dakika + " daq)";
                                }

                            }
                        }
                    }
                }
                return lst;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZUrunSatisDetaylar>();
            }
        }
        /// <summary>
        /// Mobile product sales. It reads stored rows inside the range, merges them by product
        /// name, sorts by quantity and adds formatted quantity and amount strings, with no duration
        /// suffix.
        /// </summary>
        public static List<frZUrunSatisDetaylarMobil> ZUrunSatisDetaylarMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                string sorgu = string.Format(@"select * from frZUrunSatisDetaylarMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);

                // Rows are read from frZUrunSatisDetaylarMobil under the same span and firm filter
                // as the other mobile readers.
                List<frZUrunSatisDetaylarMobil> ls = con.Query<frZUrunSatisDetaylarMobil>(sorgu).ToList();
                List<frZUrunSatisDetaylarMobil> lst = new List<frZUrunSatisDetaylarMobil>();
                // The first row per UrunAdi absorbs later rows' Tutar and Miktar.
                foreach (var item in ls)
                {
                    frZUrunSatisDetaylarMobil p = lst.Where(u => u.UrunAdi == item.UrunAdi).FirstOrDefault();
                    if (p == null)
                    {
                        lst.Add(item);
                    }
                    else
                    {
                        p.Tutar = p.Tutar + item.Tutar;
                        p.Miktar = p.Miktar + item.Miktar;
                    }
                }
                lst = lst.OrderByDescending(u => u.Miktar).ToList();

                // Strings are set after the sort, on every merged row.
                foreach (var item in lst)
                {
                    // The ",000" removal works as in ZUrunSatisDetaylar, so it depends on the
                    // current culture.
                    item.strMiktar = item.Miktar.ToString("n3").Replace(",000", "");
                    item.strTutar = item.Tutar.ToString("n2") + " ₼";
                }

                return lst;
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZUrunSatisDetaylarMobil>();
            }
        }
        /// <summary>
        /// Waiter turnover from sp_ZGarson, with each waiter's percent of the total, sorted highest
        /// first. Waiters are not merged here.
        /// </summary>
        public static List<ZGarson> ZGarson(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // The procedure rows are used directly as the waiter entries.
                List<ZGarson> lst = con.Query<ZGarson>("sp_ZGarson", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // Shares are computed only when the total is positive. Waiters with 300 and 100
                // get 75 and 25, shown as "%75.00" and "%25.00".
                decimal toplam = lst.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in lst)
                    {
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                    }
                }
                // Ties keep procedure order, because OrderByDescending is stable.
                return lst.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZGarson>();
            }
        }
        public static List<ZGarsonKuver> ZGarsonKuver(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                List<ZGarsonKuver> paylar = new List<ZGarsonKuver>();
                List<ZGarsonKuver> garsonPaylari = new List<ZGarsonKuver>();

                // This query only picks ticket numbers: tickets with at least one qualifying line
                // whose Aciklama does not start with "KUVER". In SQL, a NULL Aciklama fails NOT
                // LIKE, so a line with no description does not qualify a ticket here.
                string sorgu = string.Format(@"select f.FisNo from frFis f 
                                inner join frKullanici g on g.Id = f.GarsonId
                                where f.Tarih between '{0}' and '{1}'
                                and f.SubeId = {2} and f.GarsonId > 0 and f.Iptal = 0 and f.Ikram = 0 and f.SatisFiyat > 0 and f.Miktar > 0
                                and f.Aciklama not like 'KUVER%'
                                group by f.FisNo",
                                bas.ToString("yyyy-MM-dd HH:mm:ss"),
                                bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId);



                // Each ticket number then gets its own detail query, so the number of queries
                // grows with the number of tickets.
                List<int> fisNolar = con.Query<int>(sorgu).ToList();


                // Cover and non-cover lines of a ticket are loaded together, both restricted to
                // the same range and branch.
                foreach (int fisNo in fisNolar)
                {
                    // The detail query has the same line filters as the ticket query but no KUVER
                    // filter, so cover lines are included.
                    string detaySorgu = string.Format(@"select f.*, g.Ad as Garson from frFis f
                    inner join frKullanici g on g.Id = f.GarsonId
                    where f.FisNo = {0}
                    and f.Tarih between '{1}' and '{2}'
                    and f.SubeId = {3}
                    and f.GarsonId > 0 and f.Iptal = 0 and f.Ikram = 0 and f.SatisFiyat > 0 and f.Miktar > 0",
                    fisNo, bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), subeId);

                    // Garson is the frKullanici.Ad of the line's waiter.
                    List<frFis> detay = con.Query<frFis>(detaySorgu).ToList();

                    // Tutar is recomputed from quantity and price rather than taken from the
                    // table.
                    foreach (var t in detay)
                    {
                        t.Tutar = t.Miktar * t.SatisFiyat;
                        // Null descriptions become empty so the StartsWith calls below cannot
                        // throw; an empty Aciklama counts as a non-cover line.
                        t.Aciklama = t.Aciklama ?? "";
                    }

                    // fisTutar is the whole ticket including cover lines; uTutar is the non-cover
                    // part.
                    decimal fisTutar = detay.Sum(u => u.Tutar);
                    // Lines are split on the "KUVER" prefix of Aciklama; a line without one is
                    // not a cover line.
                    decimal uTutar = detay.Where(u => !u.Aciklama.StartsWith("KUVER")).Sum(u => u.Tutar);
                    decimal kTutar = detay.Where(u => u.Aciklama.StartsWith("KUVER")).Sum(u => u.Tutar);

                    // Cover lines receive no share themselves; their value is spread over the
                    // other lines.
                    foreach (var t in detay)
                    {
                        if (!t.Aciklama.StartsWith("KUVER"))
                        {
                            // The line value is scaled up by fisTutar / uTutar, and the excess is
                            // the cover share. 60 * 110 / 100 = 66, giving a share of 6. The loop
                            // body only runs for a non-cover line with positive Tutar, so uTutar
                            // is above zero here.
                            decimal toplam = (t.Tutar * fisTutar / uTutar);
                            // A ticket with no cover lines has fisTutar equal to uTutar, so each
                            // share is zero; a zero entry is still added.
                            decimal kuver = toplam - t.Tutar;

                            ZGarsonKuver pay = new ZGarsonKuver()
                            {
                                Garson = t.Garson,
                                Tutar = kuver
                            };
                            paylar.Add(pay);
                        }
                    }
                }

                // Shares are merged per waiter name with exact matching; the first entry seen
                // becomes the total.
                foreach (var item in paylar)
                {
                    // A waiter who served lines on several tickets ends up as a single entry.
                    ZGarsonKuver p = garsonPaylari.Where(u => u.Garson == item.Garson).FirstOrDefault();
                    if (p != null)
                    {
                        p.Tutar = p.Tutar + item.Tutar;
                    }
                    else
                    {
                        garsonPaylari.Add(item);
                    }
                }

                // Waiters are listed by cover share, highest first.
                return garsonPaylari.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZGarsonKuver>();
            }
        }
        /// <summary>
        /// Mobile waiter turnover. It reads stored rows inside the range, merges them by waiter
        /// name, adds percentages and amount strings and sorts by amount, highest first.
        /// </summary>
        public static List<frZGarsonMobil> ZGarsonMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {

            List<frZGarsonMobil> lst = new List<frZGarsonMobil>();

            try
            {


                // Rows are read from frZGarsonMobil under the same span and firm filter as the
                // other mobile readers.
                string sorgu = string.Format(@"select * from frZGarsonMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);

                List<frZGarsonMobil> ls = con.Query<frZGarsonMobil>(sorgu).ToList();

                // The first row per Garson absorbs later rows' Tutar; other fields of later rows
                // are dropped.
                foreach (var item in ls)
                {
                    frZGarsonMobil t = lst.Where(u => u.Garson == item.Garson).FirstOrDefault();
                    if (t == null)
                    {
                        lst.Add(item);
                    }
                    else
                    {
                        t.Tutar = t.Tutar + item.Tutar;
                    }
                }

                // Percentages and strTutar are set only when the merged total is positive: 200 and
                // 50 give 80 and 20.
                decimal toplam = lst.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in lst)
                    {
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                        t.strTutar = t.Tutar.ToString("n2") + " ₼";
                    }
                }

                // Rows are listed by merged amount, highest first.
                return lst.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZGarsonMobil>();
            }

        }
        /// <summary>
        /// Category turnover from sp_ZKategoriCirolar, with percent shares. Categories whose name
        /// matches an active category get their sub-category rows from sp_ZAltKategoriCirolar.
        /// Categories are sorted by amount, highest first.
        /// </summary>
        public static List<ZKategoriCirolar> ZKategoriCirolar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // The category rows carry a Kategori name but are matched to frKategori records by
                // that name, not by an Id.
                List<ZKategoriCirolar> lst = con.Query<ZKategoriCirolar>("sp_ZKategoriCirolar", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();

                // Shares are computed only for a positive total: 600 and 400 give 60 and 40.
                decimal toplam = lst.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in lst)
                    {
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                    }
                }

                // Only active categories are candidates; a row whose category is inactive or
                // unknown keeps ZAltKategoriCirolar as mapped.
                List<frKategori> kats = VT.ListKateg(con).Where(u => u.Aktif).ToList();

                foreach (var item in lst)
                {
                    // The name match is exact, and the first active category with that name wins
                    // when several share it.
                    frKategori kat = kats.Where(u => u.Kategori == item.Kategori).FirstOrDefault();
                    if (kat != null)
                    {
                        var pram = new
                        {
                            SubeId = subeId,
                            Bas = bas,
                            Bit = bit,
                            KategoriId = kat.Id
                        };
                        // One extra procedure call is made per matched category, with that
                        // category's Id in @KategoriId; the sub-category rows are sorted by
                        // amount, highest first.
                        List<ZAltKategoriCirolar> altlar = con.Query<ZAltKategoriCirolar>("sp_ZAltKategoriCirolar", pram, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                        item.ZAltKategoriCirolar = altlar.OrderByDescending(u => u.Tutar).ToList();
                    }
                }

                // The category order is by amount, set after the sub-lists are attached.
                return lst.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZKategoriCirolar>();
            }
        }
        /// <summary>
        /// Mobile category turnover. It merges stored rows by Kategori, adds percentage and amount
        /// strings when the total is positive and sorts by amount; no sub-categories are loaded.
        /// </summary>
        public static List<frZKategoriCirolarMobil> ZKategoriCirolarMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {

            List<frZKategoriCirolarMobil> lst = new List<frZKategoriCirolarMobil>();

            try
            {


                // Rows are read from frZKategoriCirolarMobil under the same span and firm filter
                // as the other mobile readers.
                string sorgu = string.Format(@"select * from frZKategoriCirolarMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);

                List<frZKategoriCirolarMobil> ls = con.Query<frZKategoriCirolarMobil>(sorgu).ToList();

                // The first row per Kategori absorbs later rows' Tutar.
                foreach (var item in ls)
                {
                    frZKategoriCirolarMobil t = lst.Where(u => u.Kategori == item.Kategori).FirstOrDefault();
                    if (t == null)
                    {
                        lst.Add(item);
                    }
                    else
                    {
                        t.Tutar = t.Tutar + item.Tutar;
                    }
                }
                // With a total of zero or less, Oran, strOran and strTutar stay as mapped.
                decimal toplam = lst.Sum(u => u.Tutar);
                if (toplam > 0)
                {
                    foreach (var t in lst)
                    {
                        decimal d = t.Tutar / toplam;
                        d = d * 100;
                        t.Oran = d;
                        t.strOran = "%" + t.Oran.ToString("n2");
                        t.strTutar = t.Tutar.ToString("n2") + " ₼";
                    }
                }
                return lst.OrderByDescending(u => u.Tutar).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZKategoriCirolarMobil>();
            }

        }
        /// <summary>
        /// Cancelled and complimentary lines from sp_ZIptalIkram in one list, oldest first. ZCek
        /// separates them by Tip.
        /// </summary>
        public static List<ZIptalIkram> ZIptalIkramlar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // OrderBy is stable, so rows with the same Tarih keep procedure order.
                List<ZIptalIkram> lst = con.Query<ZIptalIkram>("sp_ZIptalIkram", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZIptalIkram>();
            }
        }
        /// <summary>
        /// Mobile cancelled and complimentary lines. It reads stored rows inside the range, adds
        /// date and amount strings and sorts by Tarih; the two kinds stay in one list.
        /// </summary>
        public static List<frZIptalIkramMobil> ZIptalIkramlarMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                // Rows are read from frZIptalIkramMobil under the same span and firm filter as the
                // other mobile readers.
                string sorgu = string.Format(@"select * from frZIptalIkramMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);
                List<frZIptalIkramMobil> lst = con.Query<frZIptalIkramMobil>(sorgu).ToList();
                foreach (var t in lst)
                {
                    t.strTarih = t.Tarih.ToString("dd.MM.yyyy HH:mm");
                    t.strTutar = t.Tutar.ToString("n2") + " ₼";
                }

                return lst.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZIptalIkramMobil>();
            }
        }
        /// <summary>
        /// Sales charged to current accounts, straight from sp_ZAcikHesapSatislar with no sorting.
        /// Failures return an empty list, which ZAcikHesapSatislarCariBazli also receives.
        /// </summary>
        public static List<ZAcikHesapSatislar> ZAcikHesapSatislar(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                var prm = new
                {
                    SubeId = subeId,
                    Bas = bas,
                    Bit = bit,
                };
                // The procedure's row order is kept, and ZAcikHesapSatislarCariBazli groups in
                // that order.
                List<ZAcikHesapSatislar> lst = con.Query<ZAcikHesapSatislar>("sp_ZAcikHesapSatislar", prm, commandTimeout: int.MaxValue, commandType: System.Data.CommandType.StoredProcedure).ToList();
                return lst;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZAcikHesapSatislar>();
            }
        }
        /// <summary>
        /// Mobile version. It reads stored rows inside the range and adds date and amount strings,
        /// keeping query order.
        /// </summary>
        public static List<frZAcikHesapSatislarMobil> ZAcikHesapSatislarMobil(SqlConnection con, DateTime bas, DateTime bit, int firmaId)
        {
            try
            {
                // Rows are read from frZAcikHesapSatislarMobil under the same span and firm filter
                // as the other mobile readers.
                string sorgu = string.Format(@"select * from frZAcikHesapSatislarMobil 
                                where Bas >= '{0}' and Bit <= '{1}'
                                and FirmaId = {2}", bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), firmaId);
                List<frZAcikHesapSatislarMobil> lst = con.Query<frZAcikHesapSatislarMobil>(sorgu).ToList();

                foreach (var t in lst)
                {
                    t.strTarih = t.Tarih.ToString("dd.MM.yyyy HH:mm");
                    t.strTutar = t.Tutar.ToString("n2") + " ₼";
                }

                // Unlike the other mobile readers, this list is not sorted by Tarih.
                return lst;
            }
            catch (Exception exc)
            {
                Log.YazMobil(con, exc.Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "", "", firmaId);
                return new List<frZAcikHesapSatislarMobil>();
            }
        }
        /// <summary>
        /// Groups the current-account sales by CariAdi, one entry per account, each holding that
        /// account's rows; no totals are computed here.
        /// </summary>
        public static List<ZAcikHesapSatislarCariBazli> ZAcikHesapSatislarCariBazli(SqlConnection con, DateTime bas, DateTime bit, int subeId)
        {

            List<ZAcikHesapSatislarCariBazli> lst = new List<ZAcikHesapSatislarCariBazli>();

            try
            {


                // Because ZAcikHesapSatislar returns an empty list on failure, a database error
                // there gives an empty result here rather than reaching this catch.
                List<ZAcikHesapSatislar> acs = ZAcikHesapSatislar(con, bas, bit, subeId);

                // GroupBy keeps the order in which each name first appears and puts all rows with
                // a null CariAdi into one group. Rows A, B, A become groups A (2 rows) and B (1
                // row).
                var cariGruplari = acs.GroupBy(u => u.CariAdi).ToList();

                foreach (var item in cariGruplari)
                {
                    // Only the list of rows is set on each entry; the account name stays available
                    // through those rows.
                    ZAcikHesapSatislarCariBazli p = new ZAcikHesapSatislarCariBazli()
                    {
                        AcikHesap = item.ToList()
                    };
                    lst.Add(p);
                }

                return lst;
            }
            catch (Exception exc)
            {
                Log.Yzdb(con, exc, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ZAcikHesapSatislarCariBazli>();
            }

        }

    }
}
