/*
 * A cheque: branch, status, type, account, bank, endorsement account, number, amount and dates,
 * with display names and paid and remaining-day figures beside them.
 */
using System;

namespace Lib
{
    public class frCek : Entity
    {
        public int SubeId { get; set; }
        public int DurumId { get; set; }
        public int TipId { get; set; }
        public int CariId { get; set; }
        public int BankaId { get; set; }
        public int CiroCariId { get; set; }
        public int Numara { get; set; }
        public decimal Tutar { get; set; }
        public DateTime AlinanTarih { get; set; }
        public DateTime VadeTarih { get; set; }
        /// <summary>
        /// CiroTarih cannot be null, so a cheque with no endorsement date set holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CiroTarih { get; set; }
        public string Keside { get; set; }
        public string AlinanBanka { get; set; }
        public string AlinanSube { get; set; }
        public string CariAdi { get; set; }
        public string Banka { get; set; }
        public string CiroEdilen { get; set; }
        public string Durum { get; set; }
        /// <summary>
        /// Odenen and KalanGun are plain values; nothing here works them out from Tutar or
        /// VadeTarih.
        /// </summary>
        public decimal Odenen { get; set; }
        public int KalanGun { get; set; }
    }
}
