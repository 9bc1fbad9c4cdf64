using System.Collections;
using UnityEngine;

/// <summary>
/// A promotional video from Flurry's AppCircle. IntegrationFlurry plays it and, when the ad is
/// closed, reports whether it was watched to its end.
/// </summary>
public class PromotionalVideoAppCircle : IPromotionalVideo
{
    private bool finished = true;
    private bool worked;

    public override IEnumerator Play(BoolContainer videoPlayed)
    {
        if (!IntegrationFlurry.IsVideoAvailable())
        {
            videoPlayed.Value = false;
            yield break;
        }

        finished = false;
        worked = false;

        IntegrationFlurry.PlayVideo();

        videoPlayed.Value = true;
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
        return VideoSupplier.AppCircle;
    }

    public void VideoDidFinish()
    {
        finished = true;
        worked = true;
    }

    public void VideoDidNotFinish()
    {
        finished = true;
        worked = false;
    }
}
