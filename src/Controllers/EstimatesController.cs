/*
 * Serves a folder of estimate file sets over HTTP. Each set is keyed by the base name of its .env
 * file, and its sibling files share that name with their own extensions; three of them may also
 * carry an a, b or v before the extension. Listing and file download both depend on that naming,
 * while parsing opens a set through its .env path with CiecaReader. Import does not use local
 * sets: it pulls transactions from a remote endpoint, as ImportEstimateData, and writes them with
 * CiecaWriter into whichever target folders the response names.
 */
using DotNetCieca.Readers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using FennoRo.Estimate.Filters;
using FennoRo.Estimate.Models;

namespace FennoRo.Estimate.Controllers
{
    public class EstimatesController : ApiController
    {
        /// <summary>
        /// A missing folder gives an empty list instead of an error. Each .env file yields a
        /// preview only if all required companion files exist and reading them throws nothing.
        /// </summary>
        [HttpGet]
        public IEnumerable<EmsDataPreviewModel> All([FromUri] string path)
        {
            if (!Directory.Exists(path))
            {
                return new List<EmsDataPreviewModel>();
            }

            List<EmsDataPreviewModel> models = new List<EmsDataPreviewModel>();
            // Only the top level of the folder is searched, so sets in subfolders are not listed.
            IEnumerable<string> files = Directory.EnumerateFiles(path, "*.env");

            foreach (string file in files)
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(file);

                    // For an envelope named EST1.env, either EST1.ad1 or EST1a.ad1 satisfies this
                    // check; the .ad2 and .veh checks below follow the same pattern with b and v.
                    string ad1 = Path.Combine(path, fileName + ".ad1");
                    string ad12 = Path.Combine(path, fileName + "a.ad1");
                    if (!File.Exists(ad1) && !File.Exists(ad12))
                    {
                        continue;
                    }

                    string ad2 = Path.Combine(path, fileName + ".ad2");
                    string ad22 = Path.Combine(path, fileName + "b.ad2");
                    if (!File.Exists(ad2) && !File.Exists(ad22))
                    {
                        continue;
                    }

                    string veh = Path.Combine(path, fileName + ".veh");
                    string veh2 = Path.Combine(path, fileName + "v.veh");
                    if (!File.Exists(veh) && !File.Exists(veh2))
                    {
                        continue;
                    }

                    // The .lin file has no alternate name, so it must match the envelope name
                    // exactly.
                    if (!File.Exists(Path.Combine(path, fileName + ".lin")))
                    {
                        continue;
                    }

                    string pfh = Path.Combine(path, fileName + ".pfh");
                    string pfl = Path.Combine(path, fileName + ".pfl");
                    string pfp = Path.Combine(path, fileName + ".pfp");
                    string pfm = Path.Combine(path, fileName + ".pfm");
                    string pft = Path.Combine(path, fileName + ".pft");
                    string pfo = Path.Combine(path, fileName + ".pfo");

                    // The set is skipped only when all six of these are missing; any one of them
                    // is enough.
                    if (!File.Exists(pfh) && !File.Exists(pfl) && !File.Exists(pfp) && !File.Exists(pfm) && !File.Exists(pft) && !File.Exists(pfo))
                    {
                        continue;
                    }

                    CiecaReader reader = new CiecaReader(file);
                    reader.ReadEnvelope();
                    var envelope = reader.EnvelopeData;
                    var admin = reader.ReadAdministrativeData();
                    var vehicle = reader.ReadVehicleData();

                    // Names are joined with interpolation, so a null first or last name becomes an
                    // empty string and leaves a stray space rather than failing.
                    EmsDataPreviewModel model = new EmsDataPreviewModel
                    {
                        ClaimNumber = admin.ClaimInformation.CLM_NO,
                        Vehicle = $"{vehicle.V_MAKEDESC} {vehicle.V_MODEL}",
                        Vin = vehicle.V_VIN,
                        Insured = $"{admin.CustomerInformation.INSD_FN } {admin.CustomerInformation.INSD_LN}",
                        Claimant = $"{admin.CustomerInformation.CLMT_FN } {admin.CustomerInformation.CLMT_LN}",
                        Owner = $"{admin.CustomerInformation.OWNR_FN } {admin.CustomerInformation.OWNR_LN}",
                        InsuranceCompany = admin.ClaimInformation.INS_CO_NM,
                        IsCommited = envelope.STATUS,
                        FileIdentifier = Path.GetFileNameWithoutExtension(file),
                        Supplement = envelope.SUPP_NO,
                        Path = path,
                        Date = envelope.CREATE_DT.ToString("MM/dd/yyyy")
                    };

                    models.Add(model);
                }
                catch { }
            }

