/*
 * An Entity row that links an AltKategori name to KategoriId, with SiraNo, an Aktif flag and a
 * Renk string.
 */
namespace Lib
{
    public class frAltKategori : Entity
    {
        public string AltKategori { get; set; }
        public int KategoriId { get; set; }
        public int SiraNo { get; set; }
        public bool Aktif { get; set; }
        public string Renk { get; set; }
    }
}
