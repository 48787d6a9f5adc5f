/*
 * Carries the same Tarih, Tip, EvrakTipi, Miktar, Fiyat and Aciklama fields as StokEkstreModel,
 * plus SubeId, UrunId, UrunAdi and Birim.
 */
using System;

namespace Lib
{
    public class StokHareket
    {
        public DateTime Tarih { get; set; }
        public int SubeId { get; set; }
        public int UrunId { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public int Tip { get; set; }
        public int EvrakTipi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// _EvrakTipi sits beside the numeric EvrakTipi, but neither it nor _IslemTipi is filled or
        /// checked in this class.
        /// </summary>
        public string _EvrakTipi { get; set; }
        public string _IslemTipi { get; set; }
    }
}
