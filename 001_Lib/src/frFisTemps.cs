/*
 * A removed receipt line kept as text and values: product, price, unit, quantity, table, ordering
 * and removal dates, waiter and cashier names, flags, and the computer name, local IP and user it
 * was removed from.
 */
using System;

namespace Lib
{
    public class frFisTemps : Entity
    {
        public int FisId { get; set; }
        public int FisNo { get; set; }
        public decimal Fiyat { get; set; }
        public string UrunAdi { get; set; }
        public string Birim { get; set; }
        public decimal Miktar { get; set; }
        /// <summary>
        /// SalonMasa is one text field, while frFis keeps the table as MasaId and Masa.
        /// </summary>
        public string SalonMasa { get; set; }
        public DateTime SiparisTarihi { get; set; }
        public DateTime SilinmeTarihi { get; set; }
        public string GarsonAdi { get; set; }
        public string SilenKasiyer { get; set; }
        public string Aciklama { get; set; }
        public bool Ikram { get; set; }
        public bool Iptal { get; set; }
        public bool Yazdirildi { get; set; }
        public string CariAdi { get; set; }
        public string Tipi { get; set; }
        public string PcAdi { get; set; }
        public string LocalIp { get; set; }
        public string PcKullanici { get; set; }
    }
}
