// Stand-in for the web application's import endpoint. Started as
// `mono ImportApi.exe <port> <data.json>`, it answers every POST of {Ids, Token} on
// http://localhost:<port>/ with the assignments of those ids and the import folders of its data file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ImportApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = Path.GetFullPath(args[1]);
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{args[0]}/");
            listener.Start();
            Console.WriteLine($"Import endpoint listening on http://localhost:{args[0]}/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    JObject body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    if ((string)body["Token"] != (string)data["Token"])
                    {
                        Answer(context, HttpStatusCode.Unauthorized, "Token is not valid");
                        continue;
                    }

                    var answer = new JObject
                    {
                        ["Transactions"] = new JArray(body["Ids"].Select(id => data["Assignments"][(string)id]).Where(x => x != null))
                    };
                    foreach (string folder in new[] { "MichellUltraMateImportPath", "AdpPenProImportPath", "AdpShoplinkImportPath", "CccPatchwaysImportPath" })
                    {
                        string path = (string)data[folder];
                        answer[folder] = string.IsNullOrEmpty(path) ? path : Path.Combine(Path.GetDirectoryName(dataFile), path);
                    }
                    Answer(context, HttpStatusCode.OK, answer.ToString());
                }
                catch (Exception exception)
                {
                    Answer(context, HttpStatusCode.BadRequest, exception.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context, HttpStatusCode status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = (int)status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
