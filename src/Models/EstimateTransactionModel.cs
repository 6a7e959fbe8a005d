/*
 * Wraps a parsed EMS estimate transaction and exposes flat, read-only values for display: claim
 * and party details, vehicle facts, a list of detail lines, and totals. Each getter recomputes its
 * value on every read from the sections assigned in the constructor, and nothing is cached. Parts
 * amounts are summed from the detail lines by part type code. Labor hours and amounts come from
 * the totals section by type code, and labor rates come from the profile's rate list.
 */
using DotNetCieca.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FennoRo.Estimate.Models
{
    public class EstimateTransactionModel : EstimateTransaction
    {
        public string InsuranceCompany
        {
            get
            {
                return AdministrativeData.ClaimInformation.INS_CO_NM;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return EnvelopeData.CREATE_DT;
            }
        }

        public string EstimateId
        {
            get
            {
                return EnvelopeData.ESTFILE_ID;
            }
        }

        public bool Committed
        {
            get
            {
                return EnvelopeData.STATUS;
            }
        }

        public string ProfileId
        {
            get
            {
                // Returns the profile's name; there is no separate identifier.
                return ProfileData.ProfileName;
            }
        }

        public string DamageAssessedBy
        {
            get
            {
                // Joins the last name, then the first name, with one space. C# treats a null
                // string as empty when concatenating, so a missing part leaves only the space
                // beside the other name.
                return AdministrativeData.EstimatorInformation.EST_CT_LN + " " + AdministrativeData.EstimatorInformation.EST_CT_FN;
            }
        }

        public DateTime? DateOfLoss
        {
            get
            {
                // The return type is nullable, so callers must handle a claim that has no loss
                // date.
                return AdministrativeData.ClaimInformation.LOSS_DATE;
            }
        }

        public string PolicyNumber
        {
            get
            {
                return AdministrativeData.ClaimInformation.POLICY_NO;
            }
        }

        public string ClaimNumber
        {
            get
            {
                return AdministrativeData.ClaimInformation.CLM_NO;
            }
        }

        public string InsuredName
        {
            get
            {
                // Unlike DamageAssessedBy, the order here is first name, then last name;
                // ClaimantName and OwnerName use the same order.
                return AdministrativeData.CustomerInformation.INSD_FN + " " + AdministrativeData.CustomerInformation.INSD_LN;
            }
        }

        public string ClaimantName
        {
            get
            {
                return AdministrativeData.CustomerInformation.CLMT_FN + " " + AdministrativeData.CustomerInformation.CLMT_LN;
            }
        }

        public string OwnerName
        {
            get
            {
                return AdministrativeData.CustomerInformation.OWNR_FN + " " + AdministrativeData.CustomerInformation.OWNR_LN;
            }
        }

        public string RepairFacilityName
        {
            get
            {
                return AdministrativeData.RepairFacilityInformation.RF_CO_NM;
            }
        }

        /// <summary>
        /// Only the RF_ADDR1 and RF_PH1 fields of the repair facility are exposed.
        /// </summary>
        public string RepairFacilityAddress
        {
            get
            {
                return AdministrativeData.RepairFacilityInformation.RF_ADDR1;
            }
        }

        public string RepairFacilityPhone
        {
            get
            {
                return AdministrativeData.RepairFacilityInformation.RF_PH1;
            }
        }

        public string RepairFacilityTaxId
        {
            get
            {
                return AdministrativeData.RepairFacilityInformation.RF_TAX_ID;
            }
        }

        public string DeductibleStatus
        {
            get
            {
                return AdministrativeData.ClaimInformation.DED_STATUS;
            }
        }

        public decimal Deductible
        {
            get
            {
                // Reads the deductible from the claim information; TotalAdjustments uses the
                // totals section's deductible instead.
                return AdministrativeData.ClaimInformation.DED_AMT;
            }
        }

        public string VehicleIdentifierNumber
        {
            get
            {
                return VehicleData.V_VIN;
            }
        }

        public string VehicleDescription
        {
            get
            {
                // Joins model year, make description and model with single spaces; for example,
                // year 2015, make X and model Y give "2015 X Y".
                return VehicleData.V_MODEL_YR + " " + VehicleData.V_MAKEDESC + " " + VehicleData.V_MODEL;
            }
        }

        public string BodyStyle
        {
            get
            {
                return VehicleData.V_BSTYLE;
            }
        }

        public string EngineSize
        {
            get
            {
                return VehicleData.V_ENGINE;
            }
        }

        public string License
        {
            get
            {
                return VehicleData.PLATE_NO;
            }
        }

        public string VehicleOptions
        {
            get
            {
                return VehicleData.V_OPTIONS;
            }
        }

        /// <summary>
        /// Builds a new list on every read, with one entry per detail line in the same order. Each
        /// read pays for the rebuild, and changes to a returned list are not kept. An empty
        /// DetailData gives an empty list.
        /// </summary>
        public List<EstimatePartPriceViewModel> PartsPrice
        {
            get
            {
                var result = new List<EstimatePartPriceViewModel>();
                foreach(var item in DetailData)
                {
                    // Both labor codes are looked up in the shared PartType catalog. A code
                    // missing from the catalog gives an empty string, never null. For a found
                    // text, every "Labor - " or "Operation - " is removed, so "Labor - X" becomes
                    // "X".
                    var model = new EstimatePartPriceViewModel
                    {
                        LineItem = item.LINE_NO,
                        EntryNumber = item.DB_REF,
                        LaborType = DotNetCieca.Helpers.Catalogs.PartType.ContainsKey(item.MOD_LBR_TY) ? DotNetCieca.Helpers.Catalogs.PartType[item.MOD_LBR_TY].Replace("Labor - ", "") : string.Empty,
                        Operation = DotNetCieca.Helpers.Catalogs.PartType.ContainsKey(item.LBR_OP) ? DotNetCieca.Helpers.Catalogs.PartType[item.LBR_OP].Replace("Operation - ", "") : string.Empty,
                        LineItemDescription = item.LINE_DESC,
                        PartType = item.PART_TYPE,
                        DollarAmount = item.ACT_PRICE,
                        LaborHours = item.MOD_LB_HRS
                    };
                    result.Add(model);
                }
                return result;
            }
        }

        public decimal NewPartsAmount
        {
            get
            {
                // Sums ACT_PRICE over the detail lines whose part type is exactly PAN or PAP; if
                // no line matches, the sum is 0. For example, lines PAN 120.00, PAP 30.00 and PAL
                // 50.00 give 150.00.
                return DetailData.Where(x => x.PART_TYPE == "PAN" || x.PART_TYPE == "PAP").Sum(x => x.ACT_PRICE);
            }
        }

        /// <summary>
        /// Works like NewPartsAmount but matches a single code; the amounts down to
        /// OtherPartsAmount differ only in that code.
        /// </summary>
        public decimal ReCoredPartsAmount
        {
            get
            {
                return DetailData.Where(x => x.PART_TYPE == "PAR").Sum(x => x.ACT_PRICE);
            }
        }

        public decimal LkqPartsAmount
        {
            get
            {
                return DetailData.Where(x => x.PART_TYPE == "PAL").Sum(x => x.ACT_PRICE);
            }
        }

        public decimal ReChromedPartsAmount
        {
            get
            {
                return DetailData.Where(x => x.PART_TYPE == "PAC").Sum(x => x.ACT_PRICE);
            }
        }

        public decimal AftermarketPartsAmount
        {
            get
            {
                return DetailData.Where(x => x.PART_TYPE == "PAA").Sum(x => x.ACT_PRICE);
            }
        }

        public decimal OtherPartsAmount
        {
            get
            {
                return DetailData.Where(x => x.PART_TYPE == "PAO").Sum(x => x.ACT_PRICE);
            }
        }

        public decimal? SubtotalPartsAmount
        {
            get
            {
                // Returns 0 unless the totals section holds a PAT subtotal entry. Only the entry's
                // presence matters; its own amount is not used.
                if (TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "PAT") == null) return decimal.Zero;
                return PartsPrice.Where(x => x.Operation.ToLower() != "sublet").Sum(x => x.DollarAmount) - OtherPartsAmount;
            }
        }

        public decimal SubtotalBodyLaborHours
        {
            get
            {
                // Takes the hours from the first LAB subtotal entry and ignores later entries with
                // the same code. If no entry exists, the null-conditional and coalescing operators
                // return 0 instead of throwing.
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAB")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalBodyLaborRate
        {
            get
            {
                // The rate comes from the profile's labor rate list, matched by LBR_TYPE, not from
                // the totals section.
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAB")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalBodyLaborAmount
        {
            get
            {
                // The amount is read as stored, not computed as hours times rate, so the three
                // values need not agree. For example, 2.5 hours at 50 need not show 125 here.
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAB")?.TTL_AMT ?? decimal.Zero;
            }
        }

        /// <summary>
        /// The frame, structural, paint, mechanical, electrical and diagnostic groups repeat the
        /// body pattern with codes LAF, LAS, LAR, LAM, LAE and LAD.
        /// </summary>
        public decimal SubtotalFrameLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAF")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalFrameLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAF")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalFrameLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAF")?.TTL_AMT ?? decimal.Zero;
            }
        }

        public decimal SubtotalStructuralLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAS")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalStructuralLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAS")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalStructuralLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAS")?.TTL_AMT ?? decimal.Zero;
            }
        }

        public decimal SubtotalPaintLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAR")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalPaintLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAR")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalPaintLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAR")?.TTL_AMT ?? decimal.Zero;
            }
        }

        /// <summary>
        /// Each of these getters scans its list again, so reading the hours, rate and amount of one
        /// group takes three searches.
        /// </summary>
        public decimal SubtotalMechanicalLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAM")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalMechanicalLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAM")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalMechanicalLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAM")?.TTL_AMT ?? decimal.Zero;
            }
        }

        public decimal SubtotalElectricalLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAE")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalElectricalLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAE")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalElectricalLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAE")?.TTL_AMT ?? decimal.Zero;
            }
        }

        public decimal SubtotalDiagnosticLaborHours
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAD")?.TTL_HRS ?? decimal.Zero;
            }
        }

        public decimal SubtotalDiagnosticLaborRate
        {
            get
            {
                return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAD")?.LBR_RATE ?? decimal.Zero;
            }
        }

        public decimal SubtotalDiagnosticLaborAmount
        {
            get
            {
                return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAD")?.TTL_AMT ?? decimal.Zero;
            }
        }

        public decimal Subtotal
        {
            get
            {
                // Grand total minus grand tax; for example, a total of 1,150.00 with 150.00 tax
                // gives 1,000.00.
                return TotalsData.TotalInformation.G_TTL_AMT - TotalsData.TotalInformation.G_TAX;
            }
        }

        public decimal SalesTax
        {
            get
            {
                return TotalsData.TotalInformation.G_TAX;
            }
        }

        public decimal BettermentAmount
        {
            get
            {
                return TotalsData.TotalInformation.G_BETT_AMT;
            }
        }

        public decimal TotalCostOfRepairs
        {
            get
            {
                return TotalsData.TotalInformation.G_TTL_AMT;
            }
        }

        public decimal Adjustments
        {
            get
            {
                // Reads the same betterment field as BettermentAmount, so the two return equal
                // values.
                return TotalsData.TotalInformation.G_BETT_AMT;
            }
        }

        public decimal TotalAdjustments
        {
            get
            {
                // Adds the deductible and betterment from the totals section; for example, 500.00
                // + 120.00 = 620.00. The claim-level Deductible property is not used here.
                return TotalsData.TotalInformation.G_DED_AMT + TotalsData.TotalInformation.G_BETT_AMT;
            }
        }

        public decimal NetCostOfRepairs
        {
            get
            {
                // Read directly from the net total field, not computed from TotalCostOfRepairs and
                // TotalAdjustments.
                return TotalsData.TotalInformation.N_TTL_AMT;
            }
        }

        /// <summary>
        /// Assigns each section of the given transaction so the getters above can read them;
        /// nothing is computed here. A null argument throws at the first assignment.
        /// </summary>
        public EstimateTransactionModel(EstimateTransaction transaction)
        {
            UniqueIdentifier = transaction.UniqueIdentifier;
            EstimatingPlatform = transaction.EstimatingPlatform;
            EnvelopeData = transaction.EnvelopeData;
            AdministrativeData = transaction.AdministrativeData;
            VehicleData = transaction.VehicleData;
            DetailData = transaction.DetailData;
            ProfileData = transaction.ProfileData;
            TotalsData = transaction.TotalsData;
            NonOemSupplierData = transaction.NonOemSupplierData;
        }
    }
}
