/*
 * A recipe line held as text parts: the original amount, unit and product, the amount, unit and
 * product used, and the icin and gerekiyor text fields.
 */
namespace Lib
{
    public class ListRecete
    {
        public decimal OrjinalMiktar { get; set; }
        public string OrjinalBirim { get; set; }
        public string OrjinalUrun { get; set; }
        public string icin { get; set; }
        public decimal KullanilanMiktar { get; set; }
        public string KullanilanBirim { get; set; }
        public string KullanilanUrun { get; set; }
        public string gerekiyor { get; set; }
    }
}
