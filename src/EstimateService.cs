/*
 * Hosts a self-hosted ASP.NET Web API inside a Windows service. The constructor builds the HTTP
 * server and its configuration once. OnStart opens the listener and OnStop disposes it. Requests
 * are routed by controller and action name, and JSON replies use camelCase property names.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.SelfHost;

namespace FennoRo.Estimate
{
    public class EstimateService : ServiceBase
    {
        HttpSelfHostServer _server = null;
        private IContainer components;

        public EstimateService()
        {
            InitializeComponent();
            ConfigureServer();
        }

        protected override void OnStart(string[] args)
        {
            // Wait blocks OnStart until the listener is open, so a failure to bind makes the
            // service start fail instead of passing unnoticed.
            _server?.OpenAsync().Wait();
        }

        protected override void OnStop()
        {
            _server?.Dispose();
            base.OnStop();
        }

        private void ConfigureServer()
        {
            // Only requests addressed to localhost on this port are handled by this server.
            var config = new HttpSelfHostConfiguration("http://localhost:44754");

            var cors = new EnableCorsAttribute("*", "*", "*");
            config.EnableCors(cors);

            // For example, /foo/bar/3 selects FooController, action Bar, id 3; the id segment may
            // be left off.
            config.Routes.MapHttpRoute(
                name: "API",
                routeTemplate: "{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.UseDataContractJsonSerializer = false;

            _server = new HttpSelfHostServer(config);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This name must equal the ServiceName in the installer and the name Program passes to
        /// ServiceController, or those lookups will not find this service.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "FennoRo.Estimate";
        }
    }
}
