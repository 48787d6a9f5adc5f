/*
 * Flat container pairing an frKategori list with ids and display names; unassigned strings and the
 * list stay null, unassigned ints stay 0.
 */
using Lib;
using System.Collections.Generic;
using System.Web;

namespace GarsonWeb.Models
{
    public class KategViewModel
    {
        public List<frKategori> Kategoriler { get; set; }
        public int FisNo { get; set; }
        public int MasaId { get; set; }
        public string GarsonAdi { get; set; }
        public string SalonAdi { get; set; }
        public string MasaAdi { get; set; }
        public int GarsonId { get; set; }
        public int SalonId { get; set; }
    }
}
