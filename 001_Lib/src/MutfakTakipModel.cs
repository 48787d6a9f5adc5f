namespace Lib
{
    /// <summary>
    /// A kitchen order the waiters sent, as sp_MutfakSiparisleri returns it (t.*): the
    /// frTabletMutfak row that VT.Sepetle wrote from a MutfakFisModel, with its Id.
    /// </summary>
    public class MutfakTakipModel : MutfakFisModel
    {
        public int Id { get; set; }
    }
}
