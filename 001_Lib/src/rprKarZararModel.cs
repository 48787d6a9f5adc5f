namespace Lib
{
    /// <summary>
    /// Row of the profit and loss report that sp_rprKarZarar returns. No line of the library reads
    /// a column of it, so it carries none yet.
    /// </summary>
    public class rprKarZararModel
    {
    }
}
