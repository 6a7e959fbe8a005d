/*
 * Starts one service process for each test collection, taken from the build output that matches
 * the tests' own configuration. It waits until the service answers on port 44754 and stops it on
 * disposal. Paths are found by walking up from the test binaries to the folder that holds
 * src/FennoRo.Estimate.csproj.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace FennoRo.Estimate.Tests
{
    /// <summary>
    /// Runs the built service under mono-service, as the README starts it, for the tests of one collection.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private readonly Process _service;

        public static string Root { get; } = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static string Data { get; } = Path.Combine(Root, "tests", "data");
        /// <summary>
        /// The test build's configuration folder is reused, so a base directory ending in
        /// bin/Debug/net48/ gives src/bin/Debug/net48.
        /// </summary>
        public static string Built { get; } = Path.Combine(Root, "src", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name, "net48");
        public HttpClient Http { get; } = new HttpClient { BaseAddress = new Uri("http://localhost:44754/") };

        public ServiceFixture()
        {
            // A new lock file name for each start keeps a lock left by an earlier run from
            // blocking mono-service.
            string lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lock");
            _service = Process.Start(new ProcessStartInfo("mono-service", $"--no-daemon \"-d:{Built}\" \"-l:{lockFile}\" FennoRo.Estimate.exe") { UseShellExecute = false });

            // Polls every 500 ms. The filter stops catching once 120 retries, about a minute, have
            // failed or the process has exited, so a service that never comes up fails the fixture
            // instead of hanging.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Http.GetAsync("version/current").Result.EnsureSuccessStatusCode();
                    return;
                }
                catch when (attempt < 120 && !_service.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose()
        {
            // Plain kill sends SIGTERM, which lets mono-service stop the service before the
            // ten-second wait runs out.
            Process.Start("kill", _service.Id.ToString()).WaitForExit();
            _service.WaitForExit(10000);
        }

        private static string FindRoot(string folder)
        {
            return File.Exists(Path.Combine(folder, "src", "FennoRo.Estimate.csproj")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));
        }
    }

    /// <summary>
    /// Tests marked Collection("service") share one fixture, so the service starts once for all of
    /// them.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
