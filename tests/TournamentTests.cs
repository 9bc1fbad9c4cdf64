/*
 * Drives the tournament flow from the main menu against the rank, config and ping servers the
 * tests start and stop: server-down and outdated-version dialogs, account creation, login,
 * Facebook login, the rank panel across a new season, and car purchases reported to the rank
 * server. Helpers tap UI buttons, wait frame by frame with a short sleep so the rank client's
 * threads can answer, and send rank requests directly as coroutines to set up accounts and points.
 * Each test begins with World.Fresh, so account ids start again from 1.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class TournamentTests
{
    /// <summary>
    /// The rank server expects the SHA-1 of the password with this suffix appended; Register hashes
    /// the same way.
    /// </summary>
    private const string Salt = "RoadWarrior719652";
    /// <summary>
    /// The three fields are the Facebook id, the display name and the email, separated by
    /// semicolons.
    /// </summary>
    private const string FacebookAccount = "1234567;Dee Doe;dee@example.com";

    // Runs frames until done; the rank client talks on its own threads, so each frame leaves them a
    // moment.
    private static bool Until(Func<bool> done, int frames = 2000)
    {
        // The loop stops early once done is true, and at most `frames` frames run.
        for (int i = 0; i < frames && !done(); i++)
        {
            HostLoop.Frame();
            Thread.Sleep(1);
        }
        // Checked once more so that a condition met during the last frame still counts.
        return done();
    }

    // The game started into the main menu, with the tournament screens.
    private static TournamentScreen MainMenu()
    {
        Scenes.PreLoader();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        // The extra 60 frames let the menu's screens settle before the tournament screen is looked
        // up.
        HostLoop.RunFrames(60);
        return UnityEngine.Object.FindObjectOfType<TournamentScreen>();
    }

    private static void Play(TournamentScreen screen)
    {
        Tap(GameObject.Find("TournamentButton"));
    }

    private static void Tap(GameObject button)
    {
        button.GetComponent<UIButton>().Tap();
    }

    private static RoadWarriorDialog Dialog()
    {
        return UnityEngine.Object.FindObjectOfType<RoadWarriorDialog>();
    }

    private static void Close(Component shown)
    {
        // Dialogs name their close child either Close or CloseButton; a frame follows so the
        // closed dialog is gone before the next Find.
        Tap((shown.transform.Find("Close") ?? shown.transform.Find("CloseButton")).gameObject);
        HostLoop.Frame();
    }

    // A request of the game's rank client, answered.
    private static ValterixRankResponse Ask(System.Collections.IEnumerator request, ValterixRankEnums.RankRequestType type)
    {
        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        client.StartCoroutine(request);
        // The wait is for any response, and getResponse then picks the one of the requested type.
        Assert.True(Until(() => client.responseList.Count > 0));
        return client.getResponse(type);
    }

    private static int Register(string nick, string password)
    {
        // The value returned is the new account's id; on a fresh server the first account gets 1.
        return Ask(ValterixRankClientManager.Instance.SetMyIDUserPass(nick, SHA1Hash.Hash(password + Salt), 0), ValterixRankEnums.RankRequestType.SetMyIDUserPass).MyID;
    }

    // Points from tournament races, as the multiplayer results send them.
    private static ValterixRankResponse Race(int id, int points)
    {
        // Sending points through the rank list request is how the tests give an account its
        // standing.
        return Ask(ValterixRankClientManager.Instance.GetRankList(id, points, ValterixRankEnums.ScoreType.Normal), ValterixRankEnums.RankRequestType.GetRankList);
    }

    // The rank info is in: IsServerOnline alone is true for a moment during each attempt.
    private static bool RankInfoIn()
    {
        // Both flags are needed: online alone can read true while an attempt is still in progress.
        return !RankInfoConnection.IsConnecting && RankInfoConnection.IsServerOnline;
    }

    private static bool InGarage()
    {
        // Loading must have ended too, or later lookups of garage objects could find nothing.
        return GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading;
    }

    [Fact]
    public void PlayShowsServerUpdateWithoutTheRankServerThenTheLoginScreensAndWithAnAccountTheGarage()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        // With the rank server down, Play must show the server-update dialog and keep the start
        // screen hidden.
        RankServer.Stop();
        Play(screen);
        Assert.True(Until(() => Dialog() != null));
        Assert.Equal(Localization.get(Messages.ServerUpdate), Dialog().title.Text);
        Assert.False(screen.StartScreen.active);
        Close(Dialog());

        RankServer.Start();
        Play(screen);
        Assert.True(Until(() => screen.LoginCreateUserScreen.active));
        Assert.True(screen.StartScreen.active);
        // Creating an account from the start screen is not offered, so the create button stays
        // inactive.
        Assert.False(screen.CreateUserRWbtn.active);
        Assert.Contains("/roadwarrior/MatchMakingConfig.txt", StandInServers.Served);

        // Registering and resolving the id gives the game an account, so the next Play goes
        // straight to the garage.
        CredentialManager.ResolveNewRankId(Register("Ann", "secret").ToString());
        Play(screen);
        Assert.True(Until(InGarage));
        Assert.Equal(GlobalVars.GameMode.Multiplayer, GlobalVars.gameMode);
        Assert.True(Until(RankInfoIn));
        // A new account on a fresh server is saved in the lowest league.
        Assert.Equal((int)League.Rookies, ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague).league.Value);
    }

    [Fact]
    public void PlayShowsOfflineWithoutTheRankServerWhenThePingGetsNoAnswer()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        RankServer.Stop();
        // With no answer to the ping, the dialog reads as a connection failure, not as a server
        // update.
        ValterixSettings.pingAddress = "nohost.invalid";
        try
        {
            Play(screen);
            Assert.True(Until(() => Dialog() != null));
            Assert.Equal(Localization.get(Messages.ConnectionFailure), Dialog().title.Text);
        }
        finally
        {
            // The rank server is started again whatever the assertions above did.
            RankServer.Start();
        }
    }

    [Fact]
    public void PlayShowsOfflineWithoutTheConfigAndTheUpdateAlertForAnOldVersion()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        // Without the published config the game must report a connection failure and log no
        // errors.
        ConfigServer.Published = false;
        Play(screen);
        Assert.True(Until(() => Dialog() != null));
        Assert.Equal(Localization.get(Messages.ConnectionFailure), Dialog().title.Text);
        Assert.Empty(HostLoop.Errors);
        Close(Dialog());

        ConfigServer.Published = true;
        // A published current version of 4.1 is newer than the 1.4.6 the game saves as its own, so
        // Play shows the Update alert instead of the start screen.
        ConfigServer.Set("CURRENT_VERSION_ANDROID_GOOGLE_PLAY", "4.1");
        Play(screen);
        Assert.True(Until(() => AlertDialog.Current != null));
        Assert.Equal("Update", AlertDialog.Current.title);
        Assert.False(screen.StartScreen.active);
    }

    [Fact]
    public void CreatingAnAccountRefusesATakenNicknameAndRegistersTheSaltedHash()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        // The nickname is taken beforehand with another password, so it gets id 1 and the account
        // created below gets id 2.
        Register("Ann", "other");
        Play(screen);
        Assert.True(Until(() => screen.LoginCreateUserScreen.active));
        HostLoop.Frame();
        TournamentCreateUserPass create = screen.LoginCreateUserScreen.GetComponent<TournamentCreateUserPass>();
        // Typed in lower case, the name is still refused, so the nickname check ignores case.
        create.nickname.Text = "ann";
        create.pass.Text = "secret";
        create.passconf.Text = "secret";
        Tap(create.CreateBtn);
        Assert.True(Until(() => create.messageNick.Text != ""));
        Assert.Equal(Localization.get(Messages.NicknameAlreadyExists), create.messageNick.Text);
        // The refusal message clears itself, and the test waits for that before trying again.
        Assert.True(Until(() => create.messageNick.Text == ""));

        // The spaces around the name are trimmed before it is registered and saved.
        create.nickname.Text = " Bob ";
        Tap(create.CreateBtn);
        Assert.True(Until(InGarage));
        Assert.Equal(2, ValteRixPlayerPrefs.GetInt("rankid"));
        Assert.Equal("Bob", ValteRixPlayerPrefs.GetString("rankuser"));
        // The server receives the SHA-1 of the password plus salt, while the phone keeps a
        // different, slower hash (checked next).
        Assert.Equal(SHA1Hash.Hash("secret" + Salt), RankServer.PassHashOf("Bob"));
        Assert.True(KeptIsSaltedHashOf("secret"));
        Assert.Equal(GlobalVars.GameMode.Multiplayer, GlobalVars.gameMode);
    }

    // The password is kept only as a salted, slow hash, not as a plain SHA-1 that lookup tables reverse.
    private static bool KeptIsSaltedHashOf(string password)
    {
        // The kept value is a hex salt and a hex hash separated by a colon.
        string[] kept = ValteRixPlayerPrefs.GetString("rankhashedpass").Split(':');
        // PBKDF2 with SHA-256, 100000 iterations and a 32-byte result is recomputed from the kept
        // salt, then compared as lower-case hex.
        byte[] hash = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(kept[0]), 100000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32);
        return kept.Length == 2 && kept[1] == Convert.ToHexString(hash).ToLower();
    }

    private static TournamentLoginUserPass ShowLogin(TournamentScreen screen, string nick, string password)
    {
        Play(screen);
        Assert.True(Until(() => screen.StartScreen.active));
        // What the start screen's login button shows in the scene: nothing in the code opens it.
        screen.LoginUserScreen.SetActiveRecursively(true);
        HostLoop.Frame();
        TournamentLoginUserPass login = screen.LoginUserScreen.GetComponent<TournamentLoginUserPass>();
        login.nickname.Text = nick;
        login.pass.Text = password;
        Tap(login.LoginBtn);
        return login;
    }

    [Fact]
    public void LoggingInFindsTheAccount()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        int id = Register("Cid", "secret");
        ShowLogin(screen, "Cid", "secret");
        Assert.True(Until(InGarage));
        Assert.Equal(id, ValteRixPlayerPrefs.GetInt("rankid"));
        Assert.Equal("Cid", ValteRixPlayerPrefs.GetString("rankuser"));
        Assert.True(KeptIsSaltedHashOf("secret"));
    }

    [Fact]
    public void LoggingInWithAWrongPasswordIsRefused()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        Register("Cid", "secret");
        // The password differs by one letter, so the login is refused and no rank id is saved.
        TournamentLoginUserPass login = ShowLogin(screen, "Cid", "secrets");
        Assert.True(Until(() => login.message.Text != ""));
        Assert.Equal(Localization.get(Messages.WrongUserPass), login.message.Text);
        Assert.False(ValteRixPlayerPrefs.HasIntKey("rankid"));
        // A refused login leaves the game in the main menu.
        Assert.Equal(GameManager.State.MainMenu, GameManager.Instance.CurrentState);
    }

    private static TournamentFacebookLogin FacebookLogin(TournamentScreen screen)
    {
        Play(screen);
        Assert.True(Until(() => screen.StartScreen.active));
        HostLoop.Frame();
        Tap(screen.FBLoginBtn);
        // Checked without waiting: the tap shows the nickname screen within the same frame.
        Assert.True(screen.FBUserNameScreen.active);
        return screen.FBUserNameScreen.GetComponent<TournamentFacebookLogin>();
    }

    [Fact]
    public void FacebookLoginRegistersANewAccountUnderTheNicknameTyped()
    {
        World.Fresh();
        Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, FacebookAccount);
        try
        {
            TournamentScreen screen = MainMenu();
            TournamentFacebookLogin facebook = FacebookLogin(screen);
            // The wait lasts until the Facebook id is saved and the screen's blocker is hidden,
            // which is when a nickname can be typed.
            Assert.True(Until(() => ValteRixPlayerPrefs.HasStringKey("facebookid") && !facebook.blocker.gameObject.active));
            // No rank account exists yet: the Facebook id alone does not create one.
            Assert.False(ValteRixPlayerPrefs.HasIntKey("rankid"));
            facebook.nickname.Text = "Dee";
            Tap(facebook.CreateBtn);
            Assert.True(Until(InGarage));
            // The first account on a fresh server gets id 1.
            Assert.Equal(1, ValteRixPlayerPrefs.GetInt("rankid"));
            Assert.Equal("Dee", ValteRixPlayerPrefs.GetString("rankuser"));
            Assert.Equal("1234567", ValteRixPlayerPrefs.GetString("facebookid"));
            // The default of 10 makes sure 30 was really stored, not just returned when the key is
            // missing.
            Assert.Equal(30, ValteRixPlayerPrefs.GetInt("MPMoney", 10));
        }
        finally
        {
            // The account variable is cleared in finally so later tests start without it.
            Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, null);
        }
    }

    [Fact]
    public void FacebookLoginFindsTheAccountAndPostsTheProfile()
    {
        World.Fresh();
        Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, FacebookAccount);
        try
        {
            TournamentScreen screen = MainMenu();
            // An account registered under the same Facebook id lets the login find it directly,
            // with no nickname step.
            int id = Ask(ValterixRankClientManager.Instance.SetMyIDFace(1234567, "Dee", 0), ValterixRankEnums.RankRequestType.SetMyIDFace).MyID;
            FacebookLogin(screen);
            Assert.True(Until(InGarage));
            Assert.Equal(id, ValteRixPlayerPrefs.GetInt("rankid"));
            Assert.Equal("Dee", ValteRixPlayerPrefs.GetString("rankuser"));
            Assert.Equal(30, ValteRixPlayerPrefs.GetInt("MPMoney", 10));
            // The profile stored under the Facebook id must carry the rank nickname and the
            // account's email.
            string profile = ProfileStore.Profile("1234567");
            Assert.Contains("\"rankuser\":\"Dee\"", profile);
            Assert.Contains("\"email\":\"dee@example.com\"", profile);
        }
        finally
        {
            Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, null);
        }
    }

    [Fact]
    public void TheRankPanelShowsTheLeagueAndThePlaceInItAndANewSeasonsBadgesAndPromotion()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        int ann = Register("Ann", "secret");
        // The other account scores 200 and this one 150, so this account ranks second in the
        // league.
        Race(Register("Cid", "secret"), 200);
        Race(ann, 150);
        CredentialManager.ResolveNewRankId(ann.ToString());
        Play(screen);
        Assert.True(Until(() => InGarage() && RankInfoIn()));
        HostLoop.RunFrames(10);
        RankStats stats = UnityEngine.Object.FindObjectOfType<RankStats>();
        Tap(GameObject.Find("GoButton"));
        LeagueInfo info = null;
        Assert.True(Until(() => (info = UnityEngine.Object.FindObjectOfType<LeagueInfo>()) != null));
        Assert.Equal("THUGS", info.leagueName.Text);
        Assert.Equal("2", stats.rankStats.Text);
        Assert.Equal("150", stats.pointsStats.Text);
        // With 150 points the panel also shows 150 for the next-league value.
        Assert.Equal("150", stats.nextLeagueStats.Text);
        Assert.Equal("#2 " + LeagueUtil.GetName(League.Thugs), stats.bestRankStats.Text);
        Assert.Equal("THUGS", GameObject.Find("League Name").GetComponent<SpriteText>().Text);
        // Exactly one bet label is active, and it must be the one for the player's league.
        Assert.Equal("Bet Thugs", Assert.Single(GameObject.Find("Bet").GetComponent<BetCost>().betLabels, label => label.active).name);
        ValterixPlayer saved = ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague);
        Assert.Equal(1, saved.seasonId);
        // A fresh season starts at id 1 with the server's full number of days left.
        Assert.Equal(RankServer.SeasonDays, saved.daysLeft);
        Close(info);

        // A new season, in which Ann climbs to the Mercenaries; ten minutes on, the garage asks again.
        RankServer.EndSeason();
        Race(ann, 250);
        // Both list times are set ten minutes back, so the garage treats its waiting time as over.
        GlobalVars.leagueRankListTime = GlobalVars.randomRankListTime = DateTime.Now - GlobalVars.tenMinutes;
        RankInfoConnection.GetRankInfo();
        // The new rank info must be in before the panel asks for it.
        Assert.True(Until(() => !RankInfoConnection.IsConnecting));
        stats.InitGetRankInfo();
        Assert.True(Until(() => Dialog() != null));
        BadgeInfoPopup popup = UnityEngine.Object.FindObjectOfType<BadgeInfoHolder>().popup;
        Assert.True(popup.gameObject.active);
        // The badge popup names the league of the season just ended.
        Assert.EndsWith("THUGS", popup.text.Text);
        Assert.StartsWith(Localization.get(Messages.BadgeAwarded) + " " + BadgeInstantiator.GetName(Badge.LastSeason), Dialog().text.Text);
        Close(Dialog());
        // Then the promotion: a new install saved no rank that could read as a lost Top 8 %.
        Assert.True(Until(() => Dialog() != null));
        Assert.Equal(Localization.get(Messages.LeaguePromotion), Dialog().title.Text);
        Assert.Contains("MERCENARIES", Dialog().text.Text);
        Assert.Equal("350", stats.pointsStats.Text);
    }

    [Fact]
    public void WithTheRankServerDownTheRankInfoIsAskedAgainUntilItAnswers()
    {
        World.Fresh();
        MainMenu();
        CredentialManager.ResolveNewRankId(Register("Ann", "secret").ToString());
        RankServer.Stop();
        RankInfoConnection.GetRankInfo();
        // Runs exactly 50 frames, since the condition is never met.
        Until(() => false, 50);
        Assert.False(RankInfoIn());
        // With the server down nothing is saved, so the season id stays at 0.
        Assert.Equal(0, ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague).seasonId);

        RankServer.Start();
        // After the restart the game asks again by itself, and the new season id 1 is saved.
        Assert.True(Until(RankInfoIn));
        Assert.Equal(1, ValterixPlayer.GetSavedValterixPlayer(GlobalVars.LeagueMode.CareerLeague).seasonId);
    }

    [Fact]
    public void WhenTheRankServerGoesDownTheRankPanelShowsOffline()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        CredentialManager.ResolveNewRankId(Register("Ann", "secret").ToString());
        Play(screen);
        Assert.True(Until(() => InGarage() && RankInfoIn()));
        RankServer.Stop();
        try
        {
            // The list times are set back so the garage asks the server again rather than using
            // the info it has.
            GlobalVars.leagueRankListTime = GlobalVars.randomRankListTime = DateTime.Now - GlobalVars.tenMinutes;
            RankInfoConnection.GetRankInfo();
            Tap(GameObject.Find("GoButton"));
            Assert.True(Until(() => Dialog() != null));
            Assert.Equal(Localization.get(Messages.ConnectionFailure), Dialog().title.Text);
        }
        finally
        {
            RankServer.Start();
        }
    }

    [Fact]
    public void BuyingACarTellsTheRankServerOnceThePlayerHasAnAccount()
    {
        World.Fresh();
        TournamentScreen screen = MainMenu();
        Inventory inventory = Inventory.GetInstance(screen.carInstantiator);
        // A player who has bought coins, as the garage reads it on entry.
        GlobalVars.totalMoneySpentInCents = 199;
        inventory.UnlockCar(3);
        HostLoop.Frame();
        // With no account yet, the bought car is only saved locally.
        Assert.Equal(3, ValteRixPlayerPrefs.GetInt("LastCarBought"));

        int ann = Register("Ann", "secret");
        CredentialManager.ResolveNewRankId(ann.ToString());
        RankInfoConnection.GetRankInfo();
        Assert.True(Until(RankInfoIn));
        Assert.Equal(3, RankServer.CarOf(ann));
        // Once the rank info is in, the saved car is sent and the key is set to -1.
        Assert.Equal(-1, ValteRixPlayerPrefs.GetInt("LastCarBought"));

        inventory.UnlockCar(5);
        // With an account, a later purchase goes to the server directly.
        Assert.True(Until(() => RankServer.CarOf(ann) == 5));
    }
}
