namespace Lib
{
    /// <summary>
    /// A salesperson's place in the visiting order of an account. PlasiyerAdi is joined in from
    /// frKullanici; Secili is set in memory when the salesperson is already assigned.
    /// </summary>
    public class frPlasiyerSira : Entity
    {
        public int PlasiyerId { get; set; }
        public int CariId { get; set; }
        public int SiraNo { get; set; }

        public string PlasiyerAdi { get; set; }
        public bool Secili { get; set; }
    }
}
