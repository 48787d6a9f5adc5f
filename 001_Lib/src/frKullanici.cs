using System;

namespace Lib
{
    /// <summary>
    /// A user (cashier, waiter, courier and so on) with sign-in, permission type and personnel data.
    /// Yetki is the permission name joined in by VT.AktifKullanicilar. LocalIp, PcAdi and PcKullanici
    /// are not columns: they describe the machine of the signed-in user and are written into the
    /// user log.
    /// </summary>
    public class frKullanici : Entity
    {
        public string Ad { get; set; }
        public string Parola { get; set; }
        public int YetkiTipi { get; set; }
        public bool Aktif { get; set; }
        public int AcilisForm { get; set; }
        public int DilTercih { get; set; }
        public int SubeId { get; set; }
        public string KartNo { get; set; }
        public int IptalSuresi { get; set; }
        public bool HesapAlabilir { get; set; }
        public decimal Maas { get; set; }
        public int MaasTipi { get; set; }
        public string Gorevi { get; set; }
        public DateTime GirisTarihi { get; set; }
        public DateTime CikisTarihi { get; set; }
        public int IzinGunu { get; set; }
        public string Telefon { get; set; }
        public string Gsm { get; set; }
        public string Mail { get; set; }
        public string Adres { get; set; }
        public string TcNo { get; set; }
        public string SigortaNo { get; set; }
        public string BedenOlcusu { get; set; }
        public string AyakOlcusu { get; set; }
        public string Aciklama { get; set; }
        public int DepoId { get; set; }
        public int KuverFaiz { get; set; }

        public string Yetki { get; set; }

        public string LocalIp { get; set; }
        public string PcAdi { get; set; }
        public string PcKullanici { get; set; }
    }
}
