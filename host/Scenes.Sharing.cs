// The share buttons, which sit on screens of other scenes: the score share on the result screen
// (it reads that screen's track record), the code share on the redeem-code screen of the main
// menu. Each is an EZ GUI button invoking the handler of its share script.
using UnityEngine;

public static partial class Scenes
{
    public static ScoreShareButtons ScoreShareButtons(GameObject resultScreen, ResultScreen result)
    {
        GameObject panel = Child(resultScreen, "ShareButtons");
        ScoreShareButtons share = panel.AddComponent<ScoreShareButtons>();
        share.uibtn = Clip("uibtn", 0.2f);
        share.result = result;
        ShareButtons(panel, share);
        return share;
    }

    public static RedeemCodeShareButtons RedeemCodeShareButtons(GameObject redeemScreen)
    {
        GameObject panel = Child(redeemScreen, "ShareButtons");
        RedeemCodeShareButtons share = panel.AddComponent<RedeemCodeShareButtons>();
        share.uibtn = Clip("uibtn", 0.2f);
        ShareButtons(panel, share);
        return share;
    }

    private static void ShareButtons(GameObject panel, MonoBehaviour share)
    {
        foreach (string network in new string[] { "Facebook", "Twitter", "Email" })
        {
            UIButton button = Child(panel, network).AddComponent<UIButton>();
            button.scriptWithMethodToInvoke = share;
            button.methodToInvoke = "doShare" + network;
        }
    }
}
