/*
 * Holds one summary row for an EMS estimate file: its date, claim and vehicle data, the parties,
 * and whether it is committed.
 */
namespace FennoRo.Estimate.Models
{
    public class EmsDataPreviewModel
    {
    
        public string Date { get; set; }
        public string ClaimNumber { get; set; }
        public string Vehicle { get; set; }
        public string Vin { get; set; }
        public string Insured { get; set; }
        public string Claimant { get; set; }
        public string Owner { get; set; }
        /// <summary>
        /// InsuranceCompany, Path and FileIdentifier have internal setters, so only code in this
        /// assembly can fill them; other callers can only read them.
        /// </summary>
        public string InsuranceCompany { get; internal set; }
        public string Supplement { get; set; }
        public bool IsCommited { get; set; }
        public string Path { get; internal set; }
        public string FileIdentifier { get; internal set; }
    }
}
