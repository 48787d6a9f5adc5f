namespace Lib
{
    /// <summary>
    /// Quick-menu group; products point to it through HizliMenuId.
    /// </summary>
    public class frHizliMenu : Entity
    {
        public string HizliMenu { get; set; }
        public int SiraNo { get; set; }
    }
}
