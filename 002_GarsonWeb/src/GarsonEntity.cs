/*
 * Plain property containers that group Lib lists with a few ids; no logic, so lists start null and
 * ints 0 until a caller assigns them.
 */
using Lib;
using System.Collections.Generic;
using System.Web;

namespace GarsonWeb
{
    public class GarsonEntity
    {
        
    }
    public class UrunModel
    {
        public List<frKategori> Kategoriler { get; set; }
        public List<frAltKategori> AltKategoriler { get; set; }
        public List<frUrun> Urunler { get; set; }
        public List<frIlave> Ilaveler { get; set; }

    }
    public class SatisModel
    {
        public List<frFis> Fisler { get; set; }
        /// <summary>
        /// MasaId and FisNo default to 0, so an unset value looks the same as an id of 0.
        /// </summary>
        public int MasaId { get; set; }
        public int FisNo { get; set; }
        public List<frSalon> Salonlar { get; set; }
        public List<frMasa> Masalar { get; set; }
    }
    
}
