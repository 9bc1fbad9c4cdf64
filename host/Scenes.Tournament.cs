// What the scenes hold for the tournament: the main menu's tournament screens (the start screen
// with the Facebook login, the account creation and the login by nickname), the garage's rank
// panel, and the preloader's badge info popup.
using UnityEngine;

public static partial class Scenes
{
    // The preloader's part: the badge info popup that RankInfoConnection shows when a season ends.
    // It outlives the scene.
    public static void TournamentPreLoader()
    {
        GameObject holder = Inactive("BadgeInfoHolder");
        GameObject popupObject = HiddenScreen(holder, "BadgeInfoPopup");
        BadgeInfoPopup popup = popupObject.AddComponent<BadgeInfoPopup>();
        popup.title = Text(popupObject, "Title");
        popup.text = Text(popupObject, "Text");
        popup.badgePosition = Child(popupObject, "BadgePosition").transform;
        popup.badgeInstantiator = RankBadges(holder);
        FlipButton(popupObject, "Close", popup, "Close");
        holder.AddComponent<BadgeInfoHolder>().popup = popup;
        holder.active = true;
    }

    // The login parts of the tournament screens: the account creation, the login by nickname and
    // the Facebook login, each on its screen.
    public static void TournamentLogins(TournamentScreen screen)
    {
        TournamentCreateUserPass create = screen.LoginCreateUserScreen.AddComponent<TournamentCreateUserPass>();
        create.CreateBtn = FlipButton(screen.LoginCreateUserScreen, "CreateBtn", null, null).gameObject;
        create.nickname = FramedField(screen.LoginCreateUserScreen, "Nickname");
        create.pass = FramedField(screen.LoginCreateUserScreen, "Password");
        create.passconf = FramedField(screen.LoginCreateUserScreen, "PasswordConfirmation");
        create.loadingImg = new Rotate[] { Child(screen.LoginCreateUserScreen, "Loading").AddComponent<Rotate>() };
        create.messageNick = Text(screen.LoginCreateUserScreen, "MessageNick");
        create.messagePass = Text(screen.LoginCreateUserScreen, "MessagePass");
        create.blocker = screen.blocker;
        create.tournamentScreen = screen;

        TournamentLoginUserPass login = screen.LoginUserScreen.AddComponent<TournamentLoginUserPass>();
        login.LoginBtn = FlipButton(screen.LoginUserScreen, "LoginBtn", null, null).gameObject;
        login.nickname = FramedField(screen.LoginUserScreen, "Nickname");
        login.pass = FramedField(screen.LoginUserScreen, "Password");
        login.loadingImg = new Rotate[] { Child(screen.LoginUserScreen, "Loading").AddComponent<Rotate>() };
        login.message = Text(screen.LoginUserScreen, "Message");
        login.messagepass = Text(screen.LoginUserScreen, "MessagePass");

        TournamentFacebookLogin facebook = screen.FBUserNameScreen.AddComponent<TournamentFacebookLogin>();
        facebook.CreateBtn = FlipButton(screen.FBUserNameScreen, "CreateBtn", null, null).gameObject;
        facebook.nickname = FramedField(screen.FBUserNameScreen, "Nickname");
        facebook.message = Text(screen.FBUserNameScreen, "Message");
        facebook.loadingImg = Child(screen.FBUserNameScreen, "Loading").AddComponent<Rotate>();
        facebook.blocker = screen.blocker;
        facebook.tournamentScreen = screen;
    }

