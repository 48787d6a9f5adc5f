namespace Lib
{
    /// <summary>
    /// Row of the product list that SP_ListeleUrun returns: the product (u.*) with its category and
    /// unit names, which frUrun already carries.
    /// </summary>
    public class frUrunList : frUrun
    {
    }
}
