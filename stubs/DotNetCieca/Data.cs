// Stand-in for DotNetCieca.Data: the sections of a CIECA EMS file set, with the fields, named as
// in the dBase files, that this service reads. A section whose file is absent keeps these defaults.
using System;
using System.Collections.Generic;

namespace DotNetCieca.Data
{
    public class EnvelopeData
    {
        public string EST_SYSTEM { get; set; }
        public string EMS_VER { get; set; }
        public string ESTFILE_ID { get; set; }
        public string SUPP_NO { get; set; }
        public bool STATUS { get; set; }
        public DateTime CREATE_DT { get; set; }
    }

    public class AdministrativeData
    {
        public ClaimInformation ClaimInformation { get; set; } = new ClaimInformation();
        public CustomerInformation CustomerInformation { get; set; } = new CustomerInformation();
        public EstimatorInformation EstimatorInformation { get; set; } = new EstimatorInformation();
        public RepairFacilityInformation RepairFacilityInformation { get; set; } = new RepairFacilityInformation();
    }

    public class ClaimInformation
    {
        public string INS_CO_NM { get; set; }
        public string CLM_NO { get; set; }
        public string POLICY_NO { get; set; }
        public DateTime? LOSS_DATE { get; set; }
        public string DED_STATUS { get; set; }
        public decimal DED_AMT { get; set; }
    }

    public class CustomerInformation
    {
        public string INSD_FN { get; set; }
        public string INSD_LN { get; set; }
        public string CLMT_FN { get; set; }
        public string CLMT_LN { get; set; }
        public string OWNR_FN { get; set; }
        public string OWNR_LN { get; set; }
    }

    public class EstimatorInformation
    {
        public string EST_CT_FN { get; set; }
        public string EST_CT_LN { get; set; }
    }

    public class RepairFacilityInformation
    {
        public string RF_CO_NM { get; set; }
        public string RF_ADDR1 { get; set; }
        public string RF_PH1 { get; set; }
        public string RF_TAX_ID { get; set; }
    }

    public class VehicleData
    {
        public string V_MODEL_YR { get; set; }
        public string V_MAKEDESC { get; set; }
        public string V_MODEL { get; set; }
        public string V_VIN { get; set; }
        public string V_BSTYLE { get; set; }
        public string V_ENGINE { get; set; }
        public string PLATE_NO { get; set; }
        public string V_OPTIONS { get; set; }
        public string V_MILEAGE { get; set; }
    }

    public class DetailData
    {
        public int LINE_NO { get; set; }
        public string DB_REF { get; set; }
        public string MOD_LBR_TY { get; set; }
        public string LBR_OP { get; set; }
        public string LINE_DESC { get; set; }
        public string OEM_PARTNO { get; set; }
        public string PART_TYPE { get; set; }
        public decimal ACT_PRICE { get; set; }
        public decimal MOD_LB_HRS { get; set; }
    }

    public class ProfileData
    {
        public string ProfileName { get; set; }
        public List<LaborRateInformation> LaborRatesInformation { get; set; } = new List<LaborRateInformation>();
    }

    public class LaborRateInformation
    {
        public string LBR_TYPE { get; set; }
        public decimal LBR_RATE { get; set; }
    }

    public class TotalsData
    {
        public TotalInformation TotalInformation { get; set; } = new TotalInformation();
        public List<SubtotalInformation> SubtotalInformation { get; set; } = new List<SubtotalInformation>();
    }

    public class TotalInformation
    {
        public decimal G_TTL_AMT { get; set; }
        public decimal G_TAX { get; set; }
        public decimal G_BETT_AMT { get; set; }
        public decimal G_DED_AMT { get; set; }
        public decimal N_TTL_AMT { get; set; }
    }

    public class SubtotalInformation
    {
        public string TTL_TYPECD { get; set; }
        public decimal TTL_HRS { get; set; }
        public decimal TTL_AMT { get; set; }
    }

    public class NonOemSupplierData
    {
    }
}
