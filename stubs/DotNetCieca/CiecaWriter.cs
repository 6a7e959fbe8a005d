// Stand-in for DotNetCieca.Writers: writes an assignment as the envelope, administrative and
// vehicle files of a CIECA EMS file set, named as the transaction's estimating platform names them.
using System.IO;
using DotNetCieca.Readers;
using DotNetCieca.Transactions;

namespace DotNetCieca.Writers
{
    public class CiecaWriter
    {
        private readonly string _uniqueIdentifier;
        private readonly AdministrativeDataTransaction _transaction;

        public CiecaWriter(string uniqueIdentifier, AdministrativeDataTransaction transaction)
        {
            _uniqueIdentifier = uniqueIdentifier;
            _transaction = transaction;
        }

        public void Write(string folder)
        {
            bool audatex = _transaction.EstimatingPlatform == EstimatingPlatform.Audatex;
            string path = Path.Combine(folder, _uniqueIdentifier);
            var admin = _transaction.AdministrativeData;

            _transaction.EnvelopeData.EST_SYSTEM = _transaction.EstimatingPlatform.ToString().Substring(0, 1);
            DbfTable.Write(path + ".env", _transaction.EnvelopeData);
            DbfTable.Write(path + (audatex ? "a" : "") + ".ad1", admin.ClaimInformation, admin.CustomerInformation);
            DbfTable.Write(path + (audatex ? "b" : "") + ".ad2", admin.EstimatorInformation, admin.RepairFacilityInformation);
            DbfTable.Write(path + (audatex ? "v" : "") + ".veh", _transaction.VehicleData);
        }
    }
}
