/*
 * Adapts one video ad provider to IPromotionalVideo: Play starts the ad and reports success at
 * once, while HasFinished stays false until IntegrationVungle passes the view result to
 * VideoDidFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PromotionalVideoVungle : IPromotionalVideo
{
    /// <summary>
    /// Starts true, so HasFinished reports done before any Play.
    /// </summary>
    private bool finished = true;
    private bool worked;

    public override IEnumerator Play(BoolContainer videoPlayed)
    {
        IntegrationVungle.Play();

        finished = false;
        worked = false;

        videoPlayed.Value = true;

        yield break;
    }

    public override bool HasFinished()
    {
        return finished;
    }

    public override bool WasWatchedUntilTheEnd()
    {
        return worked;
    }

    public override VideoSupplier GetSupplier()
    {
        return VideoSupplier.Vungle;
    }

    public void VideoDidFinish(bool success)
    {
        finished = true;
        worked = success;
    }

    public void Delete()
    {

    }
}
