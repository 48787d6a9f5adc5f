namespace Lib
{
    public class StokHareket
    {
        public int Tip { get; set; }
        public int EvrakTipi { get; set; }
        public string _EvrakTipi { get; set; }
        public string _IslemTipi { get; set; }
    }
}
