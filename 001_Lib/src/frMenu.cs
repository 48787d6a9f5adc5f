namespace Lib
{
    /// <summary>
    /// A menu entry a user may open, and whether it is on. The column order (Menu, UserId, Durum)
    /// is the one VT.MenuTamamla inserts without naming the columns.
    /// </summary>
    public class frMenu : Entity
    {
        public string Menu { get; set; }
        public int UserId { get; set; }
        public bool Durum { get; set; }
    }
}
