// Stand-in for System.Web.Http.CorsHttpConfigurationExtensions (Microsoft.AspNet.WebApi.Cors):
// EnableCors adds a message handler that answers preflight requests and adds
// Access-Control-Allow-Origin to the responses of cross-origin requests.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Cors;

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicy));
        }

        private class CorsMessageHandler : DelegatingHandler
        {
            private readonly EnableCorsAttribute _policy;

            public CorsMessageHandler(EnableCorsAttribute policy)
            {
                _policy = policy;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                string origin = Header(request, "Origin");
                string allowedOrigin = origin == null ? null : _policy.Origins == "*" ? "*" : _policy.Allow(_policy.Origins, origin);
                string method = Header(request, "Access-Control-Request-Method");

                // Unlike Web API's CorsMessageHandler, this treats an OPTIONS request as a
                // preflight even with no Origin header, and answers a preflight with a disallowed
                // origin or method with 200 and no CORS headers, where Web API answers 400.
                if (request.Method == HttpMethod.Options && method != null)
                {
                    var preflight = new HttpResponseMessage(HttpStatusCode.OK);
                    string allowedMethod = _policy.Allow(_policy.Methods, method);
                    string headers = Header(request, "Access-Control-Request-Headers");
                    if (allowedOrigin != null && allowedMethod != null)
                    {
                        preflight.Headers.Add("Access-Control-Allow-Origin", allowedOrigin);
                        preflight.Headers.Add("Access-Control-Allow-Methods", allowedMethod);
                        preflight.Headers.Add("Access-Control-Allow-Headers", _policy.Headers == "*" && headers != null ? headers : _policy.Headers);
                    }
                    return preflight;
                }

                HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
                if (allowedOrigin != null)
                {
                    response.Headers.Add("Access-Control-Allow-Origin", allowedOrigin);
                }
                return response;
            }

            private static string Header(HttpRequestMessage request, string name)
            {
                return request.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault() : null;
            }
        }
    }
}
