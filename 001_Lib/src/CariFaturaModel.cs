/*
 * An frFatura with the account's name added as the Cari text.
 */
namespace Lib
{
    public class CariFaturaModel : frFatura
    {
        public string Cari { get; set; }
    }
}
