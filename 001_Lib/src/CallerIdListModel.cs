/*
 * An Entity-based row pairing an account (CariId) and a customer name with a date and a phone
 * number.
 */
using System;

namespace Lib
{
    public class CallerIdListModel : Entity
    {
        public int CariId { get; set; }
        public string MusteriAdi { get; set; }
        public DateTime Tarih { get; set; }
        public string Telefon { get; set; }
    }
}
