namespace Lib
{
    /// <summary>
    /// Interface words the library writes into lists. Turkish until the program sets them for
    /// another language.
    /// </summary>
    public static class Dil
    {
        public static string Fis { get; set; } = "Fiş";
        public static string Giris { get; set; } = "Giriş";
    }
}
