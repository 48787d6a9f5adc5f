/*
 * Builds an account statement for one account, one branch and one date range. It first gathers
 * movement rows from many sources into one working list: invoice lines, sale receipts, discounts,
 * returns, cash entries, salary accruals, POS payments, branch and bank transfers, bank charges,
 * cheques, credit receipts and shipments. An opening figure comes from CariBilgiBakiyeli. A single
 * pass over the working list, in date order, then sets each row's Borc or Alacak and keeps a
 * running Bakiye. For a Cari-type account, the method instead calls itself for each child account
 * and returns the merged child rows with a recomputed balance. Any exception is logged through
 * Log.Yzdb and yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Dapper;
using static Lib.Enums;
using CariTipi = Lib.Enums.CariTip;
using FaturaTipi = Lib.Enums.FaturaTip;
using Newtonsoft.Json;
using RestSharp;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.WebSockets;

namespace Lib
{
    public partial class VT
    {
        /// <summary>
        /// Returns the statement rows sorted by Tarih, with Sira numbered from 1 in that order.
        /// When the opening figure is nonzero, the rows start with an opening row. An error
        /// anywhere, including inside a recursive child call, ends in the catch and returns an
        /// empty list.
        /// </summary>
        public static List<CariHareket> CariHareket(SqlConnection con, int cariId, DateTime bas, DateTime bit, int subeId)
        {
            try
            {
                List<CariHareket> returnList = new List<CariHareket>();
                // bit is replaced by Tarih.GunSonu before any query runs. Every query below, and
                // each recursive child call, gets this adjusted value.
                bit = Tarih.GunSonu(bit);
                // Despite its name, this list gathers rows from every source below: receipts,
                // cash, transfers, cheques and more. The balance pass near the end reads only this
                // list.
                List<CariHareket> faturaDetayGiden = new List<CariHareket>();
                // The rows from this query serve to find which invoices touch the account. Only
                // item.FaturaId is read from them; the line data itself comes from FaturaDuzenle
                // below. The query requires positive Fiyat, positive Miktar and Sevk = 0.
                string sorguFaturaDetay = @"select
                                    fd.Id as FaturaDetayId,
                                    fd.Parca,
                                    f.Tarih,
                                    fd.Miktar,
                                    fd.Fiyat,
                                    fd.BirimId,
                                    fd.UrunId,
                                    fd.Aciklama,
                                    fd.FaturaId,
                                    f.CariId,
                                    f.KdvDahil,
                                    f.SeriNo,
                                    f.SiraNo,
                                    f.Tip,
                                    fd.KdvOran as KdvOrani
                                    from frFaturaDetay fd
                                    inner join frFatura f on f.Id = fd.FaturaId
                                    inner join frUrun u on u.Id = fd.UrunId
                                    where CariId = @CariId
                                    and f.SubeId = @SubeId
                                    and f.Tarih between @Bas and @Bit
                                    and fd.Fiyat > 0
                                    and fd.Miktar > 0
                                    and f.Sevk = 0
                                    order by f.Tarih";
                // Dates are sent as "yyyy-MM-dd HH:mm:ss" strings for SQL Server to convert.
                // BETWEEN includes both ends.
                List<CariHareket> fdList = con.Query<CariHareket>(sorguFaturaDetay, new
                {
                    CariId = cariId,
                    SubeId = subeId,
                    Bas = bas.ToString("yyyy-MM-dd HH:mm:ss"),
                    Bit = bit.ToString("yyyy-MM-dd HH:mm:ss")
                }).ToList();
                // The query returns one row per invoice line, so a FaturaId repeats. The lookup
                // expands each invoice only once. For example, if invoice 7 has three matching
                // lines, the first row loads the whole invoice, and the next two find rows with
                // FaturaId 7 and are skipped.
                foreach (var item in fdList)
                {
                    CariHareket eklenmis = faturaDetayGiden.Where(u => u.FaturaId == item.FaturaId)
                        .FirstOrDefault();
                    if (eklenmis == null)
                    {
                        // Every line in fdd.FaturaDetayList is added, not only the lines the query
                        // matched. Their KdvliTutar is later preferred over Miktar times Fiyat.
                        FaturaDetayDuzen fdd = FaturaDuzenle(con, item.FaturaId);
                        foreach (frFaturaDetay fd in fdd.FaturaDetayList)
                        {
                            // Tarih, CariId, SeriNo, SiraNo and Tip come from the invoice header,
                            // while KdvDahil and KdvOran come from the line. KasaHareketTipi is
                            // left at its default, so these rows reach the generic branch of the
                            // balance pass.
                            CariHareket fdm = new CariHareket()
                            {
                                FaturaId = item.FaturaId,
                                FaturaDetayId = fd.Id,
                                Parca = fd.Parca,
                                Tarih = fdd.Fatura.Tarih,
                                Miktar = fd.Miktar,
                                Fiyat = fd.Fiyat,
                                BirimId = fd.BirimId,
                                UrunId = fd.UrunId,
                                CariId = fdd.Fatura.CariId,
                                KdvDahil = fd.KdvDahil,
                                SeriNo = fdd.Fatura.SeriNo,
                                SiraNo = fdd.Fatura.SiraNo,
                                Tip = fdd.Fatura.Tip,
                                KdvOrani = fd.KdvOran,
                                KdvliTutar = fd.KdvliTutar,
                                Aciklama = fd.Aciklama,
                            };
                            faturaDetayGiden.Add(fdm);
                        }
                    }
                }

                // The carried balance is read from Ayar.IlkFis up to one minute before the start
                // of bas's day. Its Bakiye, AB and AA feed the opening figure below.
                frCari cari = CariBilgiBakiyeli(con, cariId, Ayar.IlkFis,
                    Tarih.GunBasi(bas).AddMinutes(-1));

                if (Modul.Sube)
                {
                    // For a store account, the same query text is run again with the two ids
                    // swapped. CariId gets subeId and SubeId gets cariId, which finds invoices
                    // recorded by the other branch that name this branch. Their lines are marked
                    // Iade = true so the balance pass can mirror their direction.
                    if (cari.Tip == (int)CariTipi.Magaza)
                    {
                        string sorguFaturaDetayIade = @"select
                                    fd.Id as FaturaDetayId,
                                    fd.Parca,
                                    f.Tarih,
                                    fd.Miktar,
                                    fd.Fiyat,
                                    fd.BirimId,
                                    fd.UrunId,
                                    fd.Aciklama,
                                    fd.FaturaId,
                                    f.CariId,
                                    f.KdvDahil,
                                    f.SeriNo,
                                    f.SiraNo,
                                    f.Tip,
                                    fd.KdvOran as KdvOrani
                                    from frFaturaDetay fd
                                    inner join frFatura f on f.Id = fd.FaturaId
                                    inner join frUrun u on u.Id = fd.UrunId
                                    where CariId = @CariId
                                    and f.SubeId = @SubeId
                                    and f.Tarih between @Bas and @Bit
                                    and fd.Fiyat > 0
                                    and fd.Miktar > 0
                                    and f.Sevk = 0
                                    order by f.Tarih";
                        List<CariHareket> fdListIade = con.Query<CariHareket>(sorguFaturaDetayIade, new
                        {
                            CariId = subeId,
                            SubeId = cariId,
                            Bas = bas.ToString("yyyy-MM-dd HH:mm:ss"),
                            Bit = bit.ToString("yyyy-MM-dd HH:mm:ss")
                        }).ToList();
                        foreach (var item in fdListIade)
                        {
                            // The lookup covers everything collected so far, including the first
                            // query's invoices. An invoice found by both queries is therefore
                            // expanded once, without the Iade flag.
                            CariHareket eklenmis = faturaDetayGiden.Where(u => u.FaturaId == item.FaturaId)
                                .FirstOrDefault();
                            if (eklenmis == null)
                            {
                                FaturaDetayDuzen fdd = FaturaDuzenle(con, item.FaturaId);
                                foreach (frFaturaDetay fd in fdd.FaturaDetayList)
                                {
                                    CariHareket fdm = new CariHareket()
                                    {
                                        FaturaId = item.FaturaId,
                                        FaturaDetayId = fd.Id,
                                        Parca = fd.Parca,
                                        Tarih = fdd.Fatura.Tarih,
                                        Miktar = fd.Miktar,
                                        Fiyat = fd.Fiyat,
                                        BirimId = fd.BirimId,
                                        UrunId = fd.UrunId,
                                        CariId = fdd.Fatura.CariId,
                                        KdvDahil = fd.KdvDahil,
                                        SeriNo = fdd.Fatura.SeriNo,
                                        SiraNo = fdd.Fatura.SiraNo,
                                        Tip = fdd.Fatura.Tip,
                                        KdvOrani = fd.KdvOran,
                                        KdvliTutar = fd.KdvliTutar,
                                        Aciklama = fd.Aciklama,
                                        Iade = true
                                    };
                                    faturaDetayGiden.Add(fdm);
                                }
                            }
                        }
                    }
                }


                // acilis is the running balance, where positive means Borc exceeds Alacak.
                // borcHaraket and alacakHareket put the carried balance onto the matching side of
                // the opening row.
                decimal acilis = 0;
                decimal borcHaraket = 0;
                decimal alacakHareket = 0;
                Boolean AcilisSifirlanmissa = false;

                // After the first receipt date, a nonzero carried balance becomes the opening
                // figure and sets the flag. For example, Bakiye -250 gives acilis -250 and
                // alacakHareket 250. A carried balance of zero leaves the flag false, so AB minus
                // AA is used instead.
                if (bas > Ayar.IlkFis)
                {
                    if (cari.Bakiye != 0)
                    {
                        AcilisSifirlanmissa = true;
                    }
                    if (cari.Bakiye < 0)
                    {
                        acilis = cari.Bakiye;
                        alacakHareket = -cari.Bakiye;
                    }
                    if (cari.Bakiye > 0)
                    {
                        acilis = cari.Bakiye;
                        borcHaraket = cari.Bakiye;
                    }
                }

                // Both branches add AB minus AA. For example, AB 300 and AA 120 add 180, while AB
                // 100 and AA 400 subtract 300.
                if (AcilisSifirlanmissa == false)
                {
                    if (cari.AB >= cari.AA)
                    {
                        acilis += cari.AB - cari.AA;
                    }
                    else
                    {
                        acilis -= (cari.AA - cari.AB);
                    }
                }


                // An opening row is added only when the opening figure is nonzero. Its date is
                // never earlier than Ayar.IlkFis. Its Borc less its Alacak is the opening figure:
                // the carried balance already holds AB and AA, so they are not added to it.
                if (acilis != 0)
                {
                    CariHareket acilisModel = new CariHareket()
                    {
                        Aciklama = "Açılış Bakiyesi",
                        Borc = (AcilisSifirlanmissa ? 0 : cari.AB) + borcHaraket,
                        Alacak = (AcilisSifirlanmissa ? 0 : cari.AA) + alacakHareket,
                        Bakiye = acilis,
                        Tarih = bas > Ayar.IlkFis ? bas : Ayar.IlkFis
                    };
                    returnList.Add(acilisModel);
                }

                // A sale receipt is kept only if none of its payments has OdemeTipiId 99.
                // OdemeBilgi runs once per receipt.
                List<CariHareket> veresiyesizFisler = new List<CariHareket>();

                var fisler = SatisFisler(con, cariId, bas, bit, subeId, false);
                foreach (CariHareket item in fisler)
                {
                    List<frOdeme> veresiyeOdemeler = OdemeBilgi(con, item.FisNo, subeId, 0)
                                    .Where(u => u.OdemeTipiId == 99)
                                    .ToList();


                    if (veresiyeOdemeler.Count == 0)
                    {
                        veresiyesizFisler.Add(item);
                    }
                }

                faturaDetayGiden.AddRange(veresiyesizFisler);



                // Discounts and returned receipts are added as returned, with no payment filter.
                var iskonto = SatisFisIskontolar(con, cariId, bas, bit, subeId);
                faturaDetayGiden.AddRange(iskonto);

                var fisIadeler = SatisFisler(con, cariId, bas, bit, subeId, true);
                faturaDetayGiden.AddRange(fisIadeler);

                // A cash entry with IsGiris set goes to Alacak; one without it goes to Borc. The
                // Tahsilat type sends these rows to the simple Borc-or-Alacak rule in the balance
                // pass. Aciklama is "Tahsilat " or "Ödeme ", followed by the entry's own text when
                // that text is not empty.
                List<KasaModel> kasaHareketleri = KasaHareketleri(con, bas, bit, cari.Id, subeId);
                foreach (KasaModel kasaModel in kasaHareketleri)
                {
                    CariHareket kh = new CariHareket()
                    {
                        Tarih = kasaModel.Tarih,
                        Tutar = kasaModel.Tutar,
                        KasaHareketTipi = (int)KasaHareketTipi.Tahsilat,
                        Miktar = kasaModel.Tutar,
                        IsGiris = kasaModel.IsGiris,
                        Borc = kasaModel.IsGiris ? 0 : kasaModel.Tutar,
                        Alacak = kasaModel.IsGiris ? kasaModel.Tutar : 0,
                        Aciklama = kasaModel.Aciklama == "" ? (kasaModel.IsGiris ? "Tahsilat " : "Ödeme ") : (kasaModel.IsGiris ? "Tahsilat " : "Ödeme ") + kasaModel.Aciklama,
                        UrunAdi = (kasaModel.IsGiris ? "Tahsilat " : "Ödeme ") + kasaModel.Aciklama,
                        KasaHareketId = kasaModel.KasaHareketId,
                    };
                    faturaDetayGiden.Add(kh);

                }
                // For a salary account, each accrual record can add an Alacak row for Tahakkuk and
                // a Borc row for a bank payment. The bank payment row needs BankaId > 0 and a bank
                // record that is found.
                if (cari.Tip == (int)CariTipi.Maas)
                {
                    List<frPersonelHakedis> phakList = ListPersonelHakedis(con, bas, bit, cari.Id);
                    foreach (var phak in phakList)
                    {
                        // The month name comes from the current UI culture, indexed by AyId - 1.
                        // AyId 1 gives the first month, and AyId 0 or below throws, which the
                        // catch turns into an empty list.
                        string ayAdi = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.MonthNames[phak.AyId - 1];
                        if (phak.Tahakkuk > 0)
                        {
                            CariHareket ch = new CariHareket()
                            {
                                Tarih = phak.Tarih,
                                Aciklama = phak.Tarih.ToString("yyyy") + "-" + ayAdi + " MAAŞ",
                                Tutar = phak.Tahakkuk,
                                Alacak = phak.Tahakkuk,
                                KasaHareketTipi = (int)KasaHareketTipi.MaasTahakkuk,
                            };
                            faturaDetayGiden.Add(ch);

                        }
                        if (phak.BankaOdeme > 0 && phak.BankaId > 0)
                        {
                            frCari banka = CariBilgi(con, phak.BankaId);
                            if (banka != null)
                            {
                                CariHareket ch = new CariHareket()
                                {
                                    Tarih = phak.Tarih,
                                    Aciklama = phak.Tarih.ToString("yyyy") + "-" + ayAdi + " MAAŞ ÖDEMESİ " + banka.Ad,
                                    Tutar = phak.BankaOdeme,
                                    Borc = phak.BankaOdeme,
                                    KasaHareketTipi = (int)KasaHareketTipi.MaasBanka,
                                };
                                faturaDetayGiden.Add(ch);
                            }
                        }
                    }
                }

                // Only a POS account whose SubeKodu equals the current branch's code gets these
                // rows. The lookup uses Ayar.SubeId rather than the subeId argument. Each receipt
                // payment becomes a Borc row.
                if (Modul.Pos)
                {
                    if (cari.Tip == (int)CariTipi.PosHesap)
                    {
                        if (cari.SubeKodu != "")
                        {
                            if (cari.SubeKodu == Ayar.Subem.Kod)
                            {
                                List<frOdeme> odm = ListOdeme(con, bas, bit, Ayar.SubeId, cari.Id);
                                foreach (frOdeme od in odm)
                                {

                                    CariHareket ch = new CariHareket()
                                    {
                                        Tarih = od.Tarih,
                                        Tutar = od.Tutar,
                                        Aciklama = od.FisNo + " fiş tahsilatı",
                                        Borc = od.Tutar,
                                        Alacak = 0,
                                        KasaHareketTipi = (int)KasaHareketTipi.PosVeresiyeFiseBagli
                                    };
                                    faturaDetayGiden.Add(ch);
                                }
                            }
                        }
                    }
                }

                //SUBE HAREKETLERI
                if (Modul.Sube)
                {
                    if (cari.Tip == (int)CariTipi.Magaza)
                    {
                        // A store account is matched to a branch by id equality. Only the branch
                        // whose Id equals cari.Id, and which is not Ayar.SubeId, contributes its
                        // transfers as Borc rows.
                        var subeler = ListSube(con);
                        foreach (var sube in subeler)
                        {
                            if (sube.Id != Ayar.SubeId)
                            {
                                if (cari.Id == sube.Id)
                                {
                                    var subeVirmanlari = CariVirmanHareketleriGG(con, bas, bit, Ayar.SubeId, sube.Id,
                                        false);
                                    foreach (var sv in subeVirmanlari)
                                    {
                                        CariHareket ch = new CariHareket()
                                        {
                                            Tarih = sv.Tarih,
                                            Tutar = sv.Tutar,
                                            Aciklama = sv.Kaynak + " / " + sv.Hedef + " banka virman",
                                            Borc = sv.Tutar,
                                            Alacak = 0,
                                            KasaHareketTipi = (int)KasaHareketTipi.BankaVirman,
                                        };

                                        faturaDetayGiden.Add(ch);
                                    }
                                }
                            }
                        }
                    }
                    if (Modul.Pos)
                    {
                        // This block is not limited to store accounts. With both modules on,
                        // transfers for cari.Id are added as Alacak rows for any account type.
                        var subeVirmanlari = CariVirmanHareketleriGG(con, bas, bit, Ayar.SubeId, cari.Id, true);
                        foreach (var sv in subeVirmanlari)
                        {
                            CariHareket ch = new CariHareket()
                            {
                                Tarih = sv.Tarih,
                                Tutar = sv.Tutar,
                                Aciklama = sv.Kaynak + " / " + sv.Hedef + " banka virman",
                                Borc = 0,
                                Alacak = sv.Tutar,
                                KasaHareketTipi = (int)KasaHareketTipi.BankaVirman,
                            };

                            faturaDetayGiden.Add(ch);
                        }
                    }
                }


                // In these transfers, the account is Borc when it is the target and Alacak when it
                // is the source. When the target is a bank account, that bank's name is put before
                // the text. The Virman KasaHareketId sends these rows to the simple Borc-or-Alacak
                // rule in the balance pass.
                var virmanlar = CariVirmanHareketleri(con, bas, bit, cari.Id, subeId);
                foreach (frBankaHareket vr in virmanlar)
                {
                    if (vr.HedefBankaKodu != "")
                    {
                        if (vr.HedefId > 0)
                        {
                            frCari hedefCari = CariBilgi(con, vr.HedefId);
                            if (hedefCari != null)
                            {
                                if (hedefCari.Tip == (int)CariTipi.Banka)
                                {
                                    vr.Aciklama = hedefCari.Ad + " / " + vr.Aciklama;
                                }
                            }
                        }
                    }
                    CariHareket ch = new CariHareket()
                    {
                        Tarih = vr.Tarih,
                        Tutar = vr.Tutar,
                        Aciklama = "Virman - " + vr.Aciklama,
                        Borc = vr.HedefId == cari.Id ? vr.Tutar : 0,
                        Alacak = vr.KaynakId == cari.Id ? vr.Tutar : 0,
                        KasaHareketId = (int)SistemKasaId.Virman
                    };

                    // IsGiris is true when this account is the source and false when it is the
                    // target. If the account is both, the later check leaves it false.
                    if (vr.KaynakId == cari.Id)
                        ch.IsGiris = true;
                    if (vr.HedefId == cari.Id)
                        ch.IsGiris = false;

                    faturaDetayGiden.Add(ch);
                }

                if (Modul.Sube)
                {
                    if (cari.Tip == (int)CariTipi.Magaza)
                    {
                        // Here the branch id is the first account argument, and directions are
                        // read against subeId. subeId as target gives Alacak, and subeId as source
                        // gives Borc, with IsGiris set the same way.
                        var subeVirman = CariVirmanHareketleri(con, bas, bit, subeId, cari.Id);
                        foreach (var svir in subeVirman)
                        {
                            CariHareket ch = new CariHareket()
                            {
                                Tarih = svir.Tarih,
                                Tutar = svir.Tutar,
                                Aciklama = "Virman - " + svir.Aciklama,
                                Alacak = svir.HedefId == subeId ? svir.Tutar : 0,
                                Borc = svir.KaynakId == subeId ? svir.Tutar : 0,
                                KasaHareketId = (int)SistemKasaId.Virman
                            };
                            if (svir.KaynakId == subeId)
                                ch.IsGiris = false;
                            if (svir.HedefId == subeId)
                                ch.IsGiris = true;

                            faturaDetayGiden.Add(ch);
                        }
                    }
                }

                if (cari.Tip == (int)CariTipi.Banka)
                {
                    // Bank charges become Alacak rows, tagged with the BankaMasraf type so the
                    // balance pass takes their stored amounts as they are.
                    List<frBankaHareket> bankaMasraflari = BankaMasrafHareketler(con, bas, bit, cari.Id, subeId);
                    foreach (var b in bankaMasraflari)
                    {
                        CariHareket ch = new CariHareket()
                        {
                            Tarih = b.Tarih,
                            Tutar = b.Tutar,
                            Aciklama = "Masraf - " + b.Aciklama,
                            Borc = 0,
                            Alacak = b.Tutar,
                            KasaHareketId = 99,
                            KasaHareketTipi = (int)KasaHareketTipi.BankaMasraf,
                            IsGiris = false
                        };
                        faturaDetayGiden.Add(ch);
                    }

                    if (Ayar.Subem.MasterSube)
                    {
                        if (Modul.CekSenet)
                        {
                            // On the master branch with the cheque module on, cheques paid through
                            // this bank become Alacak rows.
                            var cekList = VerilenCekForBankaOdeme(con, cari.Id, bas, bit);
                            foreach (var c in cekList)
                            {
                                CariHareket ch = new CariHareket()
                                {
                                    Tarih = c.Tarih,
                                    Tutar = c.Tutar,
                                    Aciklama = c.Numara + " numaralı çek ödemesi",
                                    Borc = 0,
                                    Alacak = c.Tutar,
                                    KasaHareketTipi = (int)KasaHareketTipi.CekBankaOdendi,
                                    IsGiris = false
                                };
                                faturaDetayGiden.Add(ch);
                            }
                        }
                    }
                }

                //bankalardan gelen virmanlar

                if (Modul.Sube)
                {
                    // Incoming transfers are added as Borc rows. IsGiris is left at its default.
                    var gelenvirmanlar = CariVirmanHareketleriGelen(con, bas, bit, cari.Id, subeId);
                    foreach (frBankaHareket vrg in gelenvirmanlar)
                    {
                        CariHareket chg = new CariHareket()
                        {
                            Tarih = vrg.Tarih,
                            Tutar = vrg.Tutar,
                            Aciklama = "Virman - " + vrg.Aciklama,
                            Borc = vrg.Tutar,
                            KasaHareketId = (int)SistemKasaId.Virman
                        };
                        faturaDetayGiden.Add(chg);
                    }
                }

                if (Ayar.Subem.MasterSube)
                {
                    if (Modul.CekSenet)
                    {
                        // Cheque rows are added as returned. Rows whose type is
                        // CekCekVerilenEkstredeGozukur keep their own Borc and Alacak in the
                        // balance pass.
                        List<CariHareket> cek = ListCekForEkstre(con, cari.Id, bas, bit, subeId);
                        faturaDetayGiden.AddRange(cek);
                    }
                }

                if (Modul.Pos)
                {
                    // Each credit receipt's whole Tutar is moved to Borc, and " nolu satış fişi"
                    // is appended to its text.
                    List<CariHareket> veresiyeList = ListeleCariFisVeresiye(con, cari.Id, bas, bit);
                    foreach (var ch in veresiyeList)
                    {
                        ch.Aciklama = ch.Aciklama + " nolu satış fişi";
                        ch.Alacak = 0;
                        ch.Borc = ch.Tutar;
                    }
                    faturaDetayGiden.AddRange(veresiyeList);
                }

                // For a Cari-type account, the result is made only of its child accounts'
                // statements. Each child is listed by UstCari, run through this method
                // recursively, and has its rows prefixed with its name. Each child's opening row
                // is included, so its opening balance counts in the merged balance.
                if (cari.Tip == (int)CariTipi.Cari)
                {
                    List<CariHareket> returnAltCariList = new List<CariHareket>();
                    var altCariList = ListCariForTip(con, true, true, true, false, false, false, false, true)
                        .Where(u => u.UstCari == cari.Id)
                        .ToList();

                    foreach (var ac in altCariList)
                    {
                        List<CariHareket> acList = CariHareket(con, ac.Id, bas, bit, subeId)
                            .OrderBy(u => u.Tarih)
                            .ToList();
                        foreach (var ch in acList)
                        {
                            ch.Aciklama = ac.Ad + " - " + ch.Aciklama;
                        }

                        returnAltCariList.AddRange(acList);
                    }

                    // The balance is recomputed across the merged children in date order. For
                    // example, child rows Borc 100 then Alacak 40 give Bakiye 100 then 60. Sira
                    // is numbered again in the same order.
                    decimal bakiye = 0;
                    int altSira = 1;
                    foreach (var ch in returnAltCariList.OrderBy(u => u.Tarih).ToList())
                    {
                        ch.Sira = altSira++;
                        bakiye -= ch.Alacak;
                        bakiye += ch.Borc;
                        ch.Bakiye = bakiye;
                    }

                    // Sira and Bakiye were set on these same objects, so re-sorting keeps them.
                    // LINQ OrderBy is stable, so rows with equal dates keep the order used for
                    // numbering.
                    return returnAltCariList.OrderBy(u => u.Tarih).ToList();
                }

                if (Modul.Sevkiyat)
                {
                    if (cari.Tip != (int)CariTipi.Cari)
                    {
                        // Shipment rows are kept only when Miktar or Alacak is positive.
                        var scmList = SevkHareketleri(con, bas, bit, cari.Id);
                        foreach (CariHareket scm in scmList)
                        {
                            if (scm.Miktar > 0 || scm.Alacak > 0)
                            {
                                faturaDetayGiden.Add(scm);
                            }
                        }
                    }
                    else
                    {
                        var altCariList = ListCari(con, (int)CariTipi.Bayi, 1, false).Where(u => u.UstCari == cari.Id).ToList();
                        foreach (var ac in altCariList)
                        {
                            var scmList = SevkHareketleri(con, bas, bit, ac.Id);
                            foreach (CariHareket scm in scmList)
                            {
                                if (scm.Miktar > 0 || scm.Alacak > 0)
                                {
                                    scm.AltCari = ac.Ad;
                                    faturaDetayGiden.Add(scm);
                                }
                            }
                        }
                    }

                }



                // Rows are visited in date order, and acilis carries on from the opening figure.
                // The seven listed KasaHareketTipi values keep their stored Borc and Alacak and
                // have UrunAdi and Birim cleared. Every other row goes to the generic branch at
                // the end.
                if (faturaDetayGiden.Count > 0)
                {

                    foreach (CariHareket item in faturaDetayGiden.OrderBy(u => u.Tarih))
                    {
                        if (item.KasaHareketTipi == (int)KasaHareketTipi.CekCekVerilenEkstredeGozukur)
                        {
                            item.Borc = item.Borc;
                            item.Alacak = item.Alacak;
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Aciklama = item.Aciklama;
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.MaasTahakkuk)
                        {
                            item.Borc = item.Borc;
                            item.Alacak = item.Alacak;
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Aciklama = item.Aciklama;
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.MaasBanka)
                        {
                            item.Borc = item.Borc;
                            item.Alacak = item.Alacak;
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Aciklama = item.Aciklama;
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.BankaMasraf)
                        {
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.PosVeresiyeFiseBagli)
                        {
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.BankaVirman)
                        {
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else if (item.KasaHareketTipi == (int)KasaHareketTipi.UrunCikisi)
                        {
                            acilis -= item.Alacak;
                            acilis += item.Borc;
                            item.UrunAdi = "";
                            item.Birim = "";
                            item.Bakiye = acilis;
                            returnList.Add(item);
                        }
                        else
                        {
                            // The amount comes from KdvliTutar when that is positive. Otherwise it
                            // is Miktar times Fiyat, raised by KdvOrani when the row is not
                            // KdvDahil. For example, Miktar 2, Fiyat 50 and KdvOrani 20 give 100 ×
                            // 1.2 = 120.
                            if (item.KasaHareketTipi != (int)KasaHareketTipi.Tahsilat && item.KasaHareketId != (int)SistemKasaId.Virman)
                            {
                                if (item.Iade == false)
                                {
                                    decimal tutar = 0;
                                    if (item.KdvliTutar > 0)
                                    {
                                        tutar = item.KdvliTutar;
                                    }
                                    else
                                    {
                                        tutar = item.Miktar * item.Fiyat;

                                        if (!item.KdvDahil)
                                        {
                                            decimal oran = Convert.ToDecimal(item.KdvOrani);
                                            decimal np = 1 + (oran / 100);
                                            tutar = tutar * np;
                                        }
                                    }

                                    // A purchase invoice line goes to Alacak and lowers the
                                    // balance, as in the Iade branch below. Any other type (a sale
                                    // invoice, a receipt line) goes to Borc unless one of the two
                                    // cases below applies.
                                    if (item.Tip == (int)FaturaTipi.Alis)
                                    {
                                        item.Borc = 0;
                                        item.Alacak = tutar;
                                        acilis -= tutar;
                                    }
                                    else
                                    {

                                        // A row with no computed amount but a positive Alacak
                                        // keeps that Alacak and loses its Borc. A row with both
                                        // sides positive keeps both and moves the balance by the
                                        // difference. Otherwise the computed amount replaces both
                                        // sides as Borc.
                                        if (tutar == 0 && item.Alacak > 0)
                                        {
                                            item.Borc = 0;
                                            acilis -= item.Alacak;
                                        }
                                        else
                                        {
                                            if (item.Borc > 0 && item.Alacak > 0)
                                            {
                                                acilis = acilis - item.Alacak + item.Borc;
                                            }
                                            else
                                            {

                                                item.Alacak = 0;
                                                item.Borc = tutar;
                                                acilis += tutar;
                                            }

                                        }

                                    }

                                }
                                else
                                {
                                    decimal tutar = 0;
                                    if (item.KdvliTutar > 0)
                                    {
                                        tutar = item.KdvliTutar;
                                    }
                                    else
                                    {
                                        tutar = item.Miktar * item.Fiyat;
                                        if (!item.KdvDahil)
                                        {
                                            decimal oran = Convert.ToDecimal(item.KdvOrani);
                                            decimal np = 1 + (oran / 100);
                                            tutar = tutar * np;
                                        }
                                    }

                                    // An Iade row from an invoice of another account has its Tip
                                    // flipped, so Alis and Satis swap. For example, the other
                                    // side's Satis becomes Alis here, which lands in Alacak and
                                    // lowers the balance. The flipped Tip stays on the returned
                                    // row.
                                    if (item.CariId != cariId)
                                    {
                                        item.Tip = item.Tip == (int)FaturaTipi.Alis ? (int)FaturaTipi.Satis : (int)FaturaTipi.Alis;
                                    }
                                    if (item.Tip == (int)FaturaTipi.Alis)
                                    {
                                        item.Borc = 0;
                                        item.Alacak = tutar;
                                        acilis -= tutar;
                                    }
                                    else
                                    {
                                        item.Alacak = 0;
                                        item.Borc = tutar;
                                        acilis += tutar;
                                    }
                                }
                                // UrunBilgi and BirimBilgi run once per generic row. The product
                                // name is joined with the row's original Aciklama before Aciklama
                                // is rebuilt from Parca, quantity, unit and product.
                                item.UrunAdi = item.UrunId > 0 ? UrunBilgi(con, item.UrunId).UrunAdi : "";
                                if (!string.IsNullOrEmpty(item.Aciklama))
                                    item.UrunAdi += " - " + item.Aciklama;
                                item.Birim = item.BirimId > 0 ? BirimBilgi(con, item.BirimId).Birim : "";
                                item.Aciklama = "";
                                if (item.Parca > 0)
                                    item.Aciklama += item.Parca + " Parça ";
                                if (item.Iade)
                                {
                                    // For Iade rows, this assignment replaces the Parca text, so
                                    // only "Giriş - " and the quantity text remain.
                                    item.Aciklama = "Giriş - ";
                                }
                                // "n2" uses the current culture, and a zero fraction is dropped
                                // with that culture's decimal separator: 5 becomes "5,00" and then
                                // "5" (or "5.00" and "5"), while 2.5 stays "2,50".
                                item.Aciklama += item.Miktar.ToString("n2").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "00", "")
                                                + " " + item.Birim + " " + item.UrunAdi;
                                // A row with zero quantity keeps its computed Bakiye but its text
                                // is replaced with "Tahsilat".
                                if (item.Miktar == 0)
                                {
                                    item.Aciklama = "Tahsilat";
                                }
                                item.Bakiye = acilis;
                            }
                            else
                            {
                                // Cash and transfer rows move the balance by only one side: Borc
                                // when it is positive, otherwise Alacak.
                                if (item.Borc > 0)
                                {
                                    acilis += item.Borc;
                                }
                                else
                                {
                                    acilis -= item.Alacak;
                                }
                                item.Bakiye = acilis;
                            }
                            returnList.Add(item);
                        }
                    }
                }

                // Numbering follows date order. The opening row was added first, so the stable
                // sort keeps it ahead of any row with the same Tarih.
                int sira = 1;
                foreach (CariHareket item in returnList.OrderBy(u => u.Tarih).ToList())
                {
                    item.Sira = sira;
                    sira++;
                }


                return returnList.OrderBy(u => u.Tarih).ToList();
            }
            catch (Exception ex)
            {
                // The error is logged with this class and method name. The empty list a caller
                // gets looks the same as a period with no movements.
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name,
            MethodBase.GetCurrentMethod().Name, "");
                return new List<CariHareket>();
            }
        }
    }
}
