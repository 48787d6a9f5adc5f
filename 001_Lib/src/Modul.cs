namespace Lib
{
    /// <summary>
    /// Optional modules switched on for this installation, set by the program at start-up. All are
    /// off until then.
    /// </summary>
    public static class Modul
    {
        public static bool Sube { get; set; }
        public static bool Pos { get; set; }
        public static bool Sevkiyat { get; set; }
        public static bool Paket { get; set; }
        public static bool CekSenet { get; set; }
        public static bool Otel { get; set; }
    }
}
