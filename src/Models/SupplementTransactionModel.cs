/*
 * Presents a supplement transaction as a flat set of display values. The constructor takes each
 * data section from an existing transaction, and every convenience property then reads or derives
 * its value on demand from those sections. Name and vehicle fields join raw parts with spaces.
 * Part totals filter detail lines by a part-type code and sum their actual price. Labor figures
 * take the first totals or rate entry with a given code, or 0.00 when none exists. Nothing is
 * cached, and the getters dereference their sections, so a null section makes the matching getter
 * throw.
 */
using DotNetCieca.Data;
using DotNetCieca.Helpers;
using DotNetCieca.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FennoRo.Estimate.Models
{
  public class SupplementTransactionModel : SupplementTransaction
  {
    #region Convenience Properties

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
        return ProfileData.ProfileName;
      }
    }

    public string DamageAssessedBy
    {
      get
      {
        // Unlike the customer names below, this puts the last name first, e.g. "Smith John". C#
        // concatenation treats a null part as empty, so missing parts leave stray spaces rather
        // than throwing.
        return AdministrativeData.EstimatorInformation.EST_CT_LN + " " + AdministrativeData.EstimatorInformation.EST_CT_FN;
      }
    }

    public DateTime? DateOfLoss
    {
      get
      {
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
        // First name then last, e.g. "Jane Doe". When both parts are null the result is a single
        // space, not null or empty.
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
        // Model year, make and model joined with single spaces, e.g. "2015 Ford Focus".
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

    public List<EstimatePartPriceViewModel> PartsPrice
    {
      get
      {
        // A new list is built on every read. Changing it does not touch DetailData, and
        // SubtotalPartsAmount rebuilds it each time it is evaluated.
        List<EstimatePartPriceViewModel> result = new List<EstimatePartPriceViewModel>();
        foreach (DetailData detail in DetailData)
        {
          // LaborType and Operation are both looked up in Catalogs.PartType, keyed by MOD_LBR_TY
          // and LBR_OP respectively. The "Labor - " or "Operation - " prefix is stripped from the
          // catalog text. A code missing from the catalog gives an empty string instead of a
          // missing-key exception.
          var model = new EstimatePartPriceViewModel
          {
            LineItem = detail.LINE_NO,
            EntryNumber = detail.DB_REF,
            LaborType = (Catalogs.PartType.ContainsKey(detail.MOD_LBR_TY)) ? Catalogs.PartType[detail.MOD_LBR_TY].Replace("Labor - ", "") : string.Empty,
            Operation = (Catalogs.PartType.ContainsKey(detail.LBR_OP)) ? Catalogs.PartType[detail.LBR_OP].Replace("Operation - ", "") : string.Empty,
            LineItemDescription = detail.LINE_DESC,
            PartType = detail.PART_TYPE,
            DollarAmount = detail.ACT_PRICE,
            LaborHours = detail.MOD_LB_HRS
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
        // Two codes count as new parts here. Codes are compared case-sensitively, and an empty
        // DetailData sums to 0. A line whose PART_TYPE matches none of the six part totals is
        // counted in none of them.
        return (from x in DetailData where x.PART_TYPE == "PAN" || x.PART_TYPE == "PAP" select x.ACT_PRICE).Sum();
      }
    }

    public decimal ReCoredPartsAmount
    {
      get
      {
        return (from x in DetailData where x.PART_TYPE == "PAR" select x.ACT_PRICE).Sum();
      }
    }

    public decimal LkqPartsAmount
    {
      get
      {
        return (from x in DetailData where x.PART_TYPE == "PAL" select x.ACT_PRICE).Sum();
      }
    }

    public decimal ReChromedPartsAmount
    {
      get
      {
        return (from x in DetailData where x.PART_TYPE == "PAC" select x.ACT_PRICE).Sum();
      }
    }

    public decimal AftermarketPartsAmount
    {
      get
      {
        return (from x in DetailData where x.PART_TYPE == "PAA" select x.ACT_PRICE).Sum();
      }
    }

    public decimal OtherPartsAmount
    {
      get
      {
        // This total is subtracted in SubtotalPartsAmount below.
        return (from x in DetailData where x.PART_TYPE == "PAO" select x.ACT_PRICE).Sum();
      }
    }

    /// <summary>
    /// Sum of all line items not set to Sublet, less the other parts amount.
    /// </summary>
    public decimal? SubtotalPartsAmount
    {
      get
      {
        // The "PAT" subtotal entry is only checked for presence; its amount is never read. Without
        // it the result is 0, so the getter never returns null despite the nullable type.
        if (TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "PAT") == null) return 0;
        // Sums every detail line whose Operation is not "sublet", compared case-insensitively
        // after the catalog prefix is stripped, then subtracts OtherPartsAmount. There is no
        // part-type filter, so labor-only lines count too. Example: a 100 replace line, a 50
        // sublet line and a 30 "PAO" replace line give 130 - 30 = 100.
        return PartsPrice.Where(x => x.Operation.ToLower() != "sublet").Sum(x => x.DollarAmount) - OtherPartsAmount;
      }
    }

    #region BODY

    /// <summary>
    /// Subtotal Body Labor Hours
    /// </summary>
    public decimal SubtotalBodyLaborHours
    {
      get
      {
        // Body labor uses the "LAB" code. Hours and amount come from the totals subtotal entries,
        // while the rate comes from the profile. If codes are duplicated the first match wins, and
        // a missing entry yields 0.00. The frame, structural, paint, mechanical, electrical and
        // diagnostic groups repeat this pattern with their own codes.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAB")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalBodyLaborRate
    {
      get
      {
        // The rate is read from the profile separately from the totals. The amount is taken as
        // stored rather than computed as hours times rate, so the three values are not forced to
        // agree.
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAB")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalBodyLaborAmount
    {
      get
      {
        // If no "LAB" subtotal exists, hours and amount are both 0.00, even when the profile still
        // supplies a nonzero rate.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAB")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region FRAME
    /// <summary>
    /// Subtotal Frame Labor Hours
    /// </summary>
    public decimal SubtotalFrameLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAF")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalFrameLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAF")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalFrameLaborAmount
    {
      get
      {
        // Same lookup as the frame hours, reading TTL_AMT instead of TTL_HRS from the first "LAF"
        // entry.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAF")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region STRUCTURAL
    public decimal SubtotalStructuralLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAS")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalStructuralLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAS")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalStructuralLaborAmount
    {
      get
      {
        // Like the other amounts, this returns 0.00 when the "LAS" subtotal is absent.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAS")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region PAINT
    public decimal SubtotalPaintLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAR")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalPaintLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAR")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalPaintLaborAmount
    {
      get
      {
        // Paint labor is keyed "LAR" in both the totals and the profile rates.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAR")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region MECHANICAL
    public decimal SubtotalMechanicalLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAM")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalMechanicalLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAM")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalMechanicalLaborAmount
    {
      get
      {
        // Mechanical amount from the first "LAM" subtotal, or 0.00.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAM")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region ELECTRICAL
    public decimal SubtotalElectricalLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAE")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalElectricalLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAE")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalElectricalLaborAmount
    {
      get
      {
        // Electrical amount from the first "LAE" subtotal, or 0.00.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAE")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    #region DIAGNOSTIC
    public decimal SubtotalDiagnosticLaborHours
    {
      get
      {
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAD")?.TTL_HRS ?? 0.00M;
      }
    }

    public decimal SubtotalDiagnosticLaborRate
    {
      get
      {
        return ProfileData.LaborRatesInformation.FirstOrDefault(x => x.LBR_TYPE == "LAD")?.LBR_RATE ?? 0.00M;
      }
    }

    public decimal SubtotalDiagnosticLaborAmount
    {
      get
      {
        // Diagnostic amount from the first "LAD" subtotal, or 0.00.
        return TotalsData.SubtotalInformation.FirstOrDefault(x => x.TTL_TYPECD == "LAD")?.TTL_AMT ?? 0.00M;
      }
    }
    #endregion

    /// <summary>
    /// Grand total less tax.
    /// </summary>
    public decimal Subtotal
    {
      get
      {
        // Example: a grand total of 1,080 with 80 tax gives 1,000.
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
        // Reads the same G_BETT_AMT field that Adjustments returns.
        return (TotalsData.TotalInformation.G_BETT_AMT);
      }
    }

    public decimal TotalCostOfRepairs
    {
      get
      {
        return TotalsData.TotalInformation.G_TTL_AMT;
      }
    }

    /// <summary>
    /// Line 31 - Amount specified by the Insurance company to adjust
    /// the value of the repair.
    /// </summary>
    public decimal Adjustments
    {
      get
      {
        // Same value as BettermentAmount.
        return TotalsData.TotalInformation.G_BETT_AMT;
      }
    }

    /// <summary>
    /// Line 33 - Sum of all adjustments.
    /// </summary>
    public decimal TotalAdjustments
    {
      get
      {
        // Deductible plus betterment, e.g. 500 + 120 = 620.
        return TotalsData.TotalInformation.G_DED_AMT + TotalsData.TotalInformation.G_BETT_AMT;
      }
    }

    /// <summary>
    /// Line 36 - Net amout the insurance company must pay, (line 24 - line 33)
    /// </summary>
    public decimal NetCostOfRepairs
    {
      get
      {
        // Read straight from N_TTL_AMT rather than computed as TotalCostOfRepairs minus
        // TotalAdjustments.
        return TotalsData.TotalInformation.N_TTL_AMT;
      }
    }
    #endregion

    /// <summary>
    /// Initialize a SupplementTransactionModel from a SupplementTransaction object.
    /// </summary>
    /// <param name="transaction">SupplementTransaction</param>
    public SupplementTransactionModel(SupplementTransaction transaction)
    {
      // Assigns every section from the source transaction. The convenience properties read
      // EnvelopeData, AdministrativeData, VehicleData, DetailData, ProfileData and TotalsData, so
      // those must be set in the source for the getters to work.
      this.UniqueIdentifier = transaction.UniqueIdentifier;
      this.EstimatingPlatform = transaction.EstimatingPlatform;
      this.Number = transaction.Number;
      this.EnvelopeData = transaction.EnvelopeData;
      this.AdministrativeData = transaction.AdministrativeData;
      this.VehicleData = transaction.VehicleData;
      this.DetailData = transaction.DetailData;
      this.ProfileData = transaction.ProfileData;
      this.TotalsData = transaction.TotalsData;
      this.NonOemSupplierData = transaction.NonOemSupplierData;
    }
  }
}
