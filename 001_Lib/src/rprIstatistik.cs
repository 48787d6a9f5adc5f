namespace Lib
{
    /// <summary>
    /// Statistics row of the Z report (RaporModel.IstatistikProc). VeresiyeToplam, TransferToplam
    /// and CariTransferToplam are filled by VT.ZModel from its detail lists.
    /// </summary>
    public class rprIstatistik
    {
        public int FisSayisi { get; set; }
        public decimal SatisToplam { get; set; }
        public decimal FisOrtalamasi { get; set; }
        public decimal IptalToplam { get; set; }
        public decimal IkramToplam { get; set; }
        public decimal VeresiyeToplam { get; set; }
        public decimal TransferToplam { get; set; }
        public decimal CariTransferToplam { get; set; }
    }
}
