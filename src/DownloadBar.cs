/*
 * Draws a download progress bar. Awake records the fill sprite's full size, then SetProgress
 * stretches its width to that fraction at a fixed height: 200 wide at 0.25 gives 50.
 */
using System;
using UnityEngine;

public class DownloadBar : MonoBehaviour {
    public PackedSprite fill;
    public SpriteText statusText;
    public SpriteText progressText;

    private float maxWidth;
    private float height;

    // Use this for initialization
    private void Awake() {
        maxWidth = fill.width;
        height = fill.height;
        SetProgress(0f);
        SetProgressText(String.Empty);
        SetStatusText(String.Empty);
    }
	
    public void SetProgress(float t) {
        fill.SetSize(maxWidth * t, height);
    }

    public void SetProgressText(string s) {
        progressText.Text = s;
    }
	
    public void SetStatusText(string s) {
        statusText.Text = s;
    }
}
