/*
 * Boots the game to the main menu and drives its buttons, keys and popups, checking scene changes,
 * logged URLs, saved values and the replies of the rewards server. Menu waits for the loaded menu
 * and returns its MenuButtons. Tap, Press and WaitFor step HostLoop frames so each action's
 * handlers run before the checks. Redemption tests talk to the rewards server in StandInServers
 * directly through AskRewardsServer, acting as other phones. World.Restart starts the game again
 * on the same save, so effects that should happen once can be checked across launches.
 */
using System;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    // The game starts into the main menu.
    private static MenuButtons Menu()
    {
        Scenes.PreLoader();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        // Two frames let the menu's objects start before MenuButtons is looked up.
        HostLoop.RunFrames(2);
        return Find<MenuButtons>();
    }

    private static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    private static T WaitFor<T>(Func<T, bool> shown, int frames = 300) where T : UnityEngine.Object
    {
        // The object is looked up afresh each frame, because it may not exist yet or may be
        // replaced.
        Assert.True(HostLoop.RunUntil(() => Find<T>() != null && shown(Find<T>()), frames));
        return Find<T>();
    }

    private static void Tap(string path)
    {
        GameObject.Find(path).GetComponent<UIButton>().Tap();
        // Two frames let the tap's handler run before the caller checks its effect.
        HostLoop.RunFrames(2);
    }

    private static void Press(KeyCode key)
    {
        // The key is held for one frame and then released, so it counts as one press.
        Input.SetKey(key, true);
        HostLoop.Frame();
        Input.SetKey(key, false);
        HostLoop.RunFrames(2);
    }

    // What another phone asks the rewards server.
    private static string AskRewardsServer(string request)
    {
        using (HttpClient http = new HttpClient())
        {
            // The request goes to the local server address, joined with the path of the game's own
            // rewards URL, and is waited for synchronously.
            return http.GetStringAsync(StandInServers.Address + new Uri(RedeemCodePopup.URL).AbsolutePath + request).Result;
        }
    }

    [Fact]
    public void CareerGoesToTheGarage()
    {
        World.Fresh();
        Menu();
        Tap("MainMenu/CareerButton");
        // The state check follows the wait on IsLoading, so the garage is expected to be the
        // current state once loading ends.
        Assert.True(HostLoop.RunUntil(() => !GameManager.Instance.IsLoading, 600));
        Assert.Equal(GameManager.State.Garage, GameManager.Instance.CurrentState);
        Assert.Equal("Garage", Application.loadedLevelName);
    }

    [Fact]
    public void CreditsOpenAndCloseBackToTheMenu()
    {
        World.Fresh();
        MenuButtons menu = Menu();
        Tap("MainMenu/SmallButtons/CreditsButton");
        // Credits hide both the menu and the bar, and closing them brings both back.
        Assert.True(menu.Credits.active && !menu.gameObject.active && !menu.ValteRixBar.active);
        Tap("Credits/Xbutton");
        Assert.True(!menu.Credits.active && menu.gameObject.active && menu.ValteRixBar.active);
    }

    [Fact]
    public void TheForumMoreGamesAndSocialPagesOpenTheirAddresses()
    {
        World.Fresh();
        Menu();
        string log = ConsoleLog.While(delegate
        {
            foreach (string button in new string[] { "MainMenu/ForumButton", "ValteRixBar/MoreGames", "ValteRixBar/Facebook", "ValteRixBar/Twitter" })
            {
                Tap(button);
            }
        });
        // Opening a URL is written to standard output, so each button's address is found in the
        // captured log.
        Assert.Contains("OpenURL: http://game-forum.example/forum/", log);
        Assert.Contains("OpenURL: http://www.studio.example/pgam?id=roadwarrior", log);
        Assert.Contains("OpenURL: http://www.facebook.com/pages/ExampleStudio/100000000000000", log);
        Assert.Contains("OpenURL: http://twitter.com/examplestudio", log);
    }

    [Fact]
    public void TheLeaderboardShowsTheGamesBoardOfAllTime()
    {
        World.Fresh();
        Environment.SetEnvironmentVariable(LeaderboardService.AccountSetting, "p1;Racer");
        try
        {
            Menu();
            Assert.Contains("board com.valterix.roadwarrior.alltracks (all time) shown", ConsoleLog.While(() => Tap("ValteRixBar/Leaderboard")));
        }
        finally
        {
            // The account setting is cleared in finally so later tests start without it.
            Environment.SetEnvironmentVariable(LeaderboardService.AccountSetting, null);
        }
    }

    // The player opens the code screen, which gets the player's code, taps Redeem and types a code.
    private static Popup Redeem(string typed, string answer)
    {
        Menu();
        Tap("MainMenu/CodeButton");
        // The player's own code is fetched from the server; eight characters show it has arrived.
        Assert.True(HostLoop.RunUntil(() => ValteRixPlayerPrefs.GetString("my_redemption_code").Length == 8, 300));
        Tap("RedeemCode/ButtonRedeemCode");
        // Type returns whether the on-screen keyboard took the text.
        Assert.True(TouchScreenKeyboard.Type(typed));
        return WaitFor<Popup>(p => p.text.Text == answer);
    }

    [Fact]
    public void AFriendsCodeIsRedeemedAndPaysTheRewardIntoMoney()
    {
        World.Fresh();
        string friend = AskRewardsServer("get_code.php");
        // The code is typed with a leading space and in lower case, and is still redeemed.
        Redeem(" " + friend.ToLower(), "CODE SUCCESSFULLY REDEEMED.").buttonOK.Tap();
        WaitFor<Popup>(p => p.text.Text == "YOU GOT 3000 CASH FROM THIS FRIEND!").buttonOK.Tap();
        Assert.True(HostLoop.RunUntil(() => Find<RedeemCodePopup>() == null, 60));
        // The 3000 reward is added to the fresh save's 2000, giving 5000.
        Assert.Equal(5000, ValteRixPlayerPrefs.GetInt("Money"));
        Assert.Equal(1, ValteRixPlayerPrefs.GetInt("RequestedCode"));
        Assert.Equal(ValteRixPlayerPrefs.GetString("my_redemption_code"), GameObject.Find("RedeemCode/MyCode").GetComponent<SpriteText>().Text);
        // The server now reports one redemption for the friend's code.
        Assert.Equal("1", AskRewardsServer("get_coins.php?mine=" + friend));
    }

    [Fact]
    public void AnUnknownCodeIsRefusedWithItsMessage()
    {
        World.Fresh();
        Redeem("ZZZZ9999", "ERROR IN CODE REDEMPTION: Unknown code.").buttonOK.Tap();
        HostLoop.RunFrames(5);
        // 2000 is passed as the default, so a missing key also counts as unchanged money.
        Assert.Equal(2000, ValteRixPlayerPrefs.GetInt("Money", 2000));
        Assert.Equal(0, ValteRixPlayerPrefs.GetInt("RequestedCode"));
    }

    [Fact]
    public void TheReferralCheckerPaysTheFriendsThatRedeemedThePlayersCodeOnce()
    {
        World.Fresh();
        Menu();
        Tap("MainMenu/CodeButton");
        Assert.True(HostLoop.RunUntil(() => ValteRixPlayerPrefs.GetString("my_redemption_code").Length == 8, 300));
        for (int i = 0; i < 2; i++)
        {
            // Two other phones each get a code and redeem the player's code.
            AskRewardsServer("redeem_code.php?mine=" + AskRewardsServer("get_code.php") + "&friend=" + ValteRixPlayerPrefs.GetString("my_redemption_code"));
        }
        for (int start = 0; start < 2; start++)
        {
            World.Restart();
            Menu();
            // The first launch pays 2 × 3000 = 6000 and alerts; the second launch shows no alert
            // and the money stays at 2000 + 6000 = 8000.
            Assert.Equal(start == 0 ? "2 friends redeemed your code! You got 6000 cash." : null, AlertDialog.Current?.text);
            Assert.Equal(8000, ValteRixPlayerPrefs.GetInt("Money"));
        }
    }

    [Fact]
    public void TheEarlyAdopterRefundIsPaidOnce()
    {
        World.Fresh();
        Menu();
        ValteRixPlayerPrefs.SetInt("EarlyAdopter", 1);
        // The expected refund is 10 more than the highest MP price among all cars.
        int refund = 10 + Scenes.CarInstantiatorPrefab().cars.Max(car => car.mpPrice);
        World.Restart();
        Menu();
        MultiplayerExplanation explanation = Find<MultiplayerExplanation>();
        Assert.Equal(refund, ValteRixPlayerPrefs.GetInt("MPMoney"));
        explanation.GetComponent<UIButton>().Tap();
        HostLoop.RunFrames(2);
        // A destroyed Unity object compares equal to null, so tapping the explanation removed it.
        Assert.True(explanation == null);

        World.Restart();
        Menu();
        Assert.Null(Find<MultiplayerExplanation>());
        Assert.Equal(refund, ValteRixPlayerPrefs.GetInt("MPMoney"));
    }

    [Fact]
    public void AfterTheGameRestartsItselfTheMenuShowsTheRebootAlertBeforeTheBar()
    {
        World.Fresh();
        Menu();
        Tap("MainMenu/CareerButton");
        Assert.True(HostLoop.RunUntil(() => Application.loadedLevelName == "Garage" && !GameManager.Instance.IsLoading, 600));
        // As the cloud data manager asks once another device's data has come in.
        GameManager.Instance.ScheduleAppRestart();
        RoadWarriorDialog alert = WaitFor<RoadWarriorDialog>(d => d.text.Text == Localization.get(Messages.GameRebootedMessage), 600);
        MenuButtons menu = Find<MenuButtons>();
        // For 30 frames the alert stays open and the bar stays hidden until it is closed.
        HostLoop.RunFrames(30);
        Assert.False(menu.ValteRixBar.active);
        alert.transform.FindChild("CloseButton").GetComponent<UIButton>().Tap();
        Assert.True(HostLoop.RunUntil(() => menu.ValteRixBar.active, 10));
        Assert.True(alert == null);
    }

    [Fact]
    public void WithTheServersOutOfReachTheTournamentButtonShowsTheOfflineDialog()
    {
        World.Fresh();
        Menu();
        // Port 9 on the local machine is unreachable, so the tournament check fails as if offline.
        Environment.SetEnvironmentVariable("GAME_SERVERS", "http://127.0.0.1:9");
        try
        {
            Tap("MainMenu/TournamentButton");
            RoadWarriorDialog dialog = WaitFor<RoadWarriorDialog>(d => d.text.Text == Localization.get(Messages.ConnectionFailureDescriptionInternet), 600);
            dialog.transform.FindChild("CloseButton").GetComponent<UIButton>().Tap();
            HostLoop.RunFrames(2);
            Assert.True(dialog == null);
            Assert.Equal(GameManager.State.MainMenu, GameManager.Instance.CurrentState);
        }
        finally
        {
            // StandInServers is started again so later tests have their servers back.
            StandInServers.Start();
        }
    }

    [Fact]
    public void TheBackKeyClosesThePopupThenTheCodeScreenThenSavesAndQuits()
    {
        World.Fresh();
        MenuButtons menu = Menu();
        Tap("MainMenu/CodeButton");
        Tap("RedeemCode/ButtonRedeemCode");
        GameObject popup = WaitFor<Popup>(p => p.text.Text == "ENTER YOUR FRIEND'S CODE").gameObject;
        Press(KeyCode.Escape);
        // The first Escape closes only the popup; the code screen stays open.
        Assert.True(popup == null && menu.RedeemCode.active);
        Press(KeyCode.Escape);
        // The second Escape returns to the menu without quitting; the third asks the game to quit.
        Assert.True(!menu.RedeemCode.active && menu.gameObject.active && !HostLoop.QuitRequested);
        Press(KeyCode.Escape);
        Assert.True(HostLoop.QuitRequested);
    }

    [Fact]
    public void TheMenuKeyShowsTheCreditsBackClosesThemAndHomeQuits()
    {
        World.Fresh();
        MenuButtons menu = Menu();
        Press(KeyCode.Menu);
        Assert.True(menu.Credits.active && !menu.gameObject.active);
        Press(KeyCode.Escape);
        Assert.True(!menu.Credits.active && menu.gameObject.active && !HostLoop.QuitRequested);
        // Home quits straight from the menu.
        Press(KeyCode.Home);
        Assert.True(HostLoop.QuitRequested);
    }

    [Fact]
    public void TheAccountBadgeHidesOnceThePlayerHasAnAccountWithFacebookLinked()
    {
        World.Fresh();
        Assert.True(Menu()._accountButtonBadge.active);
        // Both a ranking user name and a linked Facebook id are saved before the restart hides the
        // badge.
        ValteRixPlayerPrefs.SetString("rankuser", "Dee");
        ValteRixPlayerPrefs.SetString("facebookid", "1234567");
        World.Restart();
        Assert.False(Menu()._accountButtonBadge.active);
    }

    [Fact]
    public void AQuestionAnswersTheIndexOfTheButtonPressed()
    {
        World.Fresh();
        Question question = new GameObject("Question").AddComponent<Question>();
        for (int button = 0; button < 3; button++)
        {
            // The question is set up and asked again for each button, so each answer is checked on
            // its own.
            question.Set3Options("Title", "Text", "A", "B", "C");
            question.StartCoroutine(question.Ask());
            // The answer is given before the frame runs, so the coroutine picks it up on that
            // frame.
            AlertDialog.Answer(button);
            HostLoop.Frame();
            Assert.Equal(button, question.answer);
        }
    }
}
