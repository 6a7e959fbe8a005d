/*
 * Runs the import controller against a separate ImportApi.exe process, started under mono with a
 * free port and a JSON data file, and then inspects the folders the import writes. The data file
 * holds the token, one import path per estimating system with the Shoplink one left empty, and two
 * assignments keyed by id. Each platform folder is read back with CiecaReader to check the
 * platform, claim number and VIN of each assignment. The endpoint process is killed in finally, so
 * a failed assertion does not leave it running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web.Http.Results;
using DotNetCieca.Readers;
using FennoRo.Estimate.Controllers;
using FennoRo.Estimate.Models;
using Xunit;

namespace FennoRo.Estimate.Tests
{
    public class ImportTests
    {
        [Fact]
        public async Task ImportWritesEachAssignmentIntoEachFolderThatIsSet()
        {
            string folder = ServiceFixture.NewFolder();
            File.WriteAllText(Path.Combine(folder, "data.json"), @"{
                'Token': 'shop-token', 'MichellUltraMateImportPath': 'ultramate', 'AdpPenProImportPath': 'penpro',
                'AdpShoplinkImportPath': '', 'CccPatchwaysImportPath': 'pathways',
                'Assignments': {
                    '7': { 'UniqueIdentifier': 'SEVEN001', 'AdministrativeData': { 'ClaimInformation': { 'CLM_NO': 'C-7' } }, 'VehicleData': { 'V_VIN': 'VIN7' } },
                    '8': { 'UniqueIdentifier': 'EIGHT001', 'AdministrativeData': { 'ClaimInformation': { 'CLM_NO': 'C-8' } }, 'VehicleData': { 'V_VIN': 'VIN8' } } } }");
            // Binding to port 0 makes the system pick a free port, and the listener is stopped at
            // once so the launched process can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportApi.exe");
            var endpoint = Process.Start(new ProcessStartInfo("mono", $"\"{stub}\" {port} \"{Path.Combine(folder, "data.json")}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Reading one line blocks until the process writes to standard output, so the
                // import is not sent before it is listening.
                endpoint.StandardOutput.ReadLine();
                var model = new ImportEmsModel { ApiEndpoint = $"http://localhost:{port}/", Token = "shop-token", Ids = { 7, 8 } };

                Assert.IsType<OkResult>(await new EstimatesController().Import(model));

                // Only the three non-empty import paths become folders. The empty Shoplink path
                // yields none, so the listing is data.json plus pathways, penpro and ultramate.
                Assert.Equal(new[] { "data.json", "pathways", "penpro", "ultramate" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(x => x));
                // Ordinal order puts '.' before lowercase letters, so EIGHT00.env sorts ahead of
                // EIGHT00a.ad1. In this folder an a, b or v letter comes before the extension.
                Assert.Equal(new[] { "EIGHT00.env", "EIGHT00a.ad1", "EIGHT00b.ad2", "EIGHT00v.veh", "SEVEN00.env", "SEVEN00a.ad1", "SEVEN00b.ad2", "SEVEN00v.veh" },
                    Directory.GetFiles(Path.Combine(folder, "penpro")).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));
                foreach (var set in new[] { Tuple.Create("penpro", EstimatingPlatform.Audatex), Tuple.Create("pathways", EstimatingPlatform.CCC), Tuple.Create("ultramate", EstimatingPlatform.Mitchell) })
                {
                    foreach (var assignment in new[] { Tuple.Create("SEVEN001", "7"), Tuple.Create("EIGHT001", "8") })
                    {
                        // Mitchell files keep the full identifier and the others cut it to seven
                        // characters, so SEVEN001 becomes SEVEN00.env.
                        string name = set.Item2 == EstimatingPlatform.Mitchell ? assignment.Item1 : assignment.Item1.Substring(0, 7);
                        var reader = new CiecaReader(Path.Combine(folder, set.Item1, name + ".env"));
                        Assert.Equal(set.Item2, reader.Read().Transaction.EstimatingPlatform);
                        Assert.Equal("C-" + assignment.Item2, reader.ReadAdministrativeData().ClaimInformation.CLM_NO);
                        Assert.Equal("VIN" + assignment.Item2, reader.ReadVehicleData().V_VIN);
                    }
                }
                Assert.Equal(new[] { "EIGHT00.ad1", "EIGHT00.ad2", "EIGHT00.env", "EIGHT00.veh", "SEVEN00.ad1", "SEVEN00.ad2", "SEVEN00.env", "SEVEN00.veh" },
                    Directory.GetFiles(Path.Combine(folder, "pathways")).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal));

                // The token no longer matches 'shop-token' in the data file, so the same request
                // must now fail with this message.
                model.Token = "stolen";
                var refused = Assert.IsType<BadRequestErrorMessageResult>(await new EstimatesController().Import(model));
                Assert.Equal("Token is not valid", refused.Message);
            }
            finally
            {
                endpoint.Kill();
            }
        }
    }
}
