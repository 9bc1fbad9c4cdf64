/*
 * Measures the average frames per second of a race: StartCapture starts counting frames and
 * time, StopCapture ends the count and sets AverageFPS, which keeps the last measured value.
 * The frames are counted by the Update of a helper object created on first use.
 */
using UnityEngine;

public class PerformanceChecker : MonoBehaviour
{
    private static PerformanceChecker instance;
    private static float averageFPS = 0f;

    private int frames;
    private float startTime;

    public static float AverageFPS
    {
        get { return averageFPS; }
    }

    public static void StartCapture()
    {
        if (!instance)
        {
            instance = new GameObject("PerformanceChecker").AddComponent<PerformanceChecker>();
        }
        instance.frames = 0;
        instance.startTime = Time.realtimeSinceStartup;
        instance.enabled = true;
    }

    public static void StopCapture()
    {
        // Nothing was being measured (no StartCapture, or the scene holding the counter was
        // unloaded): the last average stands.
        if (!instance || !instance.enabled)
        {
            return;
        }
        instance.enabled = false;

        float elapsed = Time.realtimeSinceStartup - instance.startTime;
        if (elapsed > 0f)
        {
            averageFPS = instance.frames / elapsed;
        }
    }

    void Update()
    {
        frames++;
    }
}
