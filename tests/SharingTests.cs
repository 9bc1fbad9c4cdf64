/*
 * Checks what the share buttons post to Facebook and open for Twitter and email, once for a track
 * record, once for a redeem code, and once for a badge. A last case checks the state after a
 * refused Facebook login. Each case starts a fresh game into the main menu, with the Facebook
 * account read from an environment variable. It then taps the buttons and inspects the posts the
 * Facebook plugin recorded and the log captured while tapping. The Twitter and email checks look
 * for the URI-escaped texts in that log.
 */
using System;
using UnityEngine;
using Xunit;

public class SharingTests
{
    // The game started into the main menu, with the Facebook account the phone holds (or none).
    private static void Start(string facebookAccount)
    {
        World.Fresh();
        // The account value separates id, name and email with semicolons; null leaves the phone
        // without an account.
        Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, facebookAccount);
        Scenes.PreLoader();
        // Up to 600 frames are allowed for the preloader to reach the main menu, or the test fails
        // here.
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu, 600));
    }

    // Taps the three share buttons and returns the game's log until the Facebook dialog is done.
    private static string TapAll(MonoBehaviour share)
    {
        return ConsoleLog.While(delegate
        {
            foreach (string network in new string[] { "Facebook", "Twitter", "Email" })
            {
                // Buttons are found by child name, so each share widget needs children named
                // exactly Facebook, Twitter and Email.
                share.transform.FindChild(network).GetComponent<UIButton>().Tap();
            }
            HostLoop.RunFrames(5);
        });
    }

    [Fact]
    public void TheTrackRecordIsSharedOnFacebookTwitterAndByEmail()
    {
        Start("1001;Road Tester;tester@example.org");
        RaceSettings.Instance.levelName = "Canyon 2";
        ResultScreen result = Scenes.Inactive("Results").AddComponent<ResultScreen>();
        // 8345 hundredths of a second are 83.45 s, which the texts below expect as 01:23.45.
        result.levelBestTime = 8345;

        string log = TapAll(Scenes.ScoreShareButtons(new GameObject("ResultScreen"), result));

        Assert.Single(FacebookAndroid.Posted);
        Assert.Contains("My current time record is 01:23.45!", FacebookAndroid.Posted[0]["name"]);
        Assert.Contains("twitter.com/intent/tweet?text=" + Uri.EscapeDataString("My time record on Canyon 2 is 01:23.45!"), log);
        Assert.Contains("mailto:?subject=" + Uri.EscapeDataString("Can you beat my time?"), log);
        Assert.Contains(Uri.EscapeDataString("I just raced Canyon 2 in 01:23.45."), log);
    }

    [Fact]
    public void TheRedeemCodeIsSharedOnFacebookTwitterAndByEmail()
    {
        Start("1001;Road Tester;tester@example.org");
        // The redeem code is read from this saved key, so it must be set before the buttons are
        // built.
        ValteRixPlayerPrefs.SetString("my_redemption_code", "K7P2M9QX");

        string log = TapAll(Scenes.RedeemCodeShareButtons(new GameObject("RedeemCodeScreen")));

        Assert.Contains("enter the code K7P2M9QX so we'll both get 3000 cash!", FacebookAndroid.Posted[0]["name"]);
        Assert.Contains(Uri.EscapeDataString("and enter my code K7P2M9QX, we'll both get 3000 cash!"), log);
        Assert.Contains(Uri.EscapeDataString("enter my code K7P2M9QX, so we both get 3000 cash!"), log);
    }

    [Fact]
    public void ABadgeIsSharedFromAProfileWithoutAnEmail()
    {
        // The email field is empty, and the post's title must still start with the account's name.
        Start("1001;Road Tester;");
        RoadWarriorDialog dialog = Scenes.DialogPrefab(null).CreateInstance("", "", true, RoadWarriorDialogImage.Badge);
        dialog.shareButton.GetComponent<UIButton>().Tap();
        HostLoop.RunFrames(5);

        Assert.StartsWith("Road Tester's racer", Assert.Single(FacebookAndroid.Posted)["name"]);
    }

    [Fact]
    public void ARefusedFacebookLoginEndsTheWaitAndPostsNothing()
    {
        // With no account the login fails, and the wait for it still ends within the frames TapAll
        // runs.
        Start(null);
        TapAll(Scenes.RedeemCodeShareButtons(new GameObject("RedeemCodeScreen")));

        Assert.Equal(IntegrationFacebook.LoginSimpleResult.FAILED, IntegrationFacebook.GetLoginSimpleResult());
        Assert.Empty(FacebookAndroid.Posted);
    }
}
