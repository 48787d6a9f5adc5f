/*
 * Static data-access methods for caris (accounts), calls, SMS logs and menus, each running SQL on
 * the caller's open SqlConnection through Dapper and mapping rows to model classes. Most methods
 * catch every exception, log it with Log.Yzdb and return an empty list, null or false, so an error
 * looks the same to the caller as an empty result. ListCariGunlukEkstre combines several of these
 * queries into a per-day or single-total cari statement. The caller-log methods run TelefondanCari
 * once for each call to attach a cari to the phone number.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Reads every row of frGelenEfat with no filter.
        /// </summary>
        public static List<frGelenEfat> ListGelenEfat(SqlConnection con)
        {
            try
            {
                string sorgu = "select * from frGelenEfat";

                var liste = con.Query<frGelenEfat>(sorgu).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frGelenEfat>();
            }
        }
        /// <summary>
        /// Returns cash movements with FisTipiId 2 and IsGiris 0 in the date range, with Tutar
        /// aliased to Tahsilat so Dapper fills that property. The SubeId column is matched against
        /// cariId and KaynakId against subeId, in that order.
        /// </summary>
        public static List<CariFaturaliEkstreModel> SubedenGelenNakitParalar(SqlConnection con, int subeId, int cariId, DateTime bas, DateTime bit)
        {
            try
            {
                // The bounds are formatted to the minute, with seconds forced to 00 at the start
                // and 59 at the end, so any seconds in the values from GunBasi and GunSonu are
                // replaced.
                string sorgu = string.Format(@"select 
                                Tarih,
                                Aciklama,
                                Tutar as Tahsilat from frKasaHareket 
                                where Tarih between '{0}' and '{1}' 
                                and SubeId = {2} and FisTipiId = 2 and IsGiris = 0 and KaynakId = {3}", Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:00"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:59"), cariId, subeId);

                var liste = con.Query<CariFaturaliEkstreModel>(sorgu).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaliEkstreModel>();
            }
        }
        /// <summary>
        /// Gathers all movements for a cari into one list, each row filling only one amount field
        /// and leaving the others at their defaults. When devir is false it totals them into one
        /// row per day. When devir is true it totals everything into one opening-balance row. Any
        /// exception is logged and yields an empty list.
        /// </summary>
        public static List<CariFaturaliEkstreModel> ListCariGunlukEkstre(SqlConnection con, DateTime bas, DateTime bit, int cariId, int subeId, bool devir)
        {
            try
            {
                // This list is the accumulator; every later step appends its rows to it.
                var satisHareketleri = ListCariFaturaliEkstre(con, bas, bit, cariId, subeId, true);
                // Slips fetched with the last argument false become SatisTutari rows below; the
                // same call with true, made later, gives the AlisTutari rows.
                var satisFisleri = SatisFisler(con, cariId, bas, bit, subeId, false);
                // If CariBilgi returns null, the next line throws, and the catch returns an empty
                // list.
                var cari = CariBilgi(con, cariId);
                if (cari.SubeKodu != "")
                {
                    // Payments are added only for bank caris whose SubeKodu equals the current
                    // branch's code; each payment becomes a row with just Tarih and Odeme.
                    if (cari.Tip == (int)Enums.CariTip.Banka && cari.SubeKodu == Ayar.Subem.Kod)
                    {
                        var odemeHareketleri = ListOdeme(con, bas, bit, subeId, cariId);
                        foreach (var u in odemeHareketleri)
                        {
                            CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                            {
                                Tarih = u.Tarih,
                                Odeme = u.Tutar
                            };
                            satisHareketleri.Add(model);
                        }
                    }
                }
                // For a branch-type cari the call passes Ayar.SubeId, not the subeId parameter, as
                // subeId, and cari.Id as cariId. The query therefore matches SubeId = cari.Id and
                // KaynakId = Ayar.SubeId.
                if (cari.Tip == (int)Enums.CariTip.Sube)
                {
                    var subedenGelenHarketler = SubedenGelenNakitParalar(con, Ayar.SubeId, cari.Id, bas, bit);
                    foreach (var u in subedenGelenHarketler)
                    {
                        CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                        {
                            Tarih = u.Tarih,
                            Tahsilat = u.Tahsilat
                        };
                        satisHareketleri.Add(model);
                    }
                }


                // This block runs for every bank cari, whatever its SubeKodu. Bank fees are
                // recorded as Tahsilat and cheques from VerilenCekForBankaOdeme as Odeme.
                if (cari.Tip == (int)Enums.CariTip.Banka)
                {
                    var bankaMasrafHareketler = BankaMasrafHareketler(con, bas, bit, cari.Id, subeId);
                    foreach (var bankaHareket in bankaMasrafHareketler)
                    {
                        CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                        {
                            Tarih = bankaHareket.Tarih,
                            Tahsilat = bankaHareket.Tutar,
                        };
                        satisHareketleri.Add(model);
                    }

                    var cekIslemleri = VerilenCekForBankaOdeme(con, cari.Id, bas, bit);
                    foreach (var cek in cekIslemleri)
                    {
                        CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                        {
                            Tarih = cek.Tarih,
                            Odeme = cek.Tutar,
                        };
                        satisHareketleri.Add(model);
                    }
                }
                foreach (var u in satisFisleri)
                {
                    CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                    {
                        Tarih = u.Tarih,
                        SatisTutari = u.Tutar
                    };
                    satisHareketleri.Add(model);
                }

                var gelenFisler = SatisFisler(con, cariId, bas, bit, subeId, true);
                foreach (var u in gelenFisler)
                {
                    CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                    {
                        Tarih = u.Tarih,
                        AlisTutari = u.Tutar
                    };
                    satisHareketleri.Add(model);
                }


                if (devir == false)
                {
                    var tempEkstre = new List<CariFaturaliEkstreModel>();
                    // The day count runs from the start of bas's day to the end of bit's day, so
                    // bit's day is always counted.
                    var gun = (Tarih.GunSonu(bit) - Tarih.GunBasi(bas));
                    DateTime tempBas = Tarih.GunBasi(bas);
                    DateTime tempBit = Tarih.GunSonu(bit);

                    // This compares with bas itself, not the start of its day. With bas at 10:00
                    // on the 1st, a row at 09:00 on the 1st is dropped. Rows after bit's day are
                    // not removed here, but no day window reaches them.
                    satisHareketleri = satisHareketleri.Where(u => u.Tarih >= bas).ToList();
                    // Runs once for each day from bas's to bit's. For example, bas on the 1st at
                    // 10:00 and bit on the 3rd at 10:00 gives three iterations, for the 1st, the
                    // 2nd and the 3rd.
                    for (int i = 0; i < gun.TotalDays; i++)
                    {
                        // Keeps tempBas on or before bit's day, so no row is produced for a day
                        // past bit.
                        if (tempBas <= Tarih.GunBasi(tempBit))
                        {
                            // Each day window runs from its start to its end, both inclusive. A
                            // day with no movements still yields a row of zeros, so the result has
                            // one row for every day in the range.
                            var gununHareketleri = satisHareketleri.Where(u => u.Tarih >= tempBas && u.Tarih <= Tarih.GunSonu(tempBas)).ToList();
                            decimal alis = 0;
                            decimal satis = 0;
                            decimal tahsilat = 0;
                            decimal odeme = 0;
                            foreach (var u in gununHareketleri)
                            {
                                alis += u.AlisTutari;
                                satis += u.SatisTutari;
                                odeme += u.Odeme;
                                tahsilat += u.Tahsilat;
                            }
                            // The day's row is dated at the start of that day, not at any
                            // movement's time.
                            CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                            {
                                Tarih = tempBas,
                                AlisTutari = alis,
                                SatisTutari = satis,
                                Tahsilat = tahsilat,
                                Odeme = odeme
                            };
                            tempEkstre.Add(model);

                        }
                        tempBas = tempBas.AddDays(1);
                    }
                    // tempBas only increases, so the rows are already in date order; OrderBy keeps
                    // that order.
                    return tempEkstre.OrderBy(u => u.Tarih).ToList();
                }
                else
                {
                    var tempEkstre = new List<CariFaturaliEkstreModel>();
                    // All gathered rows are summed with no date filter of their own, and the fixed
                    // date and label are set on the single row. An empty input still returns one
                    // row with all amounts zero.
                    CariFaturaliEkstreModel model = new CariFaturaliEkstreModel()
                    {
                        Tarih = new DateTime(2000, 1, 1),
                        AlisTutari = satisHareketleri.Sum(u => u.AlisTutari),
                        SatisTutari = satisHareketleri.Sum(u => u.SatisTutari),
                        Tahsilat = satisHareketleri.Sum(u => u.Tahsilat),
                        Odeme = satisHareketleri.Sum(u => u.Odeme),
                        Aciklama = "Açılış Bakiyesi"
                    };
                    tempEkstre.Add(model);
                    return tempEkstre;
                }

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariFaturaliEkstreModel>();
            }
        }
        /// <summary>
        /// The inner join drops SMS log rows whose CariId has no frCari match. The start bound is
        /// bas's date alone, which the server reads as midnight, so bas's time of day is ignored.
        /// The end is GunSonu(bit) to the second. Newest rows come first.
        /// </summary>
        public static List<GonderilenSms> ListGonderilenSms(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                string sorgu = string.Format(@"select
                                s.Tarih,
                                c.Ad as Cari,
                                s.Telefon,
                                s.Mesaj
                                from frSmsLog s
                                inner join frCari c on c.Id = s.CariId
                                where s.Tarih between '{0}' and '{1}'
                                order by s.Tarih desc", bas.ToString("yyyy-MM-dd"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));
                var liste = con.Query<GonderilenSms>(sorgu).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<GonderilenSms>();
            }
        }
        /// <summary>
        /// Returns payments with OdemeTipiId 99 for slips of this cari in the range, using
        /// Ayar.SubeId for every branch filter. Each amount is the payment plus the sum of
        /// frFisIskonto for the same FisNo, and isnull makes that sum 0 when there are none. For
        /// example, a payment of 100 with discounts of 5 and 10 gives 115. KasaHareketTipi is
        /// always 2 and FisNo goes into Aciklama.
        /// </summary>
        public static List<CariHareket> ListeleCariFisVeresiye(SqlConnection con, int cariId, DateTime bas, DateTime bit)
        {
            try
            {
                // The bounds are used to the second as given, with no rounding to day start or
                // end. The group by merges payments with the same date, amount and FisNo into one
                // row.
                string sorgu = string.Format(@"select 
                                o.Tarih, 
                                (o.Tutar + (select isnull((sum(fi.Tutar)),0) from frFisIskonto fi where fi.SubeId = {0} and fi.FisNo = o.FisNo)) as Tutar, 
                                2 as KasaHareketTipi, o.FisNo as Aciklama
                                from frOdeme o
                                where o.OdemeTipiId = 99
                                and o.Tarih between '{1}' and '{2}'
                                and o.SubeId = {3} and o.FisNo in (select distinct f.FisNo from frFis f where CariId = {4} and f.SubeId = {5} 
                                                        and f.Tarih between '{6}' and '{7}')
                                group by o.Tarih, o.Tutar, o.FisNo
                                order by o.Tarih", Ayar.SubeId, bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"), Ayar.SubeId, cariId, Ayar.SubeId
                                , bas.ToString("yyyy-MM-dd HH:mm:ss"), bit.ToString("yyyy-MM-dd HH:mm:ss"));

                var liste = con.Query<CariHareket>(sorgu).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CariHareket>();
            }
        }
        /// <summary>
        /// Lists cari-specific prices with product, unit and category details, only for active
        /// products and active caris. The inner joins drop prices whose product lacks a matching
        /// unit or category row. The OzelFiyat1 column is returned as AlisFiyati.
        /// </summary>
        public static List<frCariFiyat> CariFiyatlari(SqlConnection con, int urunId, int cariId, bool fiyatli, bool sevkiyatta)
        {
            try
            {
                string sorgu = @"select   cf.*,
                                        c.Ad,
                                        c.Unvan,
                                        u.UrunAdi,
                                        u.Sevkiyat, 
                                        ktg.Kategori, 
                                        b.Birim, 
                                        u.TezgahFiyat, 
                                        u.MasaFiyat, 
                                        u.PaketFiyat, 
                                        u.OzelFiyat1 as AlisFiyati 
                                        from frCariFiyat cf
                                        inner join frCari c on c.Id = cf.CariId
                                        inner join frUrun u on u.Id = cf.UrunId
                                        inner join frBirim b on b.Id = u.BirimId
                                        inner join frKategori ktg on ktg.Id = u.KategoriId where u.Aktif = 1 and c.Aktif = 1 ";

                // A urunId or cariId of zero or less adds no filter, so it means all products or
                // all caris.
                if (urunId > 0)
                {
                    sorgu = sorgu + string.Format(" and cf.UrunId = {0} ", urunId);
                }
                if (cariId > 0)
                {
                    sorgu = sorgu + string.Format(" and cf.CariId = {0} ", cariId);
                }
                // fiyatli keeps only prices above zero, and sevkiyatta keeps only products with
                // Sevkiyat = 1.
                if (fiyatli)
                {
                    sorgu = sorgu + " and cf.Fiyat > 0 ";
                }
                if (sevkiyatta)
                {
                    sorgu = sorgu + " and u.Sevkiyat = 1 ";
                }

                var fiyatlar = con.Query<frCariFiyat>(sorgu).ToList();

                return fiyatlar;

            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frCariFiyat>();
            }
        }

        /// <summary>
        /// Returns one entry for each active user with YetkiTipi 6. Secili is true, with the stored
        /// SiraNo, when a frPlasiyerSira row exists for this cari. Otherwise Secili is false with
        /// SiraNo 0. Unlike the other methods, an exception here returns null and is not logged, so
        /// callers must check for null.
        /// </summary>
        public static List<frPlasiyerSira> PlasiyerSiralar(SqlConnection con, int cariId)
        {
            try
            {
                List<frPlasiyerSira> liste = new List<frPlasiyerSira>();

                var plasiyerler = con.Query<frKullanici>("select * from frKullanici k where k.Aktif = 1 and k.YetkiTipi = 6").ToList();
                string sorgu = string.Format(@"select ps.*, k.Ad as PlasiyerAdi from frPlasiyerSira ps
                                inner join frKullanici k on ps.PlasiyerId = k.Id
                                and k.Aktif = 1 and k.YetkiTipi = 6 and ps.CariId = {0}", cariId);

                var kayitliSiralar = con.Query<frPlasiyerSira>(sorgu).ToList();
                foreach (var k in plasiyerler)
                {
                    // If several stored rows exist for the same user, the first one returned by
                    // the unordered query is used.
                    var kayitliSira = kayitliSiralar.Where(u => u.PlasiyerId == k.Id).FirstOrDefault();
                    frPlasiyerSira sira = new frPlasiyerSira()
                    {
                        CariId = cariId,
                        PlasiyerAdi = k.Ad,
                        PlasiyerId = k.Id,
                        SiraNo = 0,
                    };
                    if (kayitliSira == null)
                    {
                        sira.Secili = false;
                        liste.Add(sira);
                    }
                    else
                    {
                        sira.Secili = true;
                        sira.SiraNo = kayitliSira.SiraNo;
                        liste.Add(sira);
                    }
                }

                return liste;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Matches the number exactly against any of six phone columns, passed as a Dapper
        /// parameter. When several caris match, the query has no ORDER BY, so which one comes back
        /// is not fixed. Returns null when none match or on error.
        /// </summary>
        public static frCari TelefondanCari(SqlConnection con, string tel)
        {
            try
            {
                string sorgu = @"select * from frCari 
                                where Gsm1 = @tel 
                                or Gsm2 = @tel
                                or Gsm3 = @tel
                                or Tel1 = @tel
                                or Tel2 = @tel
                                or Tel3 = @tel";
                var cari = con.Query<frCari>(sorgu, new { tel }).FirstOrDefault();
                return cari;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Lists active call-log entries for the whole day of trh. Each call runs a separate
        /// TelefondanCari query, so the number of queries grows with the number of calls.
        /// </summary>
        public static List<CallerIdListModel> ListCallerLog(SqlConnection con, DateTime trh)
        {
            try
            {
                List<CallerIdListModel> liste = new List<CallerIdListModel>();
                string sorgu = string.Format(@"select * from frCallerLog where Tarih between '{0}' and '{1}' and Aktif = 1", Tarih.GunBasi(trh).ToString("yyyy-MM-dd HH:mm:ss"), Tarih.GunSonu(trh).ToString("yyyy-MM-dd HH:mm:ss"));
                var cagrilar = con.Query<frCallerLog>(sorgu).ToList();

                foreach (var k in cagrilar)
                {
                    var cari = TelefondanCari(con, k.Telefon);
                    // Calls whose number matches no cari get CariId 0 and the name TANIMSIZ.
                    if (cari != null)
                    {
                        CallerIdListModel ekle = new CallerIdListModel()
                        {
                            CariId = cari.Id,
                            MusteriAdi = cari.Ad,
                            Tarih = k.Tarih,
                            Telefon = k.Telefon,
                            Id = k.Id
                        };
                        // Only an empty name falls back to the cari's Adres; a null Ad is kept as
                        // null.
                        if (ekle.MusteriAdi == "")
                        {
                            ekle.MusteriAdi = cari.Adres;
                        }
                        liste.Add(ekle);
                    }
                    else
                    {
                        CallerIdListModel ekle = new CallerIdListModel()
                        {
                            CariId = 0,
                            MusteriAdi = "TANIMSIZ",
                            Tarih = k.Tarih,
                            Telefon = k.Telefon,
                            Id = k.Id
                        };
                        liste.Add(ekle);
                    }
                }
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CallerIdListModel>();
            }
        }

        /// <summary>
        /// Runs the same lookup as ListCallerLog, from the start of bas's day to the end of bit's
        /// day, but without the Adres fallback for an empty name.
        /// </summary>
        public static List<CallerIdListModel> ListCagriListesi(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                List<CallerIdListModel> liste = new List<CallerIdListModel>();
                string sorgu = string.Format(@"select * from frCallerLog where Tarih between '{0}' and '{1}' and Aktif = 1", Tarih.GunBasi(bas).ToString("yyyy-MM-dd HH:mm:ss"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));
                var cagrilar = con.Query<frCallerLog>(sorgu).ToList();

                foreach (var k in cagrilar)
                {
                    var cari = TelefondanCari(con, k.Telefon);
                    if (cari != null)
                    {
                        CallerIdListModel ekle = new CallerIdListModel()
                        {
                            CariId = cari.Id,
                            MusteriAdi = cari.Ad,
                            Tarih = k.Tarih,
                            Telefon = k.Telefon,
                            Id = k.Id
                        };
                        liste.Add(ekle);
                    }
                    else
                    {
                        CallerIdListModel ekle = new CallerIdListModel()
                        {
                            CariId = 0,
                            MusteriAdi = "TANIMSIZ",
                            Tarih = k.Tarih,
                            Telefon = k.Telefon,
                            Id = k.Id
                        };
                        liste.Add(ekle);
                    }
                }
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<CallerIdListModel>();
            }
        }

        /// <summary>
        /// Inserts a frMenu row for the user only when no row with this menu name exists. The
        /// insert lists no columns, so the values go in the table's column order: name, user, then
        /// 1. It returns true whenever the statement runs, whether or not a row was inserted.
        /// </summary>
        public static bool MenuTamamla(SqlConnection con, string menuAdi, int kullaniciId)
        {
            try
            {
                string sorgu = string.Format(@"
                    IF NOT EXISTS(SELECT * FROM frMenu where Menu = {0} and UserId = {1})
                        BEGIN
                        insert into frMenu values ({2}, {3}, 1)
                        END
                ", Format.StrDil(menuAdi), kullaniciId, Format.StrDil(menuAdi), kullaniciId);
                con.Execute(sorgu);
                return true;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Returns every menu row for the user, with the id passed as a Dapper parameter.
        /// </summary>
        public static List<frMenu> ListMenu(SqlConnection con, int kullaniciId)
        {
            try
            {
                string sorgu = "select * from frMenu where UserId = @kullaniciId";
                var liste = con.Query<frMenu>(sorgu, new { kullaniciId }).ToList();
                return liste;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frMenu>();
            }
        }
    }
}
