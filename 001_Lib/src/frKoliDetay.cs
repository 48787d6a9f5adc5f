namespace Lib
{
    /// <summary>
    /// Links one tray to the parcel it was packed in.
    /// </summary>
    public class frKoliDetay : Entity
    {
        public int KoliId { get; set; }
        public int TepsiId { get; set; }
    }
}
