/*
 * A caller entry: a phone number, its time and an active flag.
 */
using System;

namespace Lib
{
    public class frCallerLog : Entity
    {
        public DateTime Tarih { get; set; }
        public string Telefon { get; set; }
        public bool Aktif { get; set; }
    }
}
