/*
 * Bundles one invoice, one of its lines and a list of lines; Genel.IskHesapla fills a line's
 * discounts and VAT.
 */
using System.Collections.Generic;

namespace Lib
{
    public class FaturaDetayDuzen
    {
        public frFatura Fatura { get; set; }
        public frFaturaDetay FaturaDetay { get; set; }
        public List<frFaturaDetay> FaturaDetayList { get; set; }
    }
}
