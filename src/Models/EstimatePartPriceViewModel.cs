/*
 * Holds one estimate detail line as EstimateTransactionModel.PartsPrice builds it: labor type and
 * operation hold catalog text, and price and hours are copied from the line.
 */
namespace FennoRo.Estimate.Models
{
    public class EstimatePartPriceViewModel
    {
        public int LineItem { get; set; }
        public string EntryNumber { get; set; }
        public string LaborType { get; set; }
        public string Operation { get; set; }
        public string LineItemDescription { get; set; }
        public string PartType { get; set; }
        public decimal DollarAmount { get; set; }
        public decimal LaborHours { get; set; }
    }
}
