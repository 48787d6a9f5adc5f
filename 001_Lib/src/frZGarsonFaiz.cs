using System;

namespace Lib
{
    /// <summary>
    /// A waiter's cover commission total for a report range.
    /// </summary>
    public class frZGarsonFaiz : Entity
    {
        public DateTime Bas { get; set; }
        public DateTime Bit { get; set; }
        public int FirmaId { get; set; }

        public string Garson { get; set; }
        public decimal Toplam { get; set; }
    }
}
