namespace Lib
{
    /// <summary>
    /// The user signed in to this process. Process-wide like Ayar: set by the program after
    /// sign-in, null until then.
    /// </summary>
    public static class Login
    {
        public static frKullanici Kullanicim { get; set; }

        /// <summary>
        /// Id of Kullanicim, 0 while nobody is signed in.
        /// </summary>
        public static int KullaniciId
        {
            get { return Kullanicim != null ? Kullanicim.Id : 0; }
        }
    }
}
