// Stand-in for the game's report server: takes the four POST reports (/report/count/start, cost,
// data, adv; JSON bodies), logs and keeps each, and answers GET /analyze/online/param with the ad
// settings read from a JSON file (online-param.json ships beside this file). Listens on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class ReportServer : IDisposable
{
    private static readonly string[] reportKinds = { "start", "cost", "data", "adv" };

    private readonly HttpListener listener = new HttpListener();
    private readonly string settingsPath;

    /// <summary>The reports taken so far: kind (start, cost, data, adv) and body.</summary>
    public readonly List<KeyValuePair<string, JsonObject>> Reports = new List<KeyValuePair<string, JsonObject>>();

    public string Url { get; }

    /// <summary>Starts listening on 127.0.0.1:port (0: a free port).</summary>
    public ReportServer(int port, string settingsPath)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        this.settingsPath = settingsPath;
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
                return;
            }
            Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath;
        string kind = path.StartsWith("/report/count/") ? path.Substring("/report/count/".Length) : null;
        int status = 200;
        JsonObject reply = new JsonObject { ["busCode"] = 0, ["busMsg"] = "ok" };
        try
        {
            if (request.HttpMethod == "POST" && Array.IndexOf(reportKinds, kind) >= 0)
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject report = JsonNode.Parse(body).AsObject();
                lock (Reports) Reports.Add(new KeyValuePair<string, JsonObject>(kind, report));
                Console.WriteLine("[report server] " + kind + ": " + body);
                if (kind == "adv")
                {
                    JsonObject settings = ReadSettings();
                    reply["data"] = new JsonObject { ["appId"] = settings["appId"]?.DeepClone(), ["codeId"] = settings["codeId"]?.DeepClone() };
                }
            }
            else if (request.HttpMethod == "GET" && path == "/analyze/online/param")
            {
                Console.WriteLine("[report server] online param " + request.Url.Query);
                reply["param"] = ReadSettings()["param"]?.DeepClone();
            }
            else
            {
                status = 404;
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException)
        {
            status = 400;
        }
        catch (IOException e)
        {
            Console.WriteLine("[report server] " + e.Message);
            status = 500;
        }
        if (status != 200) reply = new JsonObject { ["busCode"] = status, ["busMsg"] = "error" };
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>The ad settings file, read on each request so that edits take effect at once.</summary>
    private JsonObject ReadSettings() => JsonNode.Parse(File.ReadAllText(settingsPath)).AsObject();

    public void Dispose() => listener.Close();
}
