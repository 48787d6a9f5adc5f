using System;

namespace Lib
{
    public class ZIptalIkram
    {
        public DateTime Tarih { get; set; }
        public string Tip { get; set; }
    }
}
