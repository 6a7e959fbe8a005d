// Stand-in for DotNetCieca.Transactions: a CIECA EMS file set read as a whole.
using System.Collections.Generic;
using DotNetCieca.Data;
using DotNetCieca.Readers;

namespace DotNetCieca.Transactions
{
    public interface ITransaction
    {
        string UniqueIdentifier { get; set; }
        EstimatingPlatform EstimatingPlatform { get; set; }
        string EmsVersion { get; }
    }

    public class AdministrativeDataTransaction : ITransaction
    {
        public string UniqueIdentifier { get; set; }
        public EstimatingPlatform EstimatingPlatform { get; set; }
        public string EmsVersion
        {
            get
            {
                return EnvelopeData.EMS_VER;
            }
        }

        public EnvelopeData EnvelopeData { get; set; } = new EnvelopeData();
        public AdministrativeData AdministrativeData { get; set; } = new AdministrativeData();
        public VehicleData VehicleData { get; set; } = new VehicleData();
    }

    public class EstimateTransaction : AdministrativeDataTransaction
    {
        public List<DetailData> DetailData { get; set; } = new List<DetailData>();
        public ProfileData ProfileData { get; set; } = new ProfileData();
        public TotalsData TotalsData { get; set; } = new TotalsData();
        public NonOemSupplierData NonOemSupplierData { get; set; } = new NonOemSupplierData();
    }

    public class SupplementTransaction : EstimateTransaction
    {
        public string Number { get; set; }
    }
}
