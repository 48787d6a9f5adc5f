/*
 * A discount on one receipt, with Tutar and a Yuzde flag.
 */
namespace Lib
{
    public class frFisIskonto : Entity
    {
        public int SubeId { get; set; }
        public int FisNo { get; set; }
        public bool Yuzde { get; set; }
        public decimal Tutar { get; set; }
    }
}
