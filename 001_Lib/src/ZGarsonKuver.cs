/*
 * A Garson name with one decimal total, listed in ZModel.GarsonKuverCirolar.
 */
namespace Lib
{
    public class ZGarsonKuver
    {
        public string Garson { get; set; }
        public decimal Tutar { get; set; }
    }
}
