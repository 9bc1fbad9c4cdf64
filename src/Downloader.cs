/*
 * Downloads the Android scene bundle that matches the device's GPU vendor, then loads the
 * PreLoader scene, showing progress on a DownloadBar. The Start coroutine moves a state field
 * through fetching the bundle size, downloading, and finishing or failing. Every frame, Update
 * reads that state to set the status text and, during the download, the bar and the stall timer.
 * Failures open an alert and quit after five seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class Downloader : MonoBehaviour {
    private enum State {
        STARTING,
        DOWNLOADING,
        DOWNLOAD_FINISHED,
        DOWNLOAD_ERROR,
        UNSUPPORTED_GRAPHICS_ARCHITECTURE,
        DOWNLOAD_STOPPED,
        FETCHING_INFO
    } ;

    /// <summary>
    /// Set once Start runs; this class never clears it.
    /// </summary>
    public static bool wasUsed = false;

    private string url;
    private WWW www;
    private State state;
    public DownloadBar bar;
    private string urlBase = "https://bundles.example/Amazon/";

    /// <summary>
    /// Byte count reported by the server. It stays 0 when the size query fails, which switches the
    /// bar to a percent-only label.
    /// </summary>
    private int bundleSize = 0;
    private float progress = 0;
    /// <summary>
    /// Seconds the download progress has stayed the same; reset whenever it moves.
    /// </summary>
    private float timeWithThisProgress = 0;

	// Use this for initialization
	private IEnumerator Start () {
        Preloader.InitializeMonetizationPlugins();
        wasUsed = true;
        state = State.STARTING;
        string suffix = GetSuffixForGraphicsArchitecture();
        if (suffix == null) {
            state = State.UNSUPPORTED_GRAPHICS_ARCHITECTURE;
            Debug.LogError("Unsupported graphics architecture: " + SystemInfo.graphicsDeviceVendor);
            DisplayErrorWindowAndQuit(Localization.get(Messages.UnsupportedDeviceTitle), Localization.get(Messages.UnsupportedDevice));
            yield return new WaitForSeconds(5);
            Application.Quit();
            yield break;
        }
		// With the suffix etc this gives rwscenes_android_etc.unity3d, which is appended to
		// urlBase under a fixed folder.
		string bundleName = "rwscenes_android_" + GetSuffixForGraphicsArchitecture() + ".unity3d";
		url = urlBase + "rw_1_4_5_amazon/" + bundleName;
		
        state = State.FETCHING_INFO;
        // Waits for the size query so bundleSize is known before the bar starts showing megabytes.
        yield return StartCoroutine(QueryBundleSize(bundleName));
        state = State.DOWNLOADING;
		// Start a download of the given URL
        www = WWW.LoadFromCacheOrDownload(url, 19); //this version should work fine for downloading new bundle.

		// Wait for download to complete
		yield return www;

        // Shows the alert, waits five seconds so it can be read, then quits whether or not a
        // button was pressed.
        if(www.error != null) {
            state = State.DOWNLOAD_ERROR;
            Debug.LogError("Download Error: " + www.error);
            DisplayErrorWindowAndQuit(Localization.get(Messages.DownloadErrorTitle), Localization.get(Messages.DownloadError));
            yield return new WaitForSeconds(5);
           	Application.Quit();
            yield break;
        }

        state = State.DOWNLOAD_FINISHED;
		Debug.Log ("Downloaded bundle: " + www.assetBundle.name);
 
		// Short pause while Update shows the Loading text and a full bar before the scene switch.
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel("PreLoader");
	}
    
    private void Update() {
        switch (state) {
            case State.STARTING:
                bar.SetStatusText("STARTING");
                break;
            case State.DOWNLOADING:
                if (www != null) {
                    //if progress not changing for a while, kick the player out of here.
                    if (www.progress != progress) {
                        timeWithThisProgress = 0;
                        progress = www.progress;
                    }
                    else {
                        timeWithThisProgress += Time.deltaTime;
                        // Progress must stay exactly the same for more than 15 seconds of
                        // accumulated frame time; any change resets the count.
                        if (timeWithThisProgress > 15) {
                            print("timeWithThisProgress " + timeWithThisProgress);
                            state = State.DOWNLOAD_STOPPED;
                            DisplayErrorWindowAndQuit(Localization.get(Messages.DownloadStoppedTitle), Localization.get(Messages.DownloadStopped));
                            // Invoke can only call a method with no parameters, so it uses the
                            // overload that forwards to the quitting handler.
                            Invoke("AlertBtnClicked", 5);
                            return;
                        }
                    }
                    UpdateProgressBar(progress);
                }
                else {
                    bar.SetProgressText(String.Empty);
                }
                
                // The status message is picked by progress band, checked in ascending order. For
                // example, 0.3 falls in the third band and shows DownloadingMusic.
                if (progress < 0.0001f) {
                    bar.SetStatusText(Localization.get(Messages.Downloading));
                }
                else if (progress < 0.1922f) {
                    bar.SetStatusText(Localization.get(Messages.DownloadingLevels));
                }
                else if (progress < 0.338f) {
                    bar.SetStatusText(Localization.get(Messages.DownloadingMusic));
                }
                else if (progress < 0.4191f) {
                    bar.SetStatusText(Localization.get(Messages.DownloadingSFX));
                }
                else {
                    bar.SetStatusText(Localization.get(Messages.DownloadingArtwork));
                }
                
                break;
            case State.DOWNLOAD_FINISHED:
                bar.SetStatusText(Localization.get(Messages.Loading));
                UpdateProgressBar(1);
                break;
            case State.DOWNLOAD_ERROR:
                bar.SetStatusText(Localization.get(Messages.DownloadError));
                break;
            case State.UNSUPPORTED_GRAPHICS_ARCHITECTURE:
                bar.SetStatusText(Localization.get(Messages.DeviceNotSupported));
                break;
            case State.DOWNLOAD_STOPPED:
                bar.SetStatusText(Localization.get(Messages.DownloadInterrupted));
                break;
            case State.FETCHING_INFO:
                bar.SetStatusText(Localization.get(Messages.FetchingInformation));
                break;
                
        }
    }

    private IEnumerator QueryBundleSize(string bundleName) {
		// The reply is read as the size in bytes in plain text; any error or non-integer reply
		// leaves bundleSize at 0.
		WWW fileSizeQuery = new WWW(urlBase + "filesize.php?file=" + bundleName);        
        yield return fileSizeQuery;
        if (fileSizeQuery.error == null) {
            int result;
            bool worked = Int32.TryParse(fileSizeQuery.text, out result);
            if (worked) {
                bundleSize = result;
            }
        }
    }

    private void UpdateProgressBar(float progress) {
        bar.SetProgress(progress);
        if (bundleSize > 0) {
            // Sizes use 1,000,000 bytes per MB. With bundleSize 50,000,000 and progress 0.5 the
            // label reads 25.00/50.00 MB (50.00%).
            float downloadedMB = progress * bundleSize / 1000000f;
            float totalMB = bundleSize / 1000000f;
            bar.SetProgressText(downloadedMB.ToString("0.00") + "/" + totalMB.ToString("0.00") + " MB (" + (progress * 100).ToString("0.00") + "%)");
        }
        else {
            bar.SetProgressText((progress * 100).ToString("0.00") + "%");
        }
    }

    private string GetSuffixForGraphicsArchitecture() {
        // Matches lowercase substrings of the GPU vendor name in the order shown; any vendor not
        // matched falls back to etc.
        string lower = SystemInfo.graphicsDeviceVendor.ToLower();
        if (lower.Contains("qualcomm")) {
            return "atc";
        }
        else if (lower.Contains("nvidia")) {
            return "dxt";
        }
        else if (lower.Contains("imagination")) {
            return "pvrtc";
        }
        return "etc";
    }

    private void DisplayErrorWindowAndQuit(string title, string message) {
        AlertDialog.OpenAlert1(title, message, Localization.get(Messages.OK), gameObject.name);
    }
    
    /// <summary>
    /// Button handler for the alert: any button quits the application.
    /// </summary>
    private void AlertBtnClicked(string button) {
        Application.Quit();
    }

    private void AlertBtnClicked() {
        AlertBtnClicked(null);
    }

   
}