            return models;
        }

        /// <summary>
        /// Reads the whole set and wraps it by type. Any transaction that is not a
        /// SupplementTransaction goes through the estimate branch.
        /// </summary>
        [HttpGet]
        [PascalCase]
        public DotNetCieca.Transactions.ITransaction Ems(string path, string fileIdentifier)
        {
            CiecaReader reader = new CiecaReader(Path.Combine(path, fileIdentifier + ".env"));
            var result = reader.Read();

            if (result.Transaction is DotNetCieca.Transactions.SupplementTransaction)
            {
                return new SupplementTransactionModel(result.Transaction as DotNetCieca.Transactions.SupplementTransaction);
            }

            return new EstimateTransactionModel(result.Transaction as DotNetCieca.Transactions.EstimateTransaction);
        }

        /// <summary>
        /// Returns every file of one set as base64 text. Before anything is read, the set is
        /// rejected with 400 if the vehicle has no mileage, or if its platform is the
        /// version-checked one and its EmsVersion is anything other than "2.6".
        /// </summary>
        [HttpGet]
        public List<EmsFile> Files(string path, string fileIdentifier)
        {
            var file = Path.Combine(path, fileIdentifier + ".env");
            CiecaReader reader = new CiecaReader(file);
            var result = reader.Read();
            var vehicle = reader.ReadVehicleData();

            if (string.IsNullOrEmpty(vehicle.V_MILEAGE))
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("EMS does not contain mileage. Mileage is required in order to attach it")
                });
            }

            // Only this one platform is version-checked; sets from every other platform pass
            // regardless of EmsVersion.
            if (result.Transaction.EmsVersion != "2.6" && result.Transaction.EstimatingPlatform == DotNetCieca.Readers.EstimatingPlatform.Audatex)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("WARNING: You are attempting to upload Audatex 2.01 EMS version. FennoRo requires Audatex 2.60 EMS version. Please upload 2.60 format or call 555-010-0199 for assistance.")
                });
            }

            List<EmsFile> files = new List<EmsFile>();

            // The wildcard also matches other sets that share the prefix: for EST1 it returns
            // EST10.env too. The filter below keeps only names of the form EST1.ext plus the three
            // suffixed alternates, compared case-insensitively, so EST10.env is dropped.
            foreach (var item in Directory.EnumerateFiles(path, $"{fileIdentifier}*"))
            {
                string name = Path.GetFileName(item);
                if (!name.StartsWith(fileIdentifier + ".", StringComparison.OrdinalIgnoreCase) && !new[] { "a.ad1", "b.ad2", "v.veh" }.Any(x => name.Equals(fileIdentifier + x, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                EmsFile emsFile = new EmsFile();
                using (FileStream fileStream = new FileStream(item, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file, and the base64 text is broken into
                    // lines of 76 characters. Only the file name, without its folder, is returned.
                    byte[] bytes = new byte[fileStream.Length];
                    fileStream.Read(bytes, 0, Convert.ToInt32(fileStream.Length));
                    emsFile.Content = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                    emsFile.Filename = Path.GetFileName(fileStream.Name);
                    files.Add(emsFile);
                }
            }

            return files;
        }

        /// <summary>
        /// Posts the Ids and Token to the endpoint the client supplies. A non-200 reply is passed
        /// back as 400 with the remote body. Otherwise each returned transaction is written once
        /// for every target folder whose path is set, and a missing folder is created first.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> Import([FromBody] ImportEmsModel model)
        {
            using (HttpClientHandler handler = new HttpClientHandler())
            {
                using (HttpClient http = new HttpClient(handler, false))
                {
                    var response = await http.PostAsJsonAsync(model.ApiEndpoint, new { Ids = model.Ids, Token = model.Token });
                    string responseResult = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        return BadRequest(responseResult);
                    }

                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<ImportEstimateData>(responseResult);

                    foreach (var transaction in data.Transactions)
                    {
                        // The full identifier is kept here because the first three targets shorten
                        // it on the transaction itself, and the last target needs the original.
                        // For 1234567890, the first three write 1234567 and the fourth writes
                        // 1234567890. Substring(0, 7) needs at least seven characters.
                        string uniqueIdentifier = transaction.UniqueIdentifier;
                        if (!string.IsNullOrEmpty(data.AdpPenProImportPath))
                        {
                            if (!Directory.Exists(data.AdpPenProImportPath))
                            {
                                Directory.CreateDirectory(data.AdpPenProImportPath);
                            }

                            // Platform and identifier are set on the shared transaction object
                            // before each write, so every branch overwrites what an earlier branch
                            // set.
                            transaction.EstimatingPlatform = EstimatingPlatform.Audatex;
                            transaction.UniqueIdentifier = transaction.UniqueIdentifier.Substring(0, 7);
                            new DotNetCieca.Writers.CiecaWriter(transaction.UniqueIdentifier, transaction).Write(data.AdpPenProImportPath);
                        }

                        if (!string.IsNullOrEmpty(data.AdpShoplinkImportPath))
                        {
                            if (!Directory.Exists(data.AdpShoplinkImportPath))
                            {
                                Directory.CreateDirectory(data.AdpShoplinkImportPath);
                            }

                            transaction.EstimatingPlatform = EstimatingPlatform.Audatex;
                            // If the first branch already ran, the identifier is already seven
                            // characters long, so taking seven again leaves it unchanged.
                            transaction.UniqueIdentifier = transaction.UniqueIdentifier.Substring(0, 7);
                            new DotNetCieca.Writers.CiecaWriter(transaction.UniqueIdentifier, transaction).Write(data.AdpShoplinkImportPath);
                        }

                        if (!string.IsNullOrEmpty(data.CccPatchwaysImportPath))
                        {
                            if (!Directory.Exists(data.CccPatchwaysImportPath))
                            {
                                Directory.CreateDirectory(data.CccPatchwaysImportPath);
                            }

                            transaction.EstimatingPlatform = EstimatingPlatform.CCC;
                            transaction.UniqueIdentifier = transaction.UniqueIdentifier.Substring(0, 7);
                            new DotNetCieca.Writers.CiecaWriter(transaction.UniqueIdentifier, transaction).Write(data.CccPatchwaysImportPath);
                        }

                        if (!string.IsNullOrEmpty(data.MichellUltraMateImportPath))
                        {
                            if (!Directory.Exists(data.MichellUltraMateImportPath))
                            {
                                Directory.CreateDirectory(data.MichellUltraMateImportPath);
                            }

                            transaction.EstimatingPlatform = EstimatingPlatform.Mitchell;
                            // The saved full identifier is restored, so this target is written
                            // under the untruncated name.
                            transaction.UniqueIdentifier = uniqueIdentifier;
                            new DotNetCieca.Writers.CiecaWriter(transaction.UniqueIdentifier, transaction).Write(data.MichellUltraMateImportPath);
                        }
                    }
                }
            }

            return Ok();
        }
    }

    /// <summary>
    /// Deserialized from the remote reply. A null or empty path skips that target.
    /// </summary>
    public class ImportEstimateData
    {
        /// <summary>
        /// Starts as an empty list, so a reply that leaves out Transactions writes nothing.
        /// </summary>
        public List<DotNetCieca.Transactions.AdministrativeDataTransaction> Transactions { get; set; } = new List<DotNetCieca.Transactions.AdministrativeDataTransaction>();

        public string MichellUltraMateImportPath { get; set; }
        public string AdpPenProImportPath { get; set; }
        public string AdpShoplinkImportPath { get; set; }
        public string CccPatchwaysImportPath { get; set; }
    }
}
