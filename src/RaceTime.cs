/*
 * Measures elapsed race time from Time.time. StartTimer records the start, Update refreshes the
 * reading every frame while running, and StopTimer freezes it. GetFormatedTime renders the reading
 * as MM:SS.mmm.
 */
using UnityEngine;

public class RaceTime : MonoBehaviour {

    private float startTime;
    private float measuredTime;
    private bool running;

    public void StartTimer() {
        running = true;
        startTime = Time.time;
    }

    public void StopTimer() {
        running = false;
        measuredTime = Time.time - startTime;
    }

    private void Update() {
        if(running)
            measuredTime = Time.time - startTime;
    }

    public float GetCurrentTime() {
        return measuredTime;
    }

    public string GetFormatedTime() {
        // Example: 125.5 s gives minutes 2, remainder 5.5, seconds 5 and milliseconds 500, which
        // formats as "02:05.500".
        int minutes = Mathf.FloorToInt(measuredTime/60.0f);
        float remainderSeconds = measuredTime - minutes*60;
        int seconds = Mathf.FloorToInt(remainderSeconds);
        int milliseconds = Mathf.FloorToInt((remainderSeconds - seconds)*1000.0f);
        return string.Format("{0:D2}:{1:D2}.{2:D3}", minutes, seconds, milliseconds);
    }
}
