// Stand-in for the web services (stubs/WebServices): one HTTP service on 127.0.0.1 answering the phone app's endpoints and GitHub's release API from JSON files and storing feedback posts; not the real services.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.WebServicesStub
{
    /// <summary>
    /// Usage:
    ///   dotnet run --project stubs/WebServices -- --port 5080 --data stubs/WebServices/data --store /tmp/ixvonix-feedback
    /// --port PORT   the HTTP port on 127.0.0.1 (0 = any free port)
    /// --data DIR    the JSON files it answers from: one per endpoint, named after it (below); a new
    ///               endpoint (such as the releases endpoint of the update check) adds its own file
    /// --store DIR   where each feedback post is stored (created if missing)
    /// When ready, one line goes to stdout: "listening http://127.0.0.1:PORT/ store=DIR". Runs until
    /// killed. Exit code 2 on bad arguments.
    ///
    /// An endpoint is found by the last segment of the path, so the app's addresses keep their paths
    /// (e.g. /ixvonix/IxvonixWebService.svc/GetSchemes?areaCode=0101). Files are read at each request.
    ///   GET  GetAppVersion?Platform=A&amp;packageid=ID  GetAppVersion.json: an array of {Platform, PackageId,
    ///        VersionNumber, Mandatory, WhatsNew, Url}; answers {"message":{"status","text"},
    ///        "appVersionDetails":[the records for that platform and package]}, status "404" when none.
    ///   GET  GetIxvonixMasterList   GetIxvonixMasterList.json: the array of area records as it stands.
    ///   GET  GetSchemes?areaCode=C  GetSchemes.json: an array of scheme records; answers those with AreaCode C.
    ///   POST SaveFeedbackPost       a JSON object with a schemeID, stored as it came in STORE/feedback-N.json
    ///        (N counts on from the files there); answers "Thank you for your feedback. Reference number: N",
    ///        or 400 and the reason.
    /// Other paths: 404.
    /// </summary>
    internal static class Program
    {
        private static string data;
        private static string store;
        private static int posts;

        private static int Main(string[] args)
        {
            int port = -1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") int.TryParse(args[i + 1], out port);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--store") store = args[i + 1];
            }
            if (port < 0 || port > 65535 || data == null || store == null || !Directory.Exists(data))
            {
                Console.Error.WriteLine("usage: --port PORT --data DIR --store DIR (DIR of --data must exist)");
                return 2;
            }
            Directory.CreateDirectory(store);
            posts = Directory.GetFiles(store, "feedback-*.json").Length;

            HttpListener listener = Listen(port, out port);
            Console.WriteLine("listening http://127.0.0.1:" + port + "/ store=" + Path.GetFullPath(store));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Answer(context));
            }
        }

        private static HttpListener Listen(int port, out int bound)
        {
            for (int attempt = 0; ; attempt++)
            {
                bound = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + bound + "/");
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    // The free port was taken in between; pick another.
                }
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string endpoint = request.Url.Segments.Last().Trim('/');
            int status = 200;
            string text;
            try
            {
                if (request.HttpMethod == "GET" && endpoint == "GetAppVersion")
                {
                    var found = new JsonArray(Read(endpoint).AsArray()
                        .Where(r => (string)r["Platform"] == request.QueryString["Platform"] && (string)r["PackageId"] == request.QueryString["packageid"])
                        .Select(r => r.DeepClone()).ToArray());
                    var message = new JsonObject { ["status"] = found.Count > 0 ? "200" : "404", ["text"] = found.Count > 0 ? "OK" : "No version for this package" };
                    text = new JsonObject { ["message"] = message, ["appVersionDetails"] = found }.ToJsonString();
                }
                else if (request.HttpMethod == "GET" && endpoint == "GetIxvonixMasterList")
                {
                    text = Read(endpoint).ToJsonString();
                }
                else if (request.HttpMethod == "GET" && endpoint == "GetSchemes")
                {
                    text = new JsonArray(Read(endpoint).AsArray()
                        .Where(r => (string)r["AreaCode"] == request.QueryString["areaCode"])
                        .Select(r => r.DeepClone()).ToArray()).ToJsonString();
                }
                else if (request.HttpMethod == "POST" && endpoint == "SaveFeedbackPost")
                {
                    text = Store(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd(), out status);
                }
                else if (request.HttpMethod == "GET" && Read("releases").AsObject().TryGetPropertyValue(request.Url.AbsolutePath.TrimStart('/'), out JsonNode release))
                {
                    // GitHub's API as the update check and the tools ask it: the release (or license)
                    // JSON stored under the request's path.
                    text = release.ToJsonString();
                }
                else
                {
                    status = 404;
                    text = "No such endpoint: " + request.HttpMethod + " " + request.Url.AbsolutePath;
                }
            }
            catch (Exception e)
            {
                status = 500;
                text = e.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 && endpoint != "SaveFeedbackPost" ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static JsonNode Read(string endpoint)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, endpoint + ".json")));
        }

        private static string Store(string post, out int status)
        {
            JsonNode parsed;
            try { parsed = JsonNode.Parse(post); }
            catch (Exception e)
            {
                status = 400;
                return "Invalid feedback: " + e.Message;
            }
            if (!(parsed is JsonObject fields) || !fields.ContainsKey("schemeID"))
            {
                status = 400;
                return "Invalid feedback: a JSON object with a schemeID is expected";
            }
            int number = Interlocked.Increment(ref posts);
            File.WriteAllText(Path.Combine(store, "feedback-" + number + ".json"), post);
            status = 200;
            return "Thank you for your feedback. Reference number: " + number;
        }
    }
}
