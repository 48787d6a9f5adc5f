/*
 * Pairs a table's id and name with a receipt number.
 */
namespace Lib
{
    public class MukerrerMasaKontrol
    {
        public int MasaId { get; set; }
        public string Masa { get; set; }
        public int FisNo { get; set; }
    }
}
