/*
 * Two decimal totals and a count with two frFitnessHareket lists, HareketlerYukleme and
 * HareketlerOkuma, and both lists stay null until a caller assigns them.
 */
using System.Collections.Generic;

namespace Lib
{
    public class ZFitnessModel
    {
        public decimal GirisKart { get; set; }
        public decimal GirisNakit { get; set; }
        public int GirisSayisi { get; set; }
        public List<frFitnessHareket> HareketlerYukleme { get; set; }
        public List<frFitnessHareket> HareketlerOkuma { get; set; }
    }
}
