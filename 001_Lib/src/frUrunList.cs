namespace Lib
{
    /// <summary>
    /// Row of the product list that SP_ListeleUrun returns. No line of the library reads a column of
    /// it, so it carries none yet.
    /// </summary>
    public class frUrunList
    {
    }
}
