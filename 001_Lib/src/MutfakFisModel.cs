/*
 * One kitchen ticket line: receipt, table and salon, waiter, product, quantity, unit and note,
 * with printer fields and cancel, printed and confirmed flags; MutfakTakipModel extends it with
 * the Id of its frTabletMutfak row.
 */
namespace Lib
{
    public class MutfakFisModel
    {
        public int FisId { get; set; }
        public int FisNo { get; set; }
        public string Masa { get; set; }
        public string Salon { get; set; }
        public string SalonMasa { get; set; }
        public string Garson { get; set; }
        public string UrunAdi { get; set; }
        public decimal Miktar { get; set; }
        public string Birim { get; set; }
        public string Aciklama { get; set; }
        public bool Iptal { get; set; }
        public string Yazici { get; set; }
        public int YaziciId { get; set; }
        public bool FarkliYazici { get; set; }
        public bool Yazdirildi { get; set; }
        public bool Onaylandi { get; set; }
    }
}
