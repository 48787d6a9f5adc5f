/*
 * Builds report data from SQL Server: a list of branch entries joined to their customer names, and
 * the daily Z report model. ZModel gathers detail lists and totals from many RaporModel queries,
 * and it can adjust the cash total by expenses and customer income and outgoings. It returns a
 * model only when the statistics query returns a row. Errors are logged through Log.Yzdb and turn
 * into an empty list or null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using RestSharp;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Data.SqlTypes;
using System.Data;
using System.Reflection;

namespace Lib
{
    public partial class VT
    {
        #region SubeKodsuz

        /// <summary>
        /// Returns every frSubeKodsuzList row with the name of its branch customer, newest Id
        /// first. The inner join drops rows whose SubeId has no frCari row.
        /// </summary>
        public static List<frSubeKodsuzList> ListSubeKodsuzlar(SqlConnection con)
        {
            try
            {
                var sql = @"select l.*, c.Ad as SubeAdi from frSubeKodsuzList l
                                    inner join frCari c on c.Id = l.SubeId
                                    order by l.Id desc";
                var list = con.Query<frSubeKodsuzList>(sql).AsList();
                return list;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return new List<frSubeKodsuzList>();
            }
        }

        #endregion
        #region Rapor

        /// <summary>
        /// Assembles the Z report for a branch and date range. It returns null when IstatistikProc
        /// yields nothing or when any step throws.
        /// </summary>
        public static rprZModel ZModel(SqlConnection con, DateTime bas, DateTime bit, int subeId, bool nakitDus)
        {
            try
            {
                var model = new rprZModel();
                model.MasrafToplam = 0;
                model.VeresiyeDetaylar = RaporModel.VeresiyeDetaylar(con, bas, bit, subeId);
                model.TransferDetaylar = RaporModel.TransferDetaylar(con, bas, bit, subeId);
                model.CariTransferler = RaporModel.CariTransferDetaylar(con, bas, bit, subeId);
                model.MasrafDetaylar = RaporModel.MasrafDetaylar(con, bas, bit, subeId);
                model.CariGiderler = Z.ZCariGiderler(con, bas, bit, subeId);
                model.CariGelirler = RaporModel.CariGelirler(con, bas, bit, subeId);
                // MasrafToplam stays 0 when there are no expense rows.
                if (model.MasrafDetaylar.Count > 0) model.MasrafToplam = model.MasrafDetaylar.Sum(u => u.Tutar);
                model.TezgahTutar = RaporModel.SatisOdemeYeriToplam(con, bas, bit, SatisOdemeYeri.Tezgah, subeId);
                model.MasaTutar = RaporModel.SatisOdemeYeriToplam(con, bas, bit, SatisOdemeYeri.Masa, subeId);
                model.PaketTutar = RaporModel.SatisOdemeYeriToplam(con, bas, bit, SatisOdemeYeri.Paket, subeId);
                model.NakitSatis = RaporModel.SatisOdemeTipiToplam(con, bas, bit, SatisOdemeTuru.Nakit, subeId, true, true);
                // With nakitDus, expenses and customer outgoings come out of cash sales and
                // customer income is added. For example, 1000 cash, 100 expenses, 50 outgoings and
                // 30 income give 880.
                if (nakitDus == true)
                {
                    model.NakitSatis -= model.MasrafToplam;
                }
                // The two flags of CariGG pick income or outgoing, and the second flag separates
                // the customer amounts from the transfer amounts. The displayed totals include
                // transfers, but only the non-transfer amounts adjust cash.
                var carigelir = RaporModel.CariGG(con, bas, bit, subeId, true, true);
                var carigider = RaporModel.CariGG(con, bas, bit, subeId, false, true);
                var musteriTraTutar = RaporModel.CariGG(con, bas, bit, subeId, true, false);
                var subeTraTutar = RaporModel.CariGG(con, bas, bit, subeId, false, false);
                model.CariGelir = carigelir + musteriTraTutar;
                model.CariGider = carigider + subeTraTutar;
                if (nakitDus == true)
                {
                    model.NakitSatis -= carigider;
                    model.NakitSatis += carigelir;
                }
                model.KKSatis = RaporModel.SatisOdemeTipiToplam(con, bas, bit, SatisOdemeTuru.KrediKarti, subeId, true, true);
                var ilaveliste = RaporModel.IlaveHesapla(con, bas, bit, subeId);
                // The net extra total adds the normal and fixed add prices and subtracts the
                // normal and fixed remove prices. For example, 20 + 5 − (8 + 2) gives 15.
                var ilaveFiyat = ilaveliste.Sum(u => u.IlaveEkleFiyat) + ilaveliste.Sum(u => u.IlaveSabitEkleFiyat);
                var ilaveCikarFiyat = ilaveliste.Sum(u => u.IlaveCikarFiyat) + ilaveliste.Sum(u => u.IlaveSabitCikarFiyat);
                model.IlaveToplam += ilaveFiyat; model.IlaveToplam -= ilaveCikarFiyat;
                model.KategoriCirolar = RaporModel.KategoriCirolar(con, bas, bit, "kateg", subeId);
                model.OdemeTipleriCirolar = RaporModel.OdemeTipleriCirolar(con, bas, bit, subeId);
                model.IptalDetaylar = RaporModel.IptalDetaylar(con, bas, bit, subeId);
                model.IkramDetaylar = RaporModel.IkramDetaylar(con, bas, bit, subeId);
                model.UrunSatisDetaylar = RaporModel.UrunSatisDetay(con, bas, bit, subeId);
                model.GarsonDetaylar = RaporModel.GarsonDetaylar(con, bas, bit, subeId);
                // POS operations are read for bas only. Transfers go to their own list, and treat
                // rows ('İkram') are left out of both lists.
                var posIslemList = VT.ListelePosIslem(con, bas);
                model.PosIslemDetaylari = posIslemList.Where(u => u.Islem != "Cari Transfer" && u.Islem != "İkram").ToList();
                model.PosTransferler = posIslemList.Where(u => u.Islem == "Cari Transfer").ToList();
                var istatistikler = RaporModel.IstatistikProc(con, bas, bit, subeId);

                if (istatistikler != null)
                {
                    istatistikler.VeresiyeToplam = model.VeresiyeDetaylar.Sum(u => u.Tutar);
                    istatistikler.TransferToplam = model.TransferDetaylar.Sum(u => u.Tutar);
                    istatistikler.CariTransferToplam = model.CariTransferler.Sum(u => u.Tutar);
                    model.Istatistikler = istatistikler;
                    // The grand total is the counter, table and package totals plus the net
                    // extras, and it is set only when statistics exist.
                    model.ToplamTutar = model.TezgahTutar + model.MasaTutar + model.PaketTutar;
                    model.ToplamTutar += ilaveFiyat; model.ToplamTutar -= ilaveCikarFiyat;
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Yzdb(con, ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        #endregion
    }
}
