namespace Lib
{
    /// <summary>
    /// One named permission of a user, with read and write flags.
    /// </summary>
    public class frKullaniciYetki : Entity
    {
        public int KullaniciId { get; set; }
        public bool Okuma { get; set; }
        public bool Yazma { get; set; }
        public string YetkiAdi { get; set; }
    }
}
