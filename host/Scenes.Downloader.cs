// The downloader build's first scene: the data manager, which opens the save store that the
// services started there read, and the content download with its progress bar; it loads the
// PreLoader scene when the bundle is in.
using UnityEngine;

public static partial class Scenes
{
    public static void Downloader()
    {
        HostLoop.SceneBuilders["PreLoader"] = PreLoader;
        new GameObject("DataManager").AddComponent<DataManager>();
        GameObject downloader = Inactive("Downloader");
        downloader.AddComponent<Downloader>().bar = DownloadBar(downloader);
        downloader.SetActiveRecursively(true);
    }

    // The bar: its fill sprite, the status line and the progress line.
    public static DownloadBar DownloadBar(GameObject parent)
    {
        GameObject bar = Inactive("DownloadBar");
        bar.transform.parent = parent.transform;
        PackedSprite fill = Child(bar, "Fill").AddComponent<PackedSprite>();
        fill.width = 600f;
        fill.height = 24f;
        DownloadBar downloadBar = bar.AddComponent<DownloadBar>();
        downloadBar.fill = fill;
        downloadBar.statusText = Child(bar, "Status").AddComponent<SpriteText>();
        downloadBar.progressText = Child(bar, "Progress").AddComponent<SpriteText>();
        return downloadBar;
    }
}
