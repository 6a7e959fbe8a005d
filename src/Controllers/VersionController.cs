/*
 * Returns the version of the assembly that contains Program as dotted text, for example 1.2.0.0.
 */
using System;
using System.Net.Http;
using System.Web.Http;

namespace FennoRo.Estimate.Controllers
{
    public class VersionController : ApiController
    {
        [HttpGet]
        public string Current()
        {
            var version = typeof(Program).Assembly.GetName().Version;
            return version.ToString();
        }
    }
}
