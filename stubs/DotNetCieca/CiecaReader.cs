// Stand-in for DotNetCieca.Readers: reads a CIECA EMS file set, named after its envelope
// <id>.env, from the folder the envelope is in. A section whose file is absent stays empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotNetCieca.Data;
using DotNetCieca.Transactions;

namespace DotNetCieca.Readers
{
    public enum EstimatingPlatform
    {
        Audatex,
        CCC,
        Mitchell
    }

    public class CiecaReaderResult
    {
        public ITransaction Transaction { get; set; }
    }

    public class CiecaReader
    {
        private readonly string _folder;
        private readonly string _identifier;

        public CiecaReader(string envFilePath)
        {
            _folder = Path.GetDirectoryName(envFilePath);
            _identifier = Path.GetFileNameWithoutExtension(envFilePath);
        }

        public EnvelopeData EnvelopeData { get; private set; }

        public void ReadEnvelope()
        {
            EnvelopeData = DbfTable.Fill<EnvelopeData>(FirstOf(DbfTable.Read(Path.Combine(_folder, _identifier + ".env"))));
        }

        public AdministrativeData ReadAdministrativeData()
        {
            var record = First("ad1", "a");
            foreach (var field in First("ad2", "b"))
            {
                record[field.Key] = field.Value;
            }

            return new AdministrativeData
            {
                ClaimInformation = DbfTable.Fill<ClaimInformation>(record),
                CustomerInformation = DbfTable.Fill<CustomerInformation>(record),
                EstimatorInformation = DbfTable.Fill<EstimatorInformation>(record),
                RepairFacilityInformation = DbfTable.Fill<RepairFacilityInformation>(record)
            };
        }

        public VehicleData ReadVehicleData()
        {
            return DbfTable.Fill<VehicleData>(First("veh", "v"));
        }

        public CiecaReaderResult Read()
        {
            ReadEnvelope();
            string supplement = EnvelopeData.SUPP_NO;
            EstimateTransaction transaction = string.IsNullOrEmpty(supplement) || supplement == "0"
                ? new EstimateTransaction()
                : new SupplementTransaction { Number = supplement };

            transaction.UniqueIdentifier = _identifier;
            transaction.EstimatingPlatform = EnvelopeData.EST_SYSTEM == "A" ? EstimatingPlatform.Audatex
                : EnvelopeData.EST_SYSTEM == "M" ? EstimatingPlatform.Mitchell : EstimatingPlatform.CCC;
            transaction.EnvelopeData = EnvelopeData;
            transaction.AdministrativeData = ReadAdministrativeData();
            transaction.VehicleData = ReadVehicleData();
            transaction.DetailData = Records("lin").Select(DbfTable.Fill<DetailData>).ToList();
            First("pfh").TryGetValue("ID_PRO_NAM", out string profileName);
            transaction.ProfileData = new ProfileData
            {
                ProfileName = profileName,
                LaborRatesInformation = Records("pfl").Select(DbfTable.Fill<LaborRateInformation>).ToList()
            };
            transaction.TotalsData = new TotalsData
            {
                TotalInformation = DbfTable.Fill<TotalInformation>(First("ttl")),
                SubtotalInformation = Records("stl").Select(DbfTable.Fill<SubtotalInformation>).ToList()
            };
            return new CiecaReaderResult { Transaction = transaction };
        }

        private List<Dictionary<string, string>> Records(string extension, string letter = "")
        {
            foreach (string name in new[] { _identifier + "." + extension, _identifier + letter + "." + extension })
            {
                string path = Path.Combine(_folder, name);
                if (File.Exists(path))
                {
                    return DbfTable.Read(path);
                }
            }
            return new List<Dictionary<string, string>>();
        }

        private Dictionary<string, string> First(string extension, string letter = "")
        {
            return FirstOf(Records(extension, letter));
        }

        private static Dictionary<string, string> FirstOf(List<Dictionary<string, string>> records)
        {
            return records.FirstOrDefault() ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
