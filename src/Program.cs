/*
 * Either runs the service or installs and removes it. With no arguments, the service control
 * manager hosts EstimateService. With -install, the assembly's installers register the service and
 * then start it. With -uninstall, the service is stopped first and then removed. Each helper first
 * checks IsInstalled, so repeating a command does nothing once the service is already in that
 * state.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace FennoRo.Estimate
{
    static class Program
    {
        static void Main(string[] args)
        {
            // The service control manager starts the process with no arguments. More than one
            // argument matches no branch, so the process just exits.
            if (args.Length == 0)
            {
                ServiceBase.Run(new EstimateService());
            }
            else if (args.Length == 1)
            {
                switch (args[0])
                {
                    case "-install":
                        InstallService();
                        StartService();
                        break;
                    case "-uninstall":
                        // The service is stopped before its registration is removed.
                        StopService();
                        UninstallService();
                        break;
                    default:
                        // Any other single argument ends the process with this exception.
                        throw new NotSupportedException();
                }
            }
        }

        private static bool IsInstalled()
        {
            using (ServiceController controller = new ServiceController("FennoRo.Estimate"))
            {
                try
                {
                    // Reading Status throws when no service by this name exists. Any failure here,
                    // of any kind, is treated as not installed.
                    ServiceControllerStatus status = controller.Status;
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        private static bool IsRunning()
        {
            using (ServiceController controller = new ServiceController("FennoRo.Estimate"))
            {
                // Returns false without reading the controller's status when the service is
                // missing, because reading Status would throw.
                if (!IsInstalled()) return false;
                return (controller.Status == ServiceControllerStatus.Running);
            }
        }

        private static AssemblyInstaller GetInstaller()
        {
            // Uses the RunInstaller-marked installer in this assembly; null passes it no
            // command-line options.
            AssemblyInstaller installer = new AssemblyInstaller(typeof(EstimateService).Assembly, null);
            // A new InstallContext is created for each install or uninstall run.
            installer.UseNewContext = true;
            return installer;
        }

        private static void InstallService()
        {
            if (IsInstalled()) return;

            try
            {
                using (AssemblyInstaller installer = GetInstaller())
                {
                    // The same state dictionary goes through Install, Commit and Rollback, so each
                    // step sees what the earlier steps recorded.
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    catch
                    {
                        try
                        {
                            // Errors from Rollback are swallowed so that the original install
                            // exception is the one rethrown.
                            installer.Rollback(state);
                        }
                        catch { }
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void UninstallService()
        {
            if (!IsInstalled()) return;
            try
            {
                using (AssemblyInstaller installer = GetInstaller())
                {
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Uninstall(state);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private static void StartService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller = new ServiceController("FennoRo.Estimate"))
            {
                try
                {
                    // Start is sent only when the service is not already running, because starting
                    // a running service throws.
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        // Waits at most 10 seconds. If the service is not running by then,
                        // WaitForStatus throws a timeout exception, which reaches Main.
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        private static void StopService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller = new ServiceController("FennoRo.Estimate"))
            {
                try
                {
                    // Stop is sent only when the service is not already stopped, because stopping
                    // a stopped service throws; the wait that follows has the same 10-second
                    // limit.
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
