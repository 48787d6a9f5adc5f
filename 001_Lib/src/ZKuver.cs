using System;

namespace Lib
{
    /// <summary>
    /// A frFisKuver row (k.*) with the receipt's date, waiter and table added by Z.ZKuver.
    /// </summary>
    public class ZKuver : frFisKuver
    {
        public DateTime Tarih { get; set; }
        public string Garson { get; set; }
        public string SalonMasa { get; set; }
    }
}
