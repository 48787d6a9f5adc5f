using System;

namespace Lib
{
    /// <summary>
    /// An SMS sent to an account's phone, and whether it was delivered.
    /// </summary>
    public class frSmsLog : Entity
    {
        public DateTime Tarih { get; set; }
        public int CariId { get; set; }
        public string Telefon { get; set; }
        public string Mesaj { get; set; }
        public bool Iletildi { get; set; }
        public int KullaniciId { get; set; }
        public string SmsKimlik { get; set; }
        public string Tipi { get; set; }
    }
}
