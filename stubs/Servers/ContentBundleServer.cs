// Stand-in for the content-bundle server that the downloader build fetches its scenes from: it
// holds one scene bundle for each texture format (atc, dxt, pvrtc, etc), answers filesize.php with
// the size of the bundle named, and serves the bundle itself.
using System.Collections.Generic;
using System.Text;

public static class ContentBundleServer
{
    private static readonly string[] formats = { "atc", "dxt", "pvrtc", "etc" };
    private static readonly Dictionary<string, string> bundles = new Dictionary<string, string>();

    public static void Register()
    {
        for (int i = 0; i < formats.Length; i++)
        {
            string name = "rwscenes_android_" + formats[i] + ".unity3d";
            bundles[name] = Bundle(name, 1200000 + 150000 * i);
        }
        StandInServers.Route("filesize.php", delegate (ServerRequest request)
        {
            string file;
            request.Query.TryGetValue("file", out file);
            string bundle;
            return file != null && bundles.TryGetValue(file, out bundle) ? bundle.Length.ToString() : "";
        });
        StandInServers.Route(".unity3d", delegate (ServerRequest request)
        {
            string bundle;
            bundles.TryGetValue(request.Path.Substring(request.Path.LastIndexOf('/') + 1), out bundle);
            return bundle;
        });
    }

    // The bundle's bytes: a header naming it, then its scenes' data up to its size.
    private static string Bundle(string name, int size)
    {
        StringBuilder sb = new StringBuilder("UnityWeb bundle " + name + "\n", size);
        while (sb.Length < size)
        {
            sb.Append((char)('a' + sb.Length % 26));
        }
        return sb.ToString();
    }
}
