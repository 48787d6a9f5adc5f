using System;
using System.Collections.Generic;

namespace Lib
{
    /// <summary>
    /// Shared state of the running program (the last Z report, the customer display lines, the
    /// invoice text) and small calculations used across the data classes.
    /// </summary>
    public static class Genel
    {
        /// <summary>
        /// The lines last prepared for the customer display (VT.SatisBilgi sets it with the receipt lines).
        /// </summary>
        public static List<frFis> MusteriEkraniList { get; set; }

        /// <summary>
        /// The invoice text the program last prepared; invoices made from shipments and retail
        /// receipts store it in frFatura.FaturaText.
        /// </summary>
        public static string YazTemp { get; set; } = "";

        /// <summary>
        /// The last Z report built by Z.ZCek.
        /// </summary>
        public static ZModel Z { get; set; }

        /// <summary>
        /// Fills an invoice line's discount amounts and VAT. Isk1, Isk2 and Isk3 are percentages
        /// applied in a chain, each to what the previous ones left: Toplam 100 with 10 and 5 gives
        /// 10 and 4.5. KdvTutari is KdvOran percent of the net after the discounts, and KdvliTutar
        /// that net with its VAT. Toplam is taken as Miktar × Fiyat when it was not filled.
        /// </summary>
        public static void IskHesapla(frFaturaDetay fd)
        {
            if (fd == null)
                return;

            if (fd.Toplam == 0)
                fd.Toplam = fd.Miktar * fd.Fiyat;

            decimal kalan = fd.Toplam;
            fd.Isk1Tutari = Math.Round(kalan * fd.Isk1 / 100, 2);
            kalan -= fd.Isk1Tutari;
            fd.Isk2Tutari = Math.Round(kalan * fd.Isk2 / 100, 2);
            kalan -= fd.Isk2Tutari;
            fd.Isk3Tutari = Math.Round(kalan * fd.Isk3 / 100, 2);
            kalan -= fd.Isk3Tutari;

            decimal oran = Convert.ToDecimal(fd.KdvOran != 0 ? fd.KdvOran : fd.Kdv);
            fd.KdvTutari = Math.Round(kalan * oran / 100, 2);
            fd.KdvliTutar = kalan + fd.KdvTutari;
        }

        /// <summary>
        /// How long ago the given moment was, as shown beside a firm's last update: "3 gün önce",
        /// "5 saat önce", "12 dakika önce". An unset date gives an empty text.
        /// </summary>
        public static string SonGuncelleme(DateTime trh)
        {
            if (trh == DateTime.MinValue)
                return "";

            TimeSpan fark = DateTime.Now - trh;
            if (fark < TimeSpan.Zero)
                fark = TimeSpan.Zero;

            if (fark.TotalDays >= 1)
                return (int)fark.TotalDays + " gün önce";
            if (fark.TotalHours >= 1)
                return (int)fark.TotalHours + " saat önce";
            return (int)fark.TotalMinutes + " dakika önce";
        }
    }
}
