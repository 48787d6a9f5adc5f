/*
 * Builds a one-day cash and bank summary for a branch. KasaDetayCek loads the day's cash
 * movements, transfers, bank fees and cheque payments into one KasaHareketleri list, then lets
 * PosNakitHesapla and kkCirolarHesapla append POS income rows to that same list. All totals and
 * per-category movement lists are then derived by filtering that shared list on FisTipiId,
 * IsGiris, Tip and the branch fields. The day's totals are passed to EU.KasaDevir, and carry-over
 * balances come from the records ListKasaDevir returns plus the bank opening balances. The two
 * helpers must run after the list is filled and before the totals, since they only append to it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Dapper;
using System.Linq;
using static Lib.Enums;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns null on any exception after logging it, so callers must check for null;
        /// otherwise gunBakiye and bankaBakiye hold the closing cash and bank balances for the day
        /// of trh.
        /// </summary>
        public static KasaDetay KasaDetayCek(SqlConnection con, DateTime trh, int subeId)
        {
            try
            {
                KasaDetay kd = new KasaDetay();
                kd.Tarih = trh;
                kd.SubeId = subeId;
                // GunBasi and GunSonu of the same date limit every fetch to that one day, and each
                // filter below repeats the same range.
                kd.KasaHareketleri = KasaHareketleri(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih), 0, subeId);
                kd.VirmanHareketleri = VT.VirmanHareketleri(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih), subeId);
                // VirmanHareketleri, BankaMasraflari and CekOdemeleri keep their own properties
                // but are also merged into KasaHareketleri, which is the list every total below
                // reads apart from the cheque total at the end.
                kd.KasaHareketleri.AddRange(kd.VirmanHareketleri);
                kd.BankaMasraflari = VT.BankaMasraflari(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih), subeId);
                kd.KasaHareketleri.AddRange(kd.BankaMasraflari);
                // Unlike the other fetches, no subeId is passed here.
                kd.CekOdemeleri = VT.CekOdemelerForKasa(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih));
                kd.KasaHareketleri.AddRange(kd.CekOdemeleri);
                // Must run after all fetches are merged and before the totals, because it appends
                // a Nakit-typed POS cash row that the gunGelir filter picks up.
                kd = PosNakitHesapla(con, kd);
                // kkCirolarHesapla, like PosNakitHesapla, hands kd back on failure after logging.
                kd = kkCirolarHesapla(con, kd);
                // Cash income counts incoming rows except FisTipiId 99 and Tip Banka, so the
                // per-payment-type POS rows from kkCirolarHesapla (Tip Banka) are left out here
                // and land in bankaGiris instead.
                kd.gunGelir = kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId != 99 && u.Tip != "Banka").Sum(u => u.Tutar);//nakit gelir
                // Cash expense takes every outgoing row except FisTipiId 99; FisTipiId 98 rows are
                // then subtracted back out and counted in bankaCikis.
                kd.gunGider = kd.KasaHareketleri.Where(u => !u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId != 99).Sum(u => u.Tutar);//nakit gider
                //karışık çıkıyor banka giriş çıkış olan parçalara böldük
                kd.gunGider -= kd.KasaHareketleri.Where(u => u.FisTipiId == 98 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih)).Sum(u => u.Tutar);
                // FisTipiId 8 rows are split by direction: incoming ones raise gunGelir and
                // bankaCikis, outgoing ones raise bankaGiris.
                kd.gunGelir += kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).Sum(u => u.Tutar);//nakit gelir banka çıkıyor
                kd.bankaGiris += kd.KasaHareketleri.Where(u => !u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).Sum(u => u.Tutar);//nakit çıkıyor banka giriyor
                kd.bankaGiris += kd.KasaHareketleri.Where(u => u.Cari == "POS KASASI" && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.GelirGider == "Gelir" && u.Tip == "Banka" && u.IsGiris).Sum(u => u.Tutar);
                // FisTipiId 99 rows count on the bank side only when their target or source is a
                // bank of this subeId; rows for other branches' banks add nothing.
                kd.bankaGiris += kd.KasaHareketleri.Where(u => u.FisTipiId == 99 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.HedefCariTip == (int)CariTip.Banka && u.HedefBankaSubeId == subeId).Sum(u => u.Tutar);//diğer subeden gelen nakiti buraya yazdık
                kd.bankaCikis += kd.KasaHareketleri.Where(u => u.FisTipiId == 99 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.KaynakCariTip == (int)CariTip.Banka && u.KaynakBankaSubeId == subeId).Sum(u => u.Tutar);//diğer subeye giden nakiti buraya yazdık
                kd.bankaCikis += kd.KasaHareketleri.Where(u => u.FisTipiId == 98 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih)).Sum(u => u.Tutar);
                kd.bankaCikis += kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).Sum(u => u.Tutar);//nakit gelir banka çıkıyor
                // Incoming FisTipiId 2 rows with a positive OdemeTipiId move from cash income to
                // bank income: a 150 row lowers gunGelir by 150 and raises bankaGiris by 150.
                kd.gunGelir -= kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 2 && u.OdemeTipiId > 0).Sum(u => u.Tutar);//kk tedivi
                kd.bankaGiris += kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 2 && u.OdemeTipiId > 0).Sum(u => u.Tutar);//kk tedivi ile satış yapılmışsa
                // These FisTipiId 99 rows were never in gunGider, so they affect bankaCikis only.
                // Aciklama must be non-null on outgoing FisTipiId 99 Gider rows, since StartsWith
                // on null throws and the method then returns null.
                kd.bankaCikis += kd.KasaHareketleri.Where(u => !u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 99 && u.GelirGider == "Gider" && u.Aciklama.StartsWith("Personel Ödemesi -")).Sum(u => u.Tutar);
                // Cheque payments reach bankaCikis only on the master branch with the CekSenet
                // module on.
                if (Ayar.Subem.MasterSube && Modul.CekSenet)
                    kd.bankaCikis += kd.CekOdemeleri.Where(u => u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih)).Sum(u => u.Tutar);//çek senet için

                // The movement lists reuse the filters of the totals above, but the FisTipiId 2
                // move, the personnel payments and the cheque payments have no list counterpart,
                // so a list's sum can differ from its total.
                kd.gunGelirHareketler = new List<KasaModel>();
                var normalGelir = kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId != 99 && u.Tip != "Banka").ToList();
                var bankatanKasa = kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).ToList();
                kd.gunGelirHareketler.AddRange(normalGelir);
                kd.gunGelirHareketler.AddRange(bankatanKasa);
                kd.gunGiderHareketler = new List<KasaModel>();
                var giderler = kd.KasaHareketleri.Where(u => !u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId != 99).ToList();
                kd.gunGiderHareketler.AddRange(giderler);
                kd.bankaGirisHareketler = new List<KasaModel>();
                var kasadanbanka = kd.KasaHareketleri.Where(u => !u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).ToList();
                var posBankaGirisHareketleri = kd.KasaHareketleri.Where(u => u.Cari == "POS KASASI" && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.GelirGider == "Gelir" && u.Tip == "Banka" && u.IsGiris).ToList();
                // Like the bank totals, these movement lists keep only this branch's banks.
                var subedenGelen = kd.KasaHareketleri.Where(u => u.FisTipiId == 99 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.HedefCariTip == (int)CariTip.Banka && u.HedefBankaSubeId == subeId).ToList();
                kd.bankaGirisHareketler.AddRange(kasadanbanka);
                kd.bankaGirisHareketler.AddRange(posBankaGirisHareketleri);
                kd.bankaGirisHareketler.AddRange(subedenGelen);
                kd.bankaCikisHareketler = new List<KasaModel>();
                var subeyeGiden = kd.KasaHareketleri.Where(u => u.FisTipiId == 99 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.KaynakCariTip == (int)CariTip.Banka && u.KaynakBankaSubeId == subeId).ToList();
                var bankaMasraflari = kd.KasaHareketleri.Where(u => u.FisTipiId == 98 && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih)).ToList();
                // bankadanKasaya is the incoming half of FisTipiId 8, mirroring kasadanbanka in
                // the bank-entry list.
                var bankadanKasaya = kd.KasaHareketleri.Where(u => u.IsGiris && u.Tarih >= Tarih.GunBasi(kd.Tarih) && u.Tarih <= Tarih.GunSonu(kd.Tarih) && u.FisTipiId == 8).ToList();
                kd.bankaCikisHareketler.AddRange(subeyeGiden);
                kd.bankaCikisHareketler.AddRange(bankaMasraflari);
                kd.bankaCikisHareketler.AddRange(bankadanKasaya);

                // The day's four totals are handed to EU.KasaDevir before ListKasaDevir is read
                // for the same date and branch, whose sums give the carry-over.
                frKasaDevir d = new frKasaDevir();
                d.BankaGelir = kd.bankaGiris;
                d.BankaGider = kd.bankaCikis;
                d.NakitGelir = kd.gunGelir;
                d.NakitGider = kd.gunGider;
                d.SubeId = kd.SubeId;
                d.Tarih = kd.Tarih;
                EU.KasaDevir(con, d, kd.Tarih);
                List<frKasaDevir> flistdbKasadevir = ListKasaDevir(con, kd.Tarih, kd.SubeId);
                decimal nKGb = flistdbKasadevir.Sum(u => u.NakitGelir);
                decimal nKGd = flistdbKasadevir.Sum(u => u.NakitGider);
                decimal bnkG = flistdbKasadevir.Sum(u => u.BankaGelir);
                decimal bnkD = flistdbKasadevir.Sum(u => u.BankaGider);
                List<frCari> flistBankaAcilis = BankaAcilisBakiyeTpl(con, kd.SubeId, Ayar.Subem.Kod);
                decimal abTopla = flistBankaAcilis.Sum(u => u.AB);
                decimal aaTopla = flistBankaAcilis.Sum(u => u.AA);
                // Opening bank balance is AB minus AA, negated when AA sums below zero: AB 300
                // with AA 100 gives 200; AB 300 with AA -100 gives 400, then -400.
                decimal bankaAcilisBakiyeToplam = abTopla - aaTopla;
                if (aaTopla < 0) bankaAcilisBakiyeToplam *= -1;

                kd.devir = nKGb - nKGd;
                kd.bankaDevir = bnkG - bnkD + bankaAcilisBakiyeToplam;
                // Closing balance is carry-over plus income minus expense: devir 1000, gunGelir
                // 500 and gunGider 300 give 1200; bankaBakiye follows the same pattern with
                // bankaDevir.
                kd.gunBakiye = kd.devir + kd.gunGelir - kd.gunGider;
                kd.bankaBakiye = kd.bankaDevir + kd.bankaGiris - kd.bankaCikis;
                
                return kd;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                return null;
            }
        }
        /// <summary>
        /// Adds one Nakit POS row for the day's cash POS sales; with the Pos module off it sets
        /// posNakit to 0 and adds nothing.
        /// </summary>
        public static KasaDetay PosNakitHesapla(SqlConnection con, KasaDetay kd)
        {
            try
            {
                if (!Modul.Pos) { kd.posNakit = 0; return kd; }
                kd.posNakit = RaporModel.SatisOdemeTipiToplam(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih), SatisOdemeTuru.Nakit, kd.SubeId, true, true);
                // A zero or negative total adds no row.
                if (kd.posNakit > 0)
                {
                    // IsGiris true and Tip Nakit make this row count in gunGelir; its SubeId comes
                    // from Ayar.SubeId, not kd.SubeId.
                    var hareket = new KasaModel
                    {
                        Tutar = kd.posNakit,
                        Aciklama = "Pos Satış Nakit Geliri",
                        SafDeger = kd.posNakit,
                        IsGiris = true,
                        Tarih = kd.Tarih,
                        SubeId = Ayar.SubeId,
                        IslemTuru = "Girdi",
                        Cari = "POS KASASI",
                        Hedef = "KASA",
                        GelirGider = "Gelir",
                        Tip = "Nakit"
                    };
                    kd.KasaHareketleri.Add(hareket);
                }
                return kd;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // On failure kd is returned as it stands, so KasaDetayCek carries on with the POS
                // cash row possibly missing.
                return kd;
            }
        }

        /// <summary>
        /// Adds one bank-typed POS income row per payment type; with Pos off kkCirolar becomes an
        /// empty list, so it is not left unset for callers.
        /// </summary>
        public static KasaDetay kkCirolarHesapla(SqlConnection con, KasaDetay kd)
        {
            try
            {
                if (!Modul.Pos) { kd.kkCirolar = new List<rprCiroOdemeTipleri>(); return kd; }
                kd.kkCirolar = RaporModel.OdemeTipleriCirolar(con, Tarih.GunBasi(kd.Tarih), Tarih.GunSonu(kd.Tarih), kd.SubeId);
                if (kd.kkCirolar.Count > 0)
                {
                    foreach (var item in kd.kkCirolar)
                    {
                        // Cari POS KASASI, GelirGider Gelir, Tip Banka and IsGiris true match the
                        // POS bank-income filter in KasaDetayCek, so these amounts go to
                        // bankaGiris, not gunGelir. Hedef is null when CariBilgi returns null, and
                        // each item makes its own CariBilgi call.
                        var hareket = new KasaModel
                        {
                            Tutar = item.Tutar,
                            Aciklama = item.OdemeTipi + " Pos Satış Geliri",
                            SafDeger = item.Tutar,
                            IsGiris = true,
                            Tarih = kd.Tarih,
                            SubeId = Ayar.SubeId,
                            IslemTuru = "Girdi",
                            Cari = "POS KASASI",
                            Hedef = VT.CariBilgi(con, item.CariId)?.Ad,
                            GelirGider = "Gelir",
                            Tip = "Banka"
                        };
                        kd.KasaHareketleri.Add(hareket);
                    }

                }
                return kd;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, "");
                // Rows added before the exception stay in KasaHareketleri.
                return kd;
            }
        }
    }
}
