// What the MainMenu scene would hold: the menu with its buttons, the bar, the credits, the friend-code
// screen, the account screens, the tournament start screen, the phone's keys and the referral checker,
// with the prefabs they instantiate.
using System;
using UnityEngine;

public static partial class Scenes
{
    // The main menu.
    public static void MainMenu()
    {
        // The two clips carry only a name and a length; select goes to the menu buttons alone,
        // while back is the same object handed to the credits, the code manager and the tournament
        // screen.
        AudioClip select = new AudioClip { name = "select", length = 0.3f };
        AudioClip back = new AudioClip { name = "back", length = 0.3f };
        // One dialog instance serves both the menu buttons (rwdialog) and the reboot alert
        // controller, so both show the same dialog object.
        RoadWarriorDialog dialog = Kept("Dialog", () => DialogPrefab(null));
        // One instantiator is shared by the multiplayer explanation and the tournament screen.
        CarInstantiator carInstantiator = CarInstantiatorPrefab();

        // Of the five objects made here, only menu and bar are among the objects switched on at
        // the end; credits, redeemCode and account are reached through fields on the menu buttons
        // and their controllers instead.
        GameObject menu = Inactive("MainMenu");
        MenuButtons buttons = menu.AddComponent<MenuButtons>();
        GameObject bar = Inactive("ValteRixBar");
        GameObject credits = Inactive("Credits");
        GameObject redeemCode = Inactive("RedeemCode");
        GameObject account = Inactive("AccountScreen");

        // The bar: more games, the social pages and the leaderboard.
        bar.AddComponent<UIPanel>();
        // Each button names its MobBar method as a string, so renaming one of those methods is not
        // caught by the compiler and silently breaks that button.
        MobBar mobBar = bar.AddComponent<MobBar>();
        mobBar._greeLeaderboard = Child(bar, "GreeLeaderboard");
        Button(bar, "MoreGames", mobBar, "DoMoreGames");
        Button(bar, "Facebook", mobBar, "DoShareFacebook");
        Button(bar, "Twitter", mobBar, "DoShareTwitter");
        Button(bar, "Leaderboard", mobBar, "DoShowLeaderboard");

        // The menu's buttons; each big button holds the graphic that turns as it is pressed.
        buttons.careerButton = Button(menu, "CareerButton", null, null).transform;
        buttons.careerBtn = Child(buttons.careerButton.gameObject, "Graphic").transform;
        buttons.tournamentButton = Button(menu, "TournamentButton", null, null).transform;
        buttons.tournamentBtn = Child(buttons.tournamentButton.gameObject, "Graphic").transform;
        buttons.codeButton = Button(menu, "CodeButton", null, null).transform;
        buttons.codeBtn = Child(buttons.codeButton.gameObject, "Graphic").transform;
        // The forum button keeps only its outer transform; its Graphic child is made but stored
        // nowhere.
        buttons.forumBtn = Button(menu, "ForumButton", null, null).transform;
        Child(buttons.forumBtn.gameObject, "Graphic");
        buttons.background = Child(menu, "Background").transform;
        GameObject small = Child(menu, "SmallButtons");
        buttons.smallButtonsRoot = small.transform;
        // The small buttons are children of SmallButtons, not of the menu root; only credits, game
        // centre and mobme invoke MenuButtons methods, while OpenFeint and account are given none.
        buttons.creditsButton = Button(small, "CreditsButton", buttons, "doCredits").transform;
        buttons.gameCenterButton = Button(small, "GameCenterButton", buttons, "doGameCenter").transform;
        buttons.mobmeButton = Button(small, "MobmeButton", buttons, "doMobme").transform;
        buttons.openFeintButton = Button(small, "OpenFeintButton", null, null).transform;
        buttons.accountButton = Button(small, "AccountButton", null, null).transform;
        Child(buttons.accountButton.gameObject, "Graphic");
        // The badge is a child of the menu root, not of the account button, and drives itself
        // through its own controller.
        buttons._accountButtonBadge = Child(menu, "AccountButtonBadge");
        buttons._accountButtonBadge.AddComponent<AccountBadgeController>();
        buttons.selectSound = select;
        buttons.Credits = credits;
        buttons.ValteRixBar = bar;
        buttons.RedeemCode = redeemCode;
        buttons.rwdialog = dialog;
        buttons.multiplayerExplanation = Kept("MultiplayerExplanation", () => MultiplayerExplanationPrefab(carInstantiator));

        // The credits: a panel of text for each part and its names, and the close button.
        CreditsGUI creditsGUI = credits.AddComponent<CreditsGUI>();
        // The credits GUI holds the menu and the bar, and the phone keys reach it through
        // hardButtons.credi.
        creditsGUI.MainMenu = menu;
        creditsGUI.ValteRixMenu = bar;
        creditsGUI.backSound = back;
        Button(credits, "Xbutton", null, null);
        // Each part gives two texts, the part and its names, e.g. "Programming" and
        // "ProgrammingName", so six parts make twelve panels.
        foreach (string part in new string[] { "Programming", "Art", "GameDesign", "LevelDesign", "Sound", "QA" })
        {
            Text(credits, part).gameObject.AddComponent<UIPanel>();
            Text(credits, part + "Name").gameObject.AddComponent<UIPanel>();
        }

        // The friend-code screen: the player's code, the redeem button and the way back.
        CodeManager codeManager = Child(redeemCode, "CodeManager").AddComponent<CodeManager>();
        codeManager.MainMenu = menu;
        codeManager.ValteRixMenu = bar;
        codeManager.backSound = back;
        codeManager.myCode = Text(redeemCode, "MyCode");
        codeManager.popupPrefab = Kept("Popup", PopupPrefab);
        // KeptPrefab hands back a GameObject, so the RedeemCodePopup component is fetched from it
        // with GetComponent.
        codeManager.redeemCodePopupPrefab = KeptPrefab("RedeemCodePopup", typeof(RedeemCodePopup)).GetComponent<RedeemCodePopup>();
        codeManager.redeemButton = Button(redeemCode, "ButtonRedeemCode", codeManager, "doRedeemCode");
        // The control sits on the same object as the redeem button and is given that button plus
        // the screen's Message text.
        RedeemCodeControl redeemControl = codeManager.redeemButton.gameObject.AddComponent<RedeemCodeControl>();
        redeemControl.btn = codeManager.redeemButton;
        redeemControl.message = Text(redeemCode, "Message");
        Button(redeemCode, "BackButton", codeManager, "doBackToMainMenu");
        RedeemCodeShareButtons(redeemCode);

        // The account screens.
        AccountScreenController accountScreen = account.AddComponent<AccountScreenController>();
        accountScreen.description = Text(account, "Description");
        accountScreen.facebookId = Text(account, "FacebookId");
        accountScreen.greeId = Text(account, "GreeId");
        accountScreen.gameCenterId = Text(account, "GameCenterId");
        accountScreen.errorMessage = Text(account, "ErrorMessage");
        Button(account, "FacebookButton", accountScreen, "doFacebook");
        Button(account, "CloseButton", accountScreen, "doClose");
        // The menu buttons reach the account screen only through this field.
        buttons._accountScreenController = accountScreen;
        GameObject conflict = Inactive("AccountConflictScreen");
        AccountConflictScreenController conflictScreen = conflict.AddComponent<AccountConflictScreenController>();
        // The conflict texts and buttons hang under the Screen child, not under the conflict root.
        conflictScreen.screen = Child(conflict, "Screen");
        conflictScreen.title = Text(conflictScreen.screen, "Title");
        conflictScreen.message = Text(conflictScreen.screen, "Message");
        conflictScreen.question = Text(conflictScreen.screen, "Question");
        Button(conflictScreen.screen, "KeepLocal", conflictScreen, "doKeepLocal");
        Button(conflictScreen.screen, "UseCloud", conflictScreen, "doUseCloud");
        buttons._accountConflictScreenController = conflictScreen;
        GameObject reboot = Inactive("RebootAlert");
        buttons.rebootController = reboot.AddComponent<RebootAlertController>();
        buttons.rebootController.dialog = dialog;

        // The tournament start screen with its screens (their login parts belong to the tournament).
        GameObject tournament = Inactive("TournamentScreen");
        // The four screens are siblings under the tournament root; the Facebook and create-user
        // buttons are placed under StartScreen.
        TournamentScreen tournamentScreen = tournament.AddComponent<TournamentScreen>();
        tournamentScreen.commonScreen = Child(tournament, "CommonScreen");
        tournamentScreen.StartScreen = Child(tournament, "StartScreen");
        tournamentScreen.LoginUserScreen = Child(tournament, "LoginUserScreen");
        tournamentScreen.LoginCreateUserScreen = Child(tournament, "LoginCreateUserScreen");
        tournamentScreen.FBUserNameScreen = Child(tournament, "FBUserNameScreen");
        tournamentScreen.FBLoginBtn = Button(tournamentScreen.StartScreen, "FBLoginBtn", null, null).gameObject;
        Child(tournamentScreen.FBLoginBtn, "Graphic");
        tournamentScreen.CreateUserRWbtn = Button(tournamentScreen.StartScreen, "CreateUserRWbtn", null, null).gameObject;
        Child(tournamentScreen.CreateUserRWbtn, "Graphic");
        tournamentScreen.blocker = Button(tournament, "Blocker", null, null);
        // Menu and tournament screen point at each other: the screen holds the buttons here and
        // the buttons get the screen just below.
        tournamentScreen._mainMenu = buttons;
        // This is the UIPanel added to the bar at its start, so the tournament screen moves the
        // same panel the menu uses.
        tournamentScreen._valteRixBarMenu = bar.GetComponent<UIPanel>();
        tournamentScreen.backSound = back;
        tournamentScreen.carInstantiator = carInstantiator;
        buttons._tournamentScreen = tournamentScreen;
        TournamentLogins(tournamentScreen);

        // The phone's keys, and the referral coins: the checker and the object that awards them.
        GameObject keys = Inactive("MainMenuAndroidHardButtons");
        // The phone's keys act through the credits GUI and the menu buttons.
        MainMenuAndroidHardButtons hardButtons = keys.AddComponent<MainMenuAndroidHardButtons>();
        hardButtons.credi = creditsGUI;
        hardButtons.main = buttons;
        // Both objects are created outright; CoinAwarder gets no component here.
        new GameObject("FriendsRedeemedChecker").AddComponent<FriendsRedeemedChecker>();
        new GameObject("CoinAwarder");

        // These six roots are switched on only after every field is set, so their scripts find the
        // wiring complete when they wake.
        foreach (GameObject on in new GameObject[] { menu, bar, conflict, reboot, tournament, keys })
        {
            on.SetActiveRecursively(true);
        }
        // The bar is out of sight until the menu brings it in.
        bar.active = false;
    }

    // A message box with its text and its OK and Cancel buttons.
    public static Popup PopupPrefab()
    {
        // OK and Cancel call OnOK and OnCancel on the popup itself; the caller reads nothing back
        // from the buttons.
        GameObject prefab = HostLoop.NewPrefab("Popup");
        Popup popup = prefab.AddComponent<Popup>();
        popup.text = Text(prefab, "Text");
        popup.buttonOK = Button(prefab, "OK", popup, "OnOK");
        popup.buttonCancel = Button(prefab, "Cancel", popup, "OnCancel");
        return popup;
    }

    // The one-off multiplayer explanation: its description lines; a tap on the panel closes it.
    public static GameObject MultiplayerExplanationPrefab(CarInstantiator carInstantiator)
    {
        GameObject prefab = HostLoop.NewPrefab("MultiplayerExplanation");
        // The UIButton on the root gets no target or method here.
        prefab.AddComponent<UIButton>();
        prefab.AddComponent<MultiplayerExplanation>().carInstantiator = carInstantiator;
        // The loop counts from 1, giving texts Description1 to Description8.
        for (int i = 1; i <= 8; i++)
        {
            Text(prefab, "Description" + i);
        }
        return prefab;
    }
}
