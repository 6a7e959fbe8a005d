/*
 * Exercises the running service over HTTP through the shared fixture and inspects the assembly's
 * installer types. One test checks the version route and its CORS headers, including an OPTIONS
 * preflight for the import route. Another checks that the EMS route returns PascalCase JSON while
 * the listing route returns camelCase. The last checks that the installer and the service agree on
 * the service name, and that starting the executable with -start under plain mono reports
 * NotSupportedException.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FennoRo.Estimate.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        /// <summary>
        /// xUnit injects the collection's single fixture instance here, so every test talks to the
        /// same running process.
        /// </summary>
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task StartedServiceAnswersVersionAndCors()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "version/current");
            request.Headers.Add("Origin", "http://shop.example");
            HttpResponseMessage response = await _service.Http.SendAsync(request);

            // The version is serialized as a JSON string, hence the surrounding quotes.
            Assert.Equal($"\"{typeof(EstimateService).Assembly.GetName().Version}\"", await response.Content.ReadAsStringAsync());
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());

            var preflight = new HttpRequestMessage(HttpMethod.Options, "estimates/import");
            preflight.Headers.Add("Origin", "http://shop.example");
            preflight.Headers.Add("Access-Control-Request-Method", "POST");
            response = await _service.Http.SendAsync(preflight);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("POST", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
        }

        [Fact]
        public async Task EmsKeepsPascalCaseWhileOtherActionsAreCamelCase()
        {
            // The data folder path contains separators, so it is URL-encoded for the query string.
            string query = "?path=" + WebUtility.UrlEncode(ServiceFixture.Data);
            JObject estimate = JObject.Parse(await _service.Http.GetStringAsync("estimates/ems" + query + "&fileIdentifier=CCCEST01"));
            JArray previews = JArray.Parse(await _service.Http.GetStringAsync("estimates/all" + query));

            // The expected values come from the estimate files under tests/data.
            Assert.Equal("CLM-2026-0417", (string)estimate["ClaimNumber"]);
            Assert.Equal(420m, (decimal)estimate["SubtotalPartsAmount"]);
            Assert.Contains("HB-77031", previews.Select(x => (string)x["claimNumber"]));
        }

        [Fact]
        public void DeclaredInstallerNamesTheServiceThatRuns()
        {
            // Single throws unless exactly one type carries RunInstaller(true), and CreateInstance
            // needs that type to have a public parameterless constructor.
            var installer = (Installer)typeof(EstimateService).Assembly.GetTypes()
                .Where(x => x.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true)
                .Select(System.Activator.CreateInstance).Single();
            var serviceInstaller = installer.Installers.OfType<System.ServiceProcess.ServiceInstaller>().Single();

            using (var service = new EstimateService())
            {
                Assert.Equal(service.ServiceName, serviceInstaller.ServiceName);
            }
            Assert.Equal("FennoRo.Estimate", serviceInstaller.ServiceName);

            // ReadToEnd returns only after the process closes standard error, so the assertion
            // sees the complete output.
            var unknown = Process.Start(new ProcessStartInfo("mono", "FennoRo.Estimate.exe -start")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                WorkingDirectory = ServiceFixture.Built
            });
            Assert.Contains("NotSupportedException", unknown.StandardError.ReadToEnd());
        }
    }
}
