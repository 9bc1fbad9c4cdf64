// Stand-ins for the game's servers: one loopback HTTP listener on 127.0.0.1 in this process, which
// hands each request to the stand-in that serves its path. The host and the tests start it and
// point GAME_SERVERS (every web request of the game) at it. Start starts the other stand-ins too,
// the rank server on its own loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ServerRequest
{
    public string Path;
    public Dictionary<string, string> Query = new Dictionary<string, string>();
    public Dictionary<string, string> Form = new Dictionary<string, string>();
    public byte[] Body;
}

public static class StandInServers
{
    private static HttpListener listener;
    private static readonly Dictionary<string, Func<ServerRequest, string>> routes = new Dictionary<string, Func<ServerRequest, string>>();
    private static readonly List<Action> resets = new List<Action>();

    // The address the game's requests go to, e.g. http://127.0.0.1:41234
    public static string Address { get; private set; }

    // The requests served so far, in order, as "path?query".
    public static readonly List<string> Served = new List<string>();

    // A stand-in serves the requests whose path ends with this name.
    public static void Route(string pathEnd, Func<ServerRequest, string> handler)
    {
        lock (routes)
        {
            routes[pathEnd] = handler;
        }
    }

    // A stand-in forgets what earlier requests stored when the servers are reset.
    public static void OnReset(Action reset)
    {
        resets.Add(reset);
    }

    public static void Start()
    {
        if (listener == null)
        {
            int port = FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Address = "http://127.0.0.1:" + port;
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
            ContentBundleServer.Register();
            RankServer.Start();
            ConfigServer.Register();
            ProfileStore.Register();
        }
        Environment.SetEnvironmentVariable("GAME_SERVERS", Address);
    }

    public static void Reset()
    {
        lock (routes)
        {
            Served.Clear();
            foreach (Action reset in resets)
            {
                reset();
            }
        }
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                Console.WriteLine("Stand-in server: " + e.Message);
            }
            context.Response.Close();
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        ServerRequest request = new ServerRequest();
        request.Path = context.Request.Url.AbsolutePath;
        Parse(context.Request.Url.Query.TrimStart('?'), request.Query);
        using (MemoryStream body = new MemoryStream())
        {
            context.Request.InputStream.CopyTo(body);
            request.Body = body.ToArray();
        }
        if ((context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
        {
            Parse(Encoding.UTF8.GetString(request.Body), request.Form);
        }
        string answer = null;
        bool found = false;
        lock (routes)
        {
            Served.Add(context.Request.Url.PathAndQuery);
            foreach (KeyValuePair<string, Func<ServerRequest, string>> route in routes)
            {
                if (request.Path.EndsWith(route.Key))
                {
                    found = true;
                    answer = route.Value(request);
                    break;
                }
            }
        }
        if (!found)
        {
            context.Response.StatusCode = 404;
            return;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    private static void Parse(string text, Dictionary<string, string> into)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
            into[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
    }
}
