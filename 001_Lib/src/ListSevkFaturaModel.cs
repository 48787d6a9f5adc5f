/*
 * One account offered for a shipment invoice: name, address, CariVD and CariVN, city, district and
 * title, its sales rep, the amount, and a Secili selection flag.
 */
namespace Lib
{
    public class ListSevkFaturaModel
    {
        public int CariId { get; set; }
        public string CariAd { get; set; }
        public string CariAdres { get; set; }
        public string CariVD { get; set; }
        public string CariVN { get; set; }
        public string CariIl { get; set; }
        public string CariIlce { get; set; }
        public string CariUnvan { get; set; }
        public int PlasiyerId { get; set; }
        public string PlasiyerAdi { get; set; }
        public decimal Tutar { get; set; }
        public bool Secili { get; set; }
    }
}
