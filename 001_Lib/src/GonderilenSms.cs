/*
 * A sent message record: date, account name, phone number and text.
 */
using System;

namespace Lib
{
    public class GonderilenSms
    {
        public DateTime Tarih { get; set; }
        public string Cari { get; set; }
        public string Telefon { get; set; }
        public string Mesaj { get; set; }
    }
}
