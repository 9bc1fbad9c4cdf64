// Stand-in for the Unity engine's web access: WWW and WWWForm do real HTTP through HttpClient; Ping sends a real echo request; AssetBundle is a named holder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One request, sent at once in the background: a GET, or a POST when there is data.
    // isDone turns true when the answer (or the failure) arrives; error is null on success,
    // else the status or the failure text. The environment variable GAME_SERVERS (e.g.
    // http://127.0.0.1:8650) sends every request to that scheme, host and port, keeping path
    // and query. A fixed IP address other than loopback is never contacted.
    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        private static readonly List<Task> pending = new List<Task>();

        // A download through LoadFromCacheOrDownload arrives at this many bytes a frame of
        // simulated time, so its progress rises as a download's does.
        private const int DownloadBytesPerFrame = 65536;
        private int downloadStartFrame = -1;

        private readonly string requestUrl;
        private readonly string cacheKey;
        private volatile bool done;
        private string failure;
        private byte[] data;
        private AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            requestUrl = url;
            Send(postData, headers);
        }

        private WWW(string url, string cacheKey)
        {
            requestUrl = url;
            this.cacheKey = cacheKey;
        }

        public string url
        {
            get { return requestUrl; }
        }

        public bool isDone
        {
            get { return progress >= 1f; }
        }

        public float progress
        {
            get
            {
                if (!done)
                {
                    return 0f;
                }
                if (downloadStartFrame < 0 || failure != null || data == null || data.Length == 0)
                {
                    return 1f;
                }
                long arrived = (long)(HostLoop.FrameCount - downloadStartFrame) * DownloadBytesPerFrame;
                return arrived >= data.Length ? 1f : (float)arrived / data.Length;
            }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone && data != null ? data : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // The downloaded bundle, named after the last part of the URL's path; null until a
        // download has succeeded.
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || failure != null || data == null)
                {
                    return null;
                }
                if (bundle == null)
                {
                    string path = requestUrl.Split('?')[0];
                    bundle = new AssetBundle(path.Substring(path.LastIndexOf('/') + 1));
                }
                return bundle;
            }
        }

        // A download kept in memory by URL and version: the same pair a second time is done at
        // once without a request.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string key = url + "#" + version.ToString(CultureInfo.InvariantCulture);
            WWW www = new WWW(url, key);
            byte[] kept;
            lock (cache)
            {
                cache.TryGetValue(key, out kept);
            }
            if (kept != null)
            {
                www.Finish(kept, null);
            }
            else
            {
                www.downloadStartFrame = HostLoop.FrameCount;
                www.Send(null, null);
            }
            return www;
        }

        private void Send(byte[] postData, Hashtable headers)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Route(requestUrl));
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (DictionaryEntry h in headers)
                    {
                        string name = Convert.ToString(h.Key, CultureInfo.InvariantCulture);
                        string value = Convert.ToString(h.Value, CultureInfo.InvariantCulture);
                        if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = value;
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(name, value);
                        }
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
                return;
            }
            Task sent = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        string status = response.IsSuccessStatusCode ? null : ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + " " + response.ReasonPhrase;
                        Finish(body, status);
                    }
                }
                catch (Exception e)
                {
                    Finish(null, e.GetBaseException().Message);
                }
                finally
                {
                    request.Dispose();
                }
            });
            Await(sent);
        }

        // A request (or a ping) on its way, which HostLoop waits for before the next frame.
        internal static void Await(Task sent)
        {
            lock (pending)
            {
                pending.Add(sent);
            }
        }

        // Simulated time does not pass while a request is on its way: HostLoop waits for the
        // answers before each frame, so the same input gives the same run.
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (pending)
            {
                tasks = pending.ToArray();
                pending.Clear();
            }
            Task.WaitAll(tasks, 30000);
        }

        private void Finish(byte[] body, string status)
        {
            data = body;
            failure = status;
            if (cacheKey != null && status == null)
            {
                lock (cache)
                {
                    cache[cacheKey] = body;
                }
            }
            done = true;
        }

        private static Uri Route(string url)
        {
            Uri uri = new Uri(url);
            string servers = Environment.GetEnvironmentVariable("GAME_SERVERS");
            if (!string.IsNullOrEmpty(servers))
            {
                Uri target = new Uri(servers);
                UriBuilder builder = new UriBuilder(uri);
                builder.Scheme = target.Scheme;
                builder.Host = target.Host;
                builder.Port = target.Port;
                uri = builder.Uri;
            }
            IPAddress address;
            if (IPAddress.TryParse(uri.DnsSafeHost, out address) && !IPAddress.IsLoopback(address))
            {
                throw new InvalidOperationException("The fixed address " + uri.Host + " is not contacted (set GAME_SERVERS).");
            }
            return uri;
        }
    }

    // Fields sent as application/x-www-form-urlencoded.
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value ?? ""));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    // One echo request to the address, sent in the background (System.Net.NetworkInformation.Ping,
    // one second to answer); HostLoop waits for it before the next frame, as for a WWW. Done with
    // the round trip in milliseconds when the address answers; not done, time -1, while there is
    // no answer.
    public sealed class Ping
    {
        private volatile int roundTrip = -1;

        public Ping(string address)
        {
            Task sent = Task.Run(async () =>
            {
                try
                {
                    using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                    {
                        PingReply reply = await ping.SendPingAsync(address, 1000).ConfigureAwait(false);
                        if (reply.Status == IPStatus.Success)
                        {
                            roundTrip = (int)reply.RoundtripTime;
                        }
                    }
                }
                catch (Exception)
                {
                    // No answer: the name does not resolve or the echo cannot be sent.
                }
            });
            WWW.Await(sent);
        }

        public bool isDone
        {
            get { return roundTrip >= 0; }
        }

        public int time
        {
            get { return roundTrip; }
        }
    }

    public sealed class AssetBundle : Object
    {
        internal AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        private AssetBundle() : this("")
        {
        }
    }
}
