/*
 * Reads point-of-sale data from SQL Server with Dapper, through stored procedures or SQL text, and
 * maps the rows to model types. Most methods follow the same pattern: run the query on the
 * caller's open connection, and on any exception log it through Log.Yzdb and return an empty list
 * or null, so a caller cannot tell a failure from a result with no rows. Shared state comes from
 * static settings: Ayar supplies the branch id, the branch record and invoice numbering, and Login
 * supplies the current user. ListCari loads Ayar.Subem on first use, and OdemeTipleri reads
 * Ayar.Subem.Kod without loading it, so Subem must already be set. AdisyonModelle also writes back
 * to frFis while it reads.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Reflection;
using Lib;
using RestSharp;
using Newtonsoft.Json;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Runs sp_ListCariYeni with the type filters and the current branch. When the Ayar setting
        /// is on, it narrows the rows to the current branch. When cTip is CariTip.Cari, it adds
        /// each child account's balance into its parent.
        /// </summary>
        public static List<frCari> ListCari(SqlConnection con, int cTip, int apTip, bool bakiyeli)
        {
            try
            {
                // Ayar.Subem is loaded only once, via CariBilgi with argument 1, because its Kod
                // is sent as SubeKodu below. Later calls reuse the cached value.
                if (Ayar.Subem == null)
                {
                    Ayar.Subem = CariBilgi(con, 1);
                }

                var parametreler = new
                {
                    CariTip = cTip,
                    AcikHesapTip = apTip,
                    SubeId = Ayar.SubeId,
                    SubeKodu = Ayar.Subem.Kod
                };

                // The Dapper arguments are: no transaction, buffered results, and a command
                // timeout of Int32.MaxValue seconds.
                var cLst = con.Query<frCari>("sp_ListCariYeni", parametreler, null, true, Int32.MaxValue, CommandType.StoredProcedure).ToList();

                // With the setting on, the result lists Sube rows first, then Banka rows, both
                // kept whatever their SubeId, then every other row whose SubeId equals
                // Ayar.SubeId.
                if (Ayar.SubeyeAitCariler == true)
                {
                    var lst = new List<frCari>();
                    //Şubelere ait bilgisayarlar, cariler hiçbir zaman bir şubede herkes tarafından değil sadece kendi şubesinde görünsün
                    lst.AddRange(cLst.Where(u => u.Tip == (int)Enums.CariTip.Sube).ToList()); //şube listesi gönder
                    lst.AddRange(cLst.Where(u => u.Tip == (int)Enums.CariTip.Banka).ToList()); //ödeme tipleri gönder

                    // Sube and Banka rows are taken out before the SubeId filter, so one that also
                    // matches Ayar.SubeId is not added a second time.
                    cLst = cLst.Where(u => u.Tip != (int)Enums.CariTip.Sube && u.Tip != (int)Enums.CariTip.Banka).ToList();

                    lst.AddRange(cLst.Where(u => u.SubeId == Ayar.SubeId).ToList());

                    cLst = lst;
                }

                // Children of an account are Bayi rows whose UstCari equals the account's Id, and
                // their Bakiye values are summed into the parent. For example, a parent at 100
                // with children at 20 and 30 ends at 150. Only the returned objects change, not
                // the database.
                if (cTip == (int)Enums.CariTip.Cari)
                {
                    foreach (var item in cLst)
                    {
                        // This is a full ListCari call with apTip 1, so the children get the same
                        // branch filtering, and the call runs again for each parent row. It passes
                        // Bayi, not Cari, so the recursion stops after one level.
                        var alt = ListCari(con, (int)Enums.CariTip.Bayi, 1, true).Where(u => u.UstCari == item.Id).ToList();
                        foreach (var i in alt)
                        {
                            item.Bakiye += i.Bakiye;
                        }
                    }
                }

                return cLst;
            }
            catch (Exception hata)
            {
                // The class and method names are logged with the exception. The empty list
                // returned here looks the same to callers as a query with no rows.
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Loads the lines of one receipt number in one branch. It adds each line's extras to its
        /// price and name. For timed lines, it writes the elapsed time back to frFis as the
        /// quantity, so calling it changes stored rows.
        /// </summary>
        public static List<AdisyonModel> AdisyonModelle(SqlConnection con, int fisNo, bool tezgah, int subeId, int bolge)
        {

            // A tezgah receipt is read through sp_AdisyonModelTezgah instead; both procedures take
            // the same FisNo and SubeId parameters.
            string _SP = "sp_AdisyonModel";

            if (tezgah == true)
            {
                _SP = "sp_AdisyonModelTezgah";
            }

            try
            {
                var parametreler = new
                {
                    FisNo = fisNo,
                    SubeId = subeId
                };

                var lst = con.Query<AdisyonModel>(_SP, parametreler, null, true, Int32.MaxValue, CommandType.StoredProcedure).ToList();

                // Region filtering applies only when tezgah is false. A bolge of 0 or less keeps
                // lines from every region, the same rule OdemeBilgi uses for payments.
                if (!tezgah && bolge > 0)
                {
                    if (bolge > 0)
                    {
                        lst = lst.Where(u => u.BolgeNo == bolge).ToList();
                    }
                }

                foreach (var item in lst)
                {
                    // Extras are read by the line's FisId and then matched by UrunId. Each match's
                    // details come from a separate IlaveBilgi call.
                    var lstIlave = FisIlaveBilgi(con, item.FisId).Where(u => u.UrunId == item.UrunId).ToList();
                    foreach (var i in lstIlave)
                    {
                        var ilv = IlaveBilgi(con, i.IlaveId);
                        if (ilv != null)
                        {
                            // A priced extra moves Fiyat and Tutar by the same amount, up for Arti
                            // and down for Eksi. For example, Fiyat 10 and Tutar 20 with an Arti
                            // extra of 2 become 12 and 22. If both flags are set, both steps run.
                            if (ilv.Fiyat > 0)
                            {
                                if (ilv.Arti)
                                {
                                    item.Tutar += ilv.Fiyat;
                                    item.Fiyat += ilv.Fiyat;
                                }
                                if (ilv.Eksi)
                                {
                                    // A deduction larger than the current Fiyat is skipped, so
                                    // Fiyat never goes below zero. Because continue moves to the
                                    // next extra, that extra's name is not appended either. For
                                    // example, Fiyat 3 with an Eksi of 5 leaves the line
                                    // unchanged.
                                    if (item.Fiyat < ilv.Fiyat)
                                    {
                                        continue;
                                    }
                                    item.Tutar -= ilv.Fiyat;
                                    item.Fiyat -= ilv.Fiyat;
                                }
                            }
                            // Every extra that IlaveBilgi finds, free or priced, is appended to
                            // the product name. A null result adds nothing.
                            item.UrunAdi += " - (" + ilv.IlaveAdi + ")";
                        }
                    }
                }

                foreach (var item in lst)
                {
                    if (item.Sureli == true)
                    {
                        // The elapsed time runs from the line's Tarih to the local DateTime.Now
                        // and is cut to whole minutes. Lines less than one minute old, or dated in
                        // the future, give dk 0 or less and are left alone.
                        TimeSpan diff = DateTime.Now - item.Tarih;

                        int dk = (int)diff.TotalMinutes;
                        if (dk > 0)
                        {
                            var saat = (int)diff.TotalHours;
                            var dkk = (int)diff.TotalMinutes;

                            string sureYazisi = "";

                            // For 135 minutes, saat is 2 and faz is 135 - 120 = 15, giving "(2
                            // saat 15 daq)". For 45 minutes, saat is 0 and the label is "(45
                            // daq)".
                            if (saat > 0)
                            {
                                var faz = dkk - (60 * saat);
                                sureYazisi = "(" + saat + " saat " + faz + " daq)";
                            }
                            else
                            {
                                sureYazisi = "(" + dkk + " daq)";
                            }

                            item.UrunAdi += " " + sureYazisi;

                            // Quantity becomes elapsed time in hours, whatever the price, 0
                            // included. For example, 90 minutes gives 1.5.
                            var saatMiktari = (decimal)dk / 60;
                            var aciklama = sureYazisi;

                            // The three statements run in this order, so the update of Miktar and
                            // Aciklama happens while the named trigger on frFis is disabled. Both
                            // values are put into the SQL text through Format.Dec and Format.Str.
                            // Only the database row gets the new quantity; the returned item keeps
                            // the Miktar it was loaded with, though its UrunAdi carries the label.
                            Exec(con, "ALTER TABLE frFis DISABLE TRIGGER trg_ListCari_frFis_Update");
                            Exec(con, string.Format("update frFis set Miktar = {0}, Aciklama = {1} where Id = {2}", Format.Dec(saatMiktari), Format.Str(aciklama), item.FisId));
                            Exec(con, "ALTER TABLE frFis ENABLE TRIGGER trg_ListCari_frFis_Update");
                        }
                    }
                }

                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<AdisyonModel>();
            }
        }

        /// <summary>
        /// Returns the frFis row with this Id. It returns null when no row matches or the query
        /// fails.
        /// </summary>
        public static frFis FisIdToFis(SqlConnection con, int fisId)
        {
            try
            {
                var s = string.Format("select * from frFis where Id = {0}", fisId);
                var fis = con.Query<frFis>(s).FirstOrDefault();
                return fis;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Inner joins keep only lines whose product and category exist, while the table join is a
        /// left join, so takeaway lines keep an empty Masa. The other names come from subqueries
        /// that default to an empty string. Tutar is Miktar times SatisFiyat. The range runs
        /// inclusively from bas to the value Tarih.GunSonu gives for bit, and only lines with
        /// KasiyerId above 0 are returned.
        /// </summary>
        public static List<FisDetaylar> FisDetaylar(SqlConnection con, DateTime bas, DateTime bit)
        {
            try
            {
                var s = string.Format(@"select
                                f.*,
                                u.UrunAdi,
                                ktg.Kategori,
                                isnull((m.Masa),'') as Masa,
                                isnull(((select isnull((Salon),'') from frSalon where Id = m.SalonId)),'') as Salon,
                                isnull(((select isnull((Ad),'') from frKullanici where Id = f.GarsonId)),'') as Garson,
                                isnull(((select isnull((Ad),'') from frKullanici where Id = f.KasiyerId)),'') as Kasiyer,
                                isnull(((select isnull((Ad),'') from frCari where Id = f.CariId)),'') as Cari,
                                isnull(((select isnull((Ad),'') from frCari where Id = f.SubeId)),'') as Sube,
                                (f.Miktar * f.SatisFiyat) as Tutar
                                from frFis f
                                inner join frUrun u on u.Id = f.UrunId
                                inner join frKategori ktg on ktg.Id = u.KategoriId
                                left join frMasa m on m.Id = f.MasaId
                                where f.Tarih between '{0}' and '{1}'
                                and f.KasiyerId > 0", bas.ToString("yyyy-MM-dd HH:mm:ss"), Tarih.GunSonu(bit).ToString("yyyy-MM-dd HH:mm:ss"));

                var lst = con.Query<FisDetaylar>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<FisDetaylar>();
            }
        }

        public static List<ListRecete> ListRecete(SqlConnection con)
        {
            try
            {
                // Each recipe detail row is returned as the original quantity, unit and product,
                // then the used quantity, unit and product. The constant texts 'için' and
                // 'gerekiyor' fill the icin and gerekiyor columns. The two inner joins drop rows
                // whose original or used product is missing from frUrun.
                var s = string.Format(@"select
                                rd.OrjMiktar as OrjinalMiktar,
                                (select Birim from frBirim where Id = rd.OrjBirimId) as OrjinalBirim,
                                (select UrunAdi from frUrun where Id = rd.OrjUrunId) as OrjinalUrun,
                                'için' as icin,
                                rd.KullanilanMiktar as KullanilanMiktar,
                                (select Birim from frBirim where Id = rd.KullanilanBirimId) as KullanilanBirim,
                                (select UrunAdi from frUrun where Id = rd.KullanilanUrunId) as KullanilanUrun,
                                'gerekiyor' as gerekiyor
                                from frReceteDetay rd
                                inner join frUrun u on u.Id = rd.OrjUrunId
								inner join frUrun uu on uu.Id = rd.KullanilanUrunId");

                var lst = con.Query<ListRecete>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<ListRecete>();
            }
        }

        /// <summary>
        /// Like FisIdToFis, but when Aciklama begins with "66" the text is passed to
        /// BarkodCekTepsi. If that finds a record, its Koli replaces Aciklama in the returned
        /// object only. Otherwise Aciklama stays as stored.
        /// </summary>
        public static frFis FisDetayBilgi(SqlConnection con, int fisId)
        {
            try
            {
                var s = string.Format("select * from frFis where Id = {0}", fisId);
                var fis = con.Query<frFis>(s).FirstOrDefault();
                if (fis != null)
                {
                    if (fis.Aciklama != null && fis.Aciklama.StartsWith("66"))
                    {
                        var t = BarkodCekTepsi(con, fis.Aciklama);
                        if (t != null)
                        {
                            fis.Aciklama = t.Koli;
                        }
                    }
                }
                return fis;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the payments for a receipt number in a branch. The BolgeNo condition is added
        /// only when bolge is above 0, matching the line filter in AdisyonModelle.
        /// </summary>
        public static List<frOdeme> OdemeBilgi(SqlConnection con, int fisNo, int subeId, int bolge)
        {
            try
            {
                var s = string.Format("select * from frOdeme where FisNo = {0} and SubeId = {1} ", fisNo, subeId);
                if (bolge > 0)
                {
                    s += string.Format(" and BolgeNo = {0} ", bolge);
                }
                var lst = con.Query<frOdeme>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frOdeme>();
            }
        }

        /// <summary>
        /// Returns the active frCari rows with Tip 7.
        /// </summary>
        public static List<frCari> ListSube(SqlConnection con)
        {
            try
            {
                var lst = con.Query<frCari>("select * from frCari where Aktif = 1 and Tip = 7").ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Returns active tables, each with its salon's name as SalonAdi, only for salons of Tip 1.
        /// Both the table and the salon must belong to Ayar.SubeId.
        /// </summary>
        public static List<frMasa> ListMasaForAz(SqlConnection con)
        {
            try
            {
                var s = string.Format(@"select m.*, s.Salon as SalonAdi from frMasa m
                                inner join frSalon s on s.Id = m.SalonId
                                where s.Tip = 1 and m.Aktif = 1 and m.SubeId = {0} and s.SubeId = {1}", Ayar.SubeId, Ayar.SubeId);
                var lst = con.Query<frMasa>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frMasa>();
            }
        }

        /// <summary>
        /// Returns the tables of salons of the given type in the current branch, inactive tables
        /// included. A salonId of 0 or less means every salon of that type.
        /// </summary>
        public static List<frMasa> ListMasa(SqlConnection con, SalonTipi tp, int salonId)
        {
            try
            {
                var s = string.Format(@"select m.* from frMasa m
                               inner join frSalon s on s.Id = m.SalonId
                               where s.Tip = {0} and s.SubeId = {1} and m.SubeId = {2}", (int)tp, Ayar.SubeId, Ayar.SubeId);
                if (salonId > 0)
                {
                    s += string.Format(" and s.Id = {0} ", salonId);
                }
                var lst = con.Query<frMasa>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frMasa>();
            }
        }

        /// <summary>
        /// Returns the tables of every salon type in the current branch. The user join is a left
        /// join, so tables with no AtananGarsonId still appear, with a null AtananGarson. A salonId
        /// of 0 or less keeps all salons.
        /// </summary>
        public static List<frMasa> ListMasa(SqlConnection con, int salonId)
        {
            try
            {
                var s = string.Format(@"select m.*, ag.Ad as AtananGarson from frMasa m
                               inner join frSalon s on s.Id = m.SalonId
                               left join frKullanici ag on ag.Id = m.AtananGarsonId
                               where s.SubeId = {0} and m.SubeId = {1}", Ayar.SubeId, Ayar.SubeId);
                if (salonId > 0)
                {
                    s += string.Format(" and s.Id = {0} ", salonId);
                }
                var lst = con.Query<frMasa>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frMasa>();
            }
        }

        public static frCari PaketCariBilgi(SqlConnection con, int fisNo)
        {
            try
            {
                // The result is mapped into frCari, so only the selected columns are filled.
                // OdemeTipi falls back to an empty string. Tarih comes from one frFis row with the
                // same FisNo, picked by top(1) with no ordering. The method returns null when no
                // frPaketFis row matches.
                var s = string.Format(@"select c.Ad, 
                                                            c.Adres, 
                                                            c.Gsm1, 
                                                            pf.SiparisNot,
                                                            ISNULL(((select Ad from frCari where Id = pf.OdemeTipiId)),'') as OdemeTipi,
                                                            (select top(1) Tarih from frFis where FisNo = pf.FisNo) as Tarih
                                                            from frPaketFis pf
                                                            inner join frCari c on c.Id = pf.CariId
                                                    where pf.FisNo = {0} and pf.SubeId = {1}", fisNo, Ayar.SubeId);

                var lst = con.Query<frCari>(s).FirstOrDefault();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns active frCari rows with Tip 5 and PosOdemeTipi 1 for the current branch code, in
        /// SiraNo order, each with an image joined from frCariResim on EkFiyatTipi. If Ayar.Subem
        /// is still null, reading Kod throws, the catch logs the error and the method returns an
        /// empty list.
        /// </summary>
        public static List<frCari> OdemeTipleri(SqlConnection con)
        {
            try
            {
                var s = @"select c.*, cr.Resim from frCari c 
                                  left join frCariResim cr on cr.Id = c.EkFiyatTipi
                                  where c.Aktif = 1 and c.Tip = 5 
                                  and c.PosOdemeTipi = 1 and c.SubeKodu = @SubeKodu
                                  order by c.SiraNo";
                var lst = con.Query<frCari>(s, new { SubeKodu = Ayar.Subem.Kod }).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frCari>();
            }
        }

        /// <summary>
        /// Returns the first active user whose Parola equals the argument. A null argument is sent
        /// as an empty string so the parameter always has a value. The method returns null when
        /// nothing matches.
        /// </summary>
        public static frKullanici ParoladanKullanici(SqlConnection con, string parola)
        {
            try
            {
                var lst = con.Query<frKullanici>("select * from frKullanici where Parola = @Parola and Aktif = 1", new { Parola = parola ?? "" }).FirstOrDefault();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// An IptalSuresi of 0 means no time limit, so the method returns true without reading the
        /// receipt. Otherwise it returns true only if the receipt exists and is younger than
        /// IptalSuresi minutes. With a limit of 10, a receipt 7 minutes old gives true and one 12
        /// minutes old gives false. A missing receipt gives false.
        /// </summary>
        public static bool FisIptalEdilebilir(SqlConnection con, int fisId)
        {
            var kul = KullaniciGetir(con);
            if (kul.IptalSuresi == 0) return true;

            try
            {
                var s = string.Format("select * from frFis where Id = {0}", fisId);

                var fis = con.Query<frFis>(s).FirstOrDefault();
                if (fis != null)
                {
                    if ((DateTime.Now - fis.Tarih).TotalMinutes < kul.IptalSuresi)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Returns the row for Login.KullaniciId. It returns null when there is no such user or the
        /// query fails.
        /// </summary>
        public static frKullanici KullaniciGetir(SqlConnection con)
        {
            try
            {
                var lst = con.Query<frKullanici>("select * from frKullanici where Id = @Id", new { Id = Login.KullaniciId }).FirstOrDefault();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// The card text is split on 'ş'. The part after the first 'ş', up to its first '-', is
        /// looked up as KartNo among active users. For example, "abcş1234-xy" looks up "1234". An
        /// empty input, a text with no 'ş', or an empty number returns null. A null input makes
        /// Split throw, and the catch then returns null.
        /// </summary>
        public static frKullanici KartNodanKullanici(SqlConnection con, string _kartNo)
        {
            try
            {
                if (_kartNo != "")
                {
                    var parcalar = _kartNo.Split('ş');
                    if (parcalar.Length > 1)
                    {
                        var sonrasi = parcalar[1];

                        var noParcalari = sonrasi.Split('-');

                        var no = noParcalari[0];
                        if (no != "")
                        {
                            var lst = con.Query<frKullanici>("select * from frKullanici where KartNo = @KartNo and Aktif = 1", new { KartNo = no }).FirstOrDefault();
                            return lst;
                        }
                    }
                }
                return null;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        public static List<frHizliMenu> HizliMenuKategDoldur(SqlConnection con)
        {
            try
            {
                // The join to frUrun keeps only quick menus that have at least one active product
                // with Pos = 1. The GROUP BY collapses the duplicate rows the join makes, and the
                // list is then sorted by SiraNo in memory.
                var s = @"select h.Id, h.HizliMenu, h.SiraNo from frHizliMenu h 
                                    inner join frUrun u on u.HizliMenuId = h.Id 
                                    where h.Aktif = 1 and u.Pos = 1 and u.Aktif = 1
                                    group by h.Id, h.HizliMenu, h.SiraNo";

                var lst = con.Query<frHizliMenu>(s).ToList();

                var rt = lst.OrderBy(u => u.SiraNo).ToList();

                return rt;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frHizliMenu>();
            }
        }

        /// <summary>
        /// Sorts the procedure's categories by SiraNo. For a logged-in user with YetkiTipi 4,
        /// categories marked GarsonGormesin are removed. With no logged-in user, the full list is
        /// returned.
        /// </summary>
        public static List<frKategori> KategDoldur(SqlConnection con)
        {
            try
            {
                var l = con.Query<frKategori>("SP_KategDoldur", null, null, true, Int32.MaxValue, CommandType.StoredProcedure).OrderBy(u => u.SiraNo).ToList();

                if (Login.Kullanicim != null)
                {
                    if (Login.Kullanicim.YetkiTipi == 4)
                    {
                        l = l.Where(u => u.GarsonGormesin == false).ToList();
                    }
                }

                return l;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKategori>();
            }
        }

        public static List<frKategori> ListKateg(SqlConnection con)
        {
            try
            {
                // Returns all active categories in whatever order SQL Server returns them, since
                // the query has no ORDER BY.
                string s = string.Format("select * from frKategori where Aktif = 1");
                var lst = con.Query<frKategori>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKategori>();
            }
        }

        /// <summary>
        /// Looks for an invoice in the current branch and series with the next number,
        /// Ayar.FaturaSira + 1. For example, a FaturaSira of 41 searches for SiraNo '42'. The
        /// increment changes only the local copy, so Ayar.FaturaSira stays the same. The method
        /// returns the invoice if that number is already used, and null otherwise.
        /// </summary>
        public static frFatura FaturaSorBySeriSira(SqlConnection con)
        {
            try
            {
                int sira = Ayar.FaturaSira;
                var s = string.Format("select * from frFatura where SubeId = {0} and SeriNo = @SeriNo and SiraNo = '{1}'", Ayar.SubeId, ++sira);
                var lst = con.Query<frFatura>(s, new { SeriNo = Ayar.FaturaSeri }).FirstOrDefault();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        public static List<frKasaDevir> ListKasaDevir(SqlConnection con, DateTime trh, int subeId)
        {
            try
            {
                // Only the date part of trh goes into the text, so the cutoff is midnight at the
                // start of that day. Rows from that day itself are left out.
                var s = string.Format("select * from frKasaDevir where Tarih < '{0}' and SubeId = {1}", trh.ToString("yyyy-MM-dd"), subeId);
                var lst = con.Query<frKasaDevir>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frKasaDevir>();
            }
        }

        public static List<frLog> ListLog(SqlConnection con)
        {
            try
            {
                // Returns every frLog row with the newest Id first, with no row limit.
                string s = string.Format("select * from frLog order by Id desc");
                var lst = con.Query<frLog>(s).ToList();
                return lst;
            }
            catch (Exception hata)
            {
                Log.Yzdb(con, hata, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frLog>();
            }
        }
    }
}
