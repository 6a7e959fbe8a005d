// Stand-in for System.Web.Http.Cors.EnableCorsAttribute (Microsoft.AspNet.WebApi.Cors): holds the
// allowed origins, headers and methods, each "*" or a comma-separated list.
using System;
using System.Linq;

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        /// <summary>
        /// Null or empty origins are kept here; Web API's attribute throws ArgumentException.
        /// </summary>
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = origins;
            Headers = headers;
            Methods = methods;
        }

        public string Origins { get; }
        public string Headers { get; }
        public string Methods { get; }

        internal string Allow(string list, string requested)
        {
            if (list == "*")
            {
                return requested;
            }

            return list.Split(',').Select(x => x.Trim()).Contains(requested, StringComparer.OrdinalIgnoreCase) ? requested : null;
        }
    }
}
