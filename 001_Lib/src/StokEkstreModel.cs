using System;

namespace Lib
{
    /// <summary>
    /// A line of a product's stock statement (VT.ListStokEkstre): a movement of sp_StokHareket or
    /// the product used by a recipe (sp_getKullanilanForStokEkstre). Tip 1 is an entry, 2 an exit.
    /// </summary>
    public class StokEkstreModel
    {
        public DateTime Tarih { get; set; }
        public int Tip { get; set; }
        public int EvrakTipi { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public string Aciklama { get; set; }
    }
}
