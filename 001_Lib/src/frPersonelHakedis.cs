using System;

namespace Lib
{
    /// <summary>
    /// A staff member's pay for one month: accrued salary and payments in cash or from a bank
    /// account. AyId is the month, 1 to 12.
    /// </summary>
    public class frPersonelHakedis : Entity
    {
        public DateTime Tarih { get; set; }
        public int AyId { get; set; }
        public int CariId { get; set; }
        public decimal Tahakkuk { get; set; }
        public decimal Odeme { get; set; }
        public int BankaId { get; set; }
        public decimal BankaOdeme { get; set; }
    }
}
