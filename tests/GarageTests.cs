/*
 * Drives the garage through taps on its sprite buttons and checks both the GarageGUI fields and
 * what was saved through ValteRixPlayerPrefs and Serialization. Enter boots the game to the main
 * menu, lets a test seed save values, then switches to the garage through FromMainMenu. Tap taps a
 * named control and runs five frames so its handler and saves have completed. Prices are checked
 * by subtracting from the fresh save's 2000 money, or from a seeded 10000.
 */
using System;
using UnityEngine;
using Xunit;

public class GarageTests
{
    // The game starts into the main menu, the player's save holds what `saved` writes, and the
    // game goes to the garage as the menu's garage button does.
    public static GarageGUI Enter(Action saved = null)
    {
        Scenes.PreLoader();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        // Seeding runs after the main menu has loaded and before the garage opens, so the garage
        // reads the seeded values on entry.
        if (saved != null)
        {
            saved();
        }
        return FromMainMenu();
    }

    // The menu's garage button takes the player from the main menu to the garage.
    public static GarageGUI FromMainMenu()
    {
        GameManager.Instance.GotoState(GameManager.State.Garage);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading, 600));
        // Two extra frames let the garage's objects start before errors are checked and GarageGUI
        // is looked up.
        HostLoop.RunFrames(2);
        // Entering the garage must log no errors.
        Assert.Empty(HostLoop.Errors);
        return UnityEngine.Object.FindObjectOfType<GarageGUI>();
    }

    public static void Tap(string name)
    {
        GameObject.Find(name).GetComponent<AutoSpriteControlBase>().Tap();
        // Five frames give the tap's handler time to act and save.
        HostLoop.RunFrames(5);
    }

    private static int Saved(string key)
    {
        return ValteRixPlayerPrefs.GetInt(key);
    }

    [Fact]
    public void TheArrowsTurnToTheNextCarSaveItAndShowTheLockAndPriceOfALockedCar()
    {
        World.Fresh();
        GarageGUI garage = Enter();
        Assert.Equal(0, garage.inventory.currentCar);
        Assert.False(garage.unlock.active);

        Tap("RightArrow/Button");
        Tap("RightArrow/Button");

        // After two right taps the saved CurrentCar is 2 while inventory.currentCar is 1, so the
        // two use different numbering.
        Assert.Equal(2, Saved("CurrentCar"));
        Assert.Equal(1, garage.inventory.currentCar);
        Assert.True(garage.unlock.active);
        // The second car is locked at 4000, shown in the unlock button's money format.
        Assert.Equal(Money.FormattedMoney(4000), garage.unlock.GetComponent<UIButton>().Text);
        Tap("LeftArrow/Button");
        // One left tap from index 1 lands on index 13.
        Assert.Equal(13, garage.inventory.currentCar);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void ACarWithoutDescriptionIsNamedAfterItsModelInTheLabelAndTheNextCarsPrerequisite()
    {
        World.Fresh();
        GarageGUI garage = Enter();
        // With no description the label falls back to the model's name: "RhinoFull" shows as
        // "Rhino", without the trailing "Full".
        garage.carInstantiator.GetCar(1).description = string.Empty;
        garage.carInstantiator.GetCar(1).fullCar.name = "RhinoFull";

        Tap("RightArrow/Button");
        Tap("RightArrow/Button");
        Assert.Equal("Rhino", garage.descriptionLabel.Text);
        Tap("RightArrow/Button");
        // The next car's prerequisite message takes the same fallback name in place of "[x]".
        Assert.Equal(Localization.get(Messages.UnlockXFirst).Replace("[x]", "Rhino"), garage.prerequisite.GetComponent<UIPanelTab>().Text);
    }

    [Fact]
    public void BuyingACarTakesTheMoneyAndSavesTheCarOwned()
    {
        World.Fresh();
        GarageGUI garage = Enter(() => ValteRixPlayerPrefs.SetInt("Money", 10000));
        Tap("RightArrow/Button");
        Tap("RightArrow/Button");

        Tap("Unlock");

        // 10000 less the price of 4000 leaves 6000.
        Assert.Equal(6000, Saved("Money"));
        Assert.True(Serialization.LoadCarOwnedData()[1].isCarOwned);
        // Buying the car also records 1 in OwnedWeapons.
        Assert.Equal(1, Saved("OwnedWeapons"));
        Assert.Equal(1, Saved("LastCarBought"));
        Assert.False(garage.unlock.active);
    }

    [Fact]
    public void ACarThePlayerCannotPayForOpensTheCoinShop()
    {
        World.Fresh();
        Enter();
        Tap("RightArrow/Button");
        Tap("RightArrow/Button");

        Tap("Unlock");

        Assert.NotNull(GameObject.Find("CoinShop(Clone)"));
        // The fresh save's 2000 is less than the 4000 price, so the money stays at 2000 and the
        // car stays unowned.
        Assert.Equal(2000, (int)Money.Instance.currentMoney);
        Assert.False(Serialization.LoadCarOwnedData()[1].isCarOwned);
    }

    [Fact]
    public void APartIsPreviewedBoughtOnYesRestoredOnNoAndEquippedWhenOwned()
    {
        World.Fresh();
        GarageGUI garage = Enter(() => ValteRixPlayerPrefs.SetInt("Money", 10000));
        CarUseMask shown = garage.carList[0].FindChild("Accessories").GetComponent<CarUseMask>();

        Tap("Accessory 1");
        // Tapping the part previews it at once, with mask value 2, before anything is paid.
        Assert.Equal(2, shown.mask);
        Tap("No");
        // "No" restores the previous mask of 0 and charges nothing.
        Assert.Equal(0, shown.mask);
        Assert.Equal(10000, Saved("Money"));

        Tap("Accessory 1");
        Tap("Yes");
        // "Yes" charges 1500, leaving 8500, and saves mask 2 both as the car's fitted parts and as
        // its owned parts.
        Assert.Equal(8500, Saved("Money"));
        Assert.Equal(2, Serialization.LoadCarData()[0].accessoriesMask);
        Assert.Equal(2, Serialization.LoadCarOwnedData()[0].accessoriesMask);

        Tap("Accessory 1");
        // Tapping an owned part takes it off the car without charging again.
        Assert.Equal(0, Serialization.LoadCarData()[0].accessoriesMask);
        Assert.Equal(8500, Saved("Money"));

        Tap("Weapon 1");
        Tap("Yes");
        // The weapon costs 3000, leaving 5500; OwnedWeapons becomes 3, adding bit value 2 to the 1
        // already held.
        Assert.Equal(5500, Saved("Money"));
        Assert.Equal(1, Saved("CurrentWeapon"));
        Assert.Equal(3, Saved("OwnedWeapons"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void PaintChosenOnThePickerIsSavedForTheCarAndPaidFor()
    {
        World.Fresh();
        GarageGUI garage = Enter();

        Tap("Color 0");
        // Forty frames let the colour picker open before touches are sent.
        HostLoop.RunFrames(40);
        // A finger on the hue scale a quarter along (hue 0.25), then on the middle of the square.
        Camera hud = GameObject.Find("HUDCamera").GetComponent<Camera>();
        Input.SetTouches(new Touch { position = hud.WorldToScreenPoint(GameObject.Find("ColorPicker/H").transform.position + new Vector3(-0.25f, 0, 0)) });
        HostLoop.RunFrames(1);
        Input.SetTouches(new Touch { position = hud.WorldToScreenPoint(GameObject.Find("ColorPicker/SV").transform.position) });
        HostLoop.RunFrames(1);
        // An empty touch list lifts the finger.
        Input.SetTouches();
        Tap("Yes");

        // From the fresh 2000, the paint job costs 500, which is also added to
        // MoneySpentInPaintings.
        Assert.Equal(1500, Saved("Money"));
        Assert.Equal(500, Saved("MoneySpentInPaintings"));
        Color saved = Serialization.LoadCarData()[0].color;
        // The red channel follows from hue 0.25 and the constant 0.44444445; compared to three
        // decimals.
        Assert.Equal(1 - 0.25f - 0.44444445f, saved.r, 3);
        Assert.Equal(0.25f, saved.g, 3);
        Assert.Equal(0.2f, saved.b, 3);
        Assert.Null(GameObject.Find("ColorPicker"));
        // Confirming closes the picker and brings the bottom list back.
        Assert.True(garage.bottomList.gameObject.active);
    }

    [Fact]
    public void AnUpgradeRaisesTheLevelAndTakesItsPrice()
    {
        World.Fresh();
        Enter();

        Tap("BottomList/Speed");
        Tap("Yes");

        // The first speed upgrade costs 1000, leaving 1000 of the fresh 2000.
        Assert.Equal(1, Serialization.LoadCarData()[0].speedUpgradeLevel);
        Assert.Equal(1000, Saved("Money"));
    }

    [Fact]
    public void WithThePremiumPackAWeaponLevelAboveFiveIsKeptAndRaised()
    {
        World.Fresh();
        GarageGUI garage = Enter(() =>
        {
            ValteRixPlayerPrefs.SetInt("PremiumPack", 1);
            // A weapon level of 6, above five, is seeded together with the premium pack that
            // allows it.
            ValteRixPlayerPrefs.SetInt("WeaponLevel0", 6);
            ValteRixPlayerPrefs.SetInt("Money", 10000);
        });

        Tap("BottomList/Weapon");
        Tap("Yes");

        // The level rises from 6 to 7 and costs 1000 of the seeded 10000.
        Assert.Equal(7, Saved("WeaponLevel0"));
        Assert.Equal(9000, Saved("Money"));
    }

    [Fact]
    public void AConsumableIsBoughtWithMPAndTooLittleMPOpensTheCoinShop()
    {
        World.Fresh();
        Enter();
        // The stage panel only exists after the Go button has been tapped.
        Assert.Null(GameObject.Find("StagePanel"));
        Tap("BottomList/GoButton");

        Tap("Consumables/Shield");
        Tap("Yes");
        Assert.Equal(1, Saved("ConsumableShield"));
        // Buying the shield leaves no MP, so the boost that follows cannot be paid for.
        Assert.Equal(0, Saved("MPMoney"));

        Tap("Consumables/Boost");
        Assert.NotNull(GameObject.Find("CoinShop(Clone)"));
        Assert.Equal(0, Saved("ConsumableBoost"));
    }

    [Fact]
    public void APremiumPackPaidBeforeTheGarageIsAppliedOnceOnTheFirstVisit()
    {
        World.Fresh();
        Enter(() =>
        {
            ValteRixPlayerPrefs.SetInt("PremiumPack", 1);
            // This flag marks the pack as paid but not yet applied.
            ValteRixPlayerPrefs.SetInt("PremiumPackNotSet", 1);
        });

        // Applying the pack grants 310 MP, owns car 14 but not car 12, sets armour level 5 on car
        // 3 and saves 16777215 as OwnedWheels, then clears the flag.
        Assert.Equal(310, Saved("MPMoney"));
        Assert.Equal(0, Saved("PremiumPackNotSet"));
        Assert.True(Serialization.LoadCarOwnedData()[14].isCarOwned);
        Assert.False(Serialization.LoadCarOwnedData()[12].isCarOwned);
        Assert.Equal(5, Serialization.LoadCarData()[3].armorUpgradeLevel);
        Assert.Equal(16777215, Saved("OwnedWheels"));

        // Escape returns to the main menu; the key is released only after the menu has loaded.
        Input.SetKey(KeyCode.Escape, true);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        Input.SetKey(KeyCode.Escape, false);
        FromMainMenu();
        // The second visit leaves MP at 310, so the pack was not applied twice.
        Assert.Equal(310, Saved("MPMoney"));
    }

    [Fact]
    public void TheLikeCarOpensThePageUntilTheAccountLikesItThenIsUnlocked()
    {
        World.Fresh();
        // The account comes from an environment variable read by FacebookAndroid, so the game sees
        // a logged-in player.
        Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, "1001;Road Tester;tester@example.org");
        GarageGUI garage = Enter();
        Tap("RightArrow/Button");
        GetLikeButton like = GameObject.Find("GetLikeButton").GetComponent<GetLikeButton>();

        // Without a like, Unlock opens the page URL, which is written to standard output, and the
        // car stays locked.
        Assert.Contains("Application.OpenURL: " + like.pageUrl, ConsoleLog.While(() => Tap("Unlock")));
        Assert.False(Serialization.LoadCarOwnedData()[13].isCarOwned);

        // Once the account lists the page id among its likes, the same tap unlocks the car.
        Environment.SetEnvironmentVariable(FacebookAndroid.LikesSetting, like.pageId);
        Tap("Unlock");
        Assert.True(Serialization.LoadCarOwnedData()[13].isCarOwned);
        Assert.False(garage.unlock.active);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheMultiplayerGarageFindsNoPlaceForABossCar()
    {
        World.Fresh();
        GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
        GarageGUI garage = Enter();
        // In multiplayer the boss car at garage index 12 maps to -1, while index 11 still maps to
        // 10.
        Assert.Equal(-1, garage.carInstantiator.MapGarageIndexInverse(12));
        Assert.Equal(10, garage.carInstantiator.MapGarageIndexInverse(11));
    }

    [Fact]
    public void BackToTheGarageWithAMessageShowsItsDialogUntilClosed()
    {
        World.Fresh();
        Enter();
        Input.SetKey(KeyCode.Escape, true);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu && !GameManager.Instance.IsLoading, 600));
        Input.SetKey(KeyCode.Escape, false);

        // A disconnect sends the player back to the garage with a message waiting.
        RaceControl.GoBackToGarageOnDisconnect();
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.Garage && !GameManager.Instance.IsLoading, 600));
        HostLoop.RunFrames(2);

        RoadWarriorDialog dialog = GameObject.Find("RoadWarriorDialog(Clone)").GetComponent<RoadWarriorDialog>();
        Assert.Equal(Localization.get(Messages.ConnectionFailure), dialog.title.Text);
        Tap("RoadWarriorDialog(Clone)/CloseButton");
        Assert.Null(GameObject.Find("RoadWarriorDialog(Clone)"));
        // Closing the dialog also clears the pending message, so it is shown only once.
        Assert.Null(GarageGUI.postRaceMessage);
    }
}
