/*
 * Registers the service when the assembly is installed: it runs as LocalSystem, starts
 * automatically, and uses the same name as the service class. Program's AssemblyInstaller finds
 * this class through the RunInstaller attribute.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;

namespace FennoRo.EstimateService
{
    [RunInstaller(true)]
    public class ServiceInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller EstimateServiceProcess;
        /// <summary>
        /// Written with global:: because this class's own name hides the framework ServiceInstaller
        /// type.
        /// </summary>
        private global::System.ServiceProcess.ServiceInstaller EstimateService;

        public ServiceInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            EstimateServiceProcess = new ServiceProcessInstaller();
            EstimateService = new global::System.ServiceProcess.ServiceInstaller();

            EstimateServiceProcess.Account = ServiceAccount.LocalSystem;
            EstimateServiceProcess.Password = null;
            EstimateServiceProcess.Username = null;

            EstimateService.Description = "Service used for loading EMS estimates into the FennoRo Web application";
            EstimateService.DisplayName = "FennoRo.Estimate";
            EstimateService.ServiceName = "FennoRo.Estimate";
            EstimateService.StartType = ServiceStartMode.Automatic;

            Installers.AddRange(new Installer[] { EstimateServiceProcess, EstimateService });
        }
    }
}
