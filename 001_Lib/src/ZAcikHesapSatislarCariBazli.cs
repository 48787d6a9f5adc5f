/*
 * Wraps a list of ZAcikHesapSatislar rows, and the list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Lib
{
    public class ZAcikHesapSatislarCariBazli
    {
        public List<ZAcikHesapSatislar> AcikHesap { get; set; }
    }
}