    // The garage's rank panel on the tournament panel, which GoButton.rankStats starts: the stats,
    // the badge board with its labels, the boss and league pictures, the league name, the bet label
    // and the league info screen shown on the first visit.
    public static RankStats RankPanel(GameObject tournamentPanel)
    {
        BadgeInstantiator badges = RankBadges(tournamentPanel);
        GameObject leagueInfo = Kept("LeagueInfo", LeagueInfoPrefab);

        GameObject bet = Child(tournamentPanel, "Bet");
        BetCost betCost = bet.AddComponent<BetCost>();
        betCost.betLabels = LeaguePictures(bet, "Bet");

        RankStats stats = tournamentPanel.AddComponent<RankStats>();
        stats.rankStats = Text(tournamentPanel, "Rank");
        stats.winsStats = Text(tournamentPanel, "Wins");
        stats.pointsStats = Text(tournamentPanel, "Points");
        stats.nextLeagueStats = Text(tournamentPanel, "NextLeague");
        stats.podiumRatioStats = Text(tournamentPanel, "PodiumRatio");
        stats.bestTimeStats = Text(tournamentPanel, "BestTime");
        stats.bestRankStats = Text(tournamentPanel, "BestRank");
        stats.killsStats = Text(tournamentPanel, "Kills");
        stats.alertDialog = Kept("RankDialog", () => DialogPrefab(badges));
        stats.alertDialog.badgeInstantiator = badges;
        stats.badgeInstantiator = badges;
        stats.badgeBoard = Child(tournamentPanel, "BadgeBoard");
        foreach (string label in new string[] { "WinsLabel", "WinStreakLabel", "KillsLabel", "LastSeasonLabel", "TopLabel", "RecordLabel" })
        {
            Text(stats.badgeBoard, label);
        }
        stats.leagueInfoScreen = leagueInfo;
        stats.bosses = LeaguePictures(tournamentPanel, "Boss");
        stats.leagues = LeaguePictures(tournamentPanel, "League");
        Text(tournamentPanel, "League Name");
        return stats;
    }

    // The league info screen shown on the first visit.
    private static GameObject LeagueInfoPrefab()
    {
        GameObject leagueInfo = HostLoop.NewPrefab("LeagueInfo");
        LeagueInfo info = leagueInfo.AddComponent<LeagueInfo>();
        info.leagues = LeaguePictures(leagueInfo, "League");
        info.leagueName = Text(leagueInfo, "LeagueName");
        FlipButton(leagueInfo, "Close", info, "Close");
        return leagueInfo;
    }

    // The badge prefabs, one per level of each badge kind.
    public static BadgeInstantiator RankBadges(GameObject parent)
    {
        BadgeInstantiator badges = Child(parent, "BadgeInstantiator").AddComponent<BadgeInstantiator>();
        badges.winsBadges = BadgePrefabs("Wins", 5);
        badges.killsBadges = BadgePrefabs("Kills", 5);
        badges.winStreakBadges = BadgePrefabs("WinStreak", 5);
        badges.lastSeasonBadges = BadgePrefabs("LastSeason", (int)League.Number);
        badges.top8Badges = BadgePrefabs("Top8P", (int)League.Number);
        badges.recordBadges = BadgePrefabs("Record", 4);
        badges.leagueBadges = BadgePrefabs("League", (int)League.Number);
        badges.top20Badges = BadgePrefabs("Top20", 1);
        badges.emptyBadge = KeptPrefab("Badge Empty");
        return badges;
    }

    private static GameObject[] BadgePrefabs(string kind, int levels)
    {
        GameObject[] prefabs = new GameObject[levels];
        for (int i = 0; i < levels; i++)
        {
            prefabs[i] = KeptPrefab("Badge " + kind + " " + (i + 1));
        }
        return prefabs;
    }

    // One picture per league, Rookies first.
    private static GameObject[] LeaguePictures(GameObject parent, string kind)
    {
        GameObject[] pictures = new GameObject[(int)League.Number];
        for (int i = 0; i < pictures.Length; i++)
        {
            pictures[i] = Child(parent, kind + " " + (League)i);
        }
        return pictures;
    }

    // A screen, hidden until the code shows it.
    private static GameObject HiddenScreen(GameObject parent, string name)
    {
        GameObject screen = Inactive(name);
        screen.transform.parent = parent.transform;
        return screen;
    }

    // A button whose first child is the graphic that the code flips while it is pressed.
    private static UIButton FlipButton(GameObject parent, string name, MonoBehaviour target, string method)
    {
        UIButton button = Button(parent, name, target, method);
        Child(button.gameObject, "Graphic");
        return button;
    }

    // A text field whose first child is its frame, which the code hides while a message shows.
    private static UITextField FramedField(GameObject parent, string name)
    {
        UITextField field = Child(parent, name).AddComponent<UITextField>();
        Child(field.gameObject, "Frame");
        field.spriteText = Text(field.gameObject, "control_text");
        return field;
    }
}
