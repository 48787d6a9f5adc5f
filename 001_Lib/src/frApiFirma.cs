/*
 * Entity-derived property bag of connection strings, display fields, flags and counters.
 * SonGuncelleme is a DateTime, while strSonGuncelleme and strSonGuncellemeFark are separate
 * strings that nothing in this class derives from it, so they agree only if callers set them
 * together.
 */
using System;

namespace Lib
{
    public class frApiFirma : Entity
    {
		public string FirmaAdi { get; set; }
		public string SunucuAdresi { get; set; }
		public string SqlParola { get; set; }
		public string SqlData { get; set; }
		public string Parola { get; set; }
		public string FirmaLogo { get; set; }
		public bool Aktif { get; set; }
		public string Gsm { get; set; }
		public string Email { get; set; }
		public string ApiYol { get; set; }
        public bool GosterStok { get; set; }
        public int SubeSayisi { get; set; }
        public string AcilisSaati { get; set; }
        public int SubeId { get; set; }

        public DateTime SonGuncelleme { get; set; }
        public string strSonGuncelleme { get; set; }
        public string strSonGuncellemeFark { get; set; }
        public bool VeriAl { get; set; }
        public int GecmisGunSayisi { get; set; }
        public bool OtoGuncelle { get; set; }
    }
}
