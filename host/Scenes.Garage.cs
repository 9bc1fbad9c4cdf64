// The garage scene: the cars on show with their parts, paint and upgrades, the money bar, the
// saleswoman, the consumables, and the GO button that leads to the stage list with its boss.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Everything is wired under the Garage root and switched on once by SetActiveRecursively near
	/// the end, so the steps that hide parts of the screen must follow that call.
	/// </summary>
	public static void Garage()
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("HUDCamera").AddComponent<Camera>();

		// The garage's icon counts come from this instantiator: one weapon icon per weapon and one
		// wheel icon per wheel, ten with the shown wheel list.
		CarInstantiator carInstantiator = CarInstantiatorPrefab();

		GameObject garage = Inactive("Garage");
		GarageGUI gui = garage.AddComponent<GarageGUI>();
		garage.AddComponent<GarageAndroidHardButtons>();
		gui.carInstantiator = carInstantiator;
		// The engine sound list holds a single new, empty AudioClip.
		gui.engineSounds = new AudioClip[] { new AudioClip() };
		gui.alertDialog = Kept("Dialog", () => DialogPrefab(null));

		GameObject topList = Part(garage, "TopList");
		topList.AddComponent<UIPanel>();
		gui.topList = topList.AddComponent<UIScrollList>();
		gui.weaponIcons = new GameObject[carInstantiator.weapons.Length];
		for (int i = 0; i < gui.weaponIcons.Length; i++)
			gui.weaponIcons[i] = Kept("WeaponIcon" + i, () => GaragePartIcon("WeaponIcon"));
		gui.wheelIcons = new GameObject[carInstantiator.wheels.Length];
		for (int i = 0; i < gui.wheelIcons.Length; i++)
			gui.wheelIcons[i] = Kept("WheelIcon" + i, () => GaragePartIcon("WheelIcon"));
		gui.colorIcon = Kept("ColorIcon", () => GaragePartIcon("ColorIcon"));
		gui.accessoryIcon = Kept("AccessoryIcon", () => GaragePartIcon("AccessoryIcon"));
		gui.accessoryIconWithRed = Kept("AccessoryIconWithRed", () => GaragePartIcon("AccessoryIconWithRed"));
		gui.stripIcon = Kept("StripIcon", () => GaragePartIcon("StripIcon"));
		gui.stripIconWithRed = Kept("StripIconWithRed", () => GaragePartIcon("StripIconWithRed"));
		gui.decalIcon = Kept("DecalIcon", () => GaragePartIcon("DecalIcon"));
		gui.decalIconWithRed = Kept("DecalIconWithRed", () => GaragePartIcon("DecalIconWithRed"));
		gui.colorPicker = Kept("ColorPicker", GarageColorPickerPrefab).GetComponent<ColorPicker>();

		GameObject bottomList = Part(garage, "BottomList");
		gui.bottomList = bottomList.AddComponent<UIPanel>();
		// Four upgrade bars in this order, each a button with no handler, an Upgrades component
		// and a Progress of ten units; every unit holds Off at index 0 and On at index 1.
		string[] upgrades = { "Weapon", "Boost", "Armor", "Speed" };
		gui.upgradeBars = new GameObject[upgrades.Length];
		for (int i = 0; i < upgrades.Length; i++)
		{
			GameObject bar = Part(bottomList, upgrades[i]);
			GarageButton(bar, null, null);
			bar.AddComponent<Upgrades>();
			Progress progress = Part(bar, "UpgradeProgress").AddComponent<Progress>();
			progress.units = new ProgressBarUnit[10];
			for (int u = 0; u < 10; u++)
			{
				ProgressBarUnit unit = Part(progress.gameObject, "Unit" + u).AddComponent<ProgressBarUnit>();
				unit.units = new Transform[] { GarageSprite(unit.gameObject, "Off").transform, GarageSprite(unit.gameObject, "On").transform };
				progress.units[u] = unit;
			}
			gui.upgradeBars[i] = bar;
		}

		gui.leftArrow = Part(garage, "LeftArrow").AddComponent<UIPanel>();
		// The arrow buttons call onLeftArrow and onRightArrow on the GarageGUI.
		GarageButton(Part(gui.leftArrow.gameObject, "Button"), gui, "onLeftArrow");
		gui.rightArrow = Part(garage, "RightArrow").AddComponent<UIPanel>();
		GarageButton(Part(gui.rightArrow.gameObject, "Button"), gui, "onRightArrow");
		gui.descriptionLabel = Part(garage, "Description").AddComponent<UIPanelTab>();

		gui.unlock = Part(garage, "Unlock");
		GarageButton(gui.unlock, gui, "onUnlock");
		// The unlock price display reuses the button's own text as controltext and adds separate
		// MP and Plus texts.
		MPDisplayController price = gui.unlock.AddComponent<MPDisplayController>();
		price.controltext = gui.unlock.GetComponent<UIButton>().spriteText;
		price.mp = Part(gui.unlock, "MP").AddComponent<SpriteText>();
		price.plus = Part(gui.unlock, "Plus").AddComponent<SpriteText>();
		gui.prerequisite = Part(garage, "Prerequisite");
		gui.prerequisite.AddComponent<UIPanelTab>();
		// The like button points back to the GarageGUI and gets a page id, with the page URL built
		// from that id.
		GetLikeButton like = Part(garage, "GetLikeButton").AddComponent<GetLikeButton>();
		like.garageGUI = gui;
		like.pageId = "100000000000001";
		like.pageUrl = "http://facebook.example/pages/" + like.pageId;

		GameObject stagePanel = Part(garage, "StagePanel");
		stagePanel.AddComponent<UIPanel>();
		GameObject stageList = Part(stagePanel, "StageList");
		stageList.AddComponent<UIScrollList>();
		gui.goButton = Part(bottomList, "GoButton");
		// The progression is built before the GO button because the button, the boss button, the
		// boss manager and the stage picture all take it.
		GameProgression progression = GarageGameProgression(carInstantiator);
		GoButton go = gui.goButton.AddComponent<GoButton>();
		// GO's click calls onClick on its own GoButton; the Race and Bet buttons call onRace and
		// onBet on it.
		GarageButton(gui.goButton, go, "onClick");
		go.garageGUI = gui;
		go.gameProgression = progression;
		go.stageList = stageList.GetComponent<UIScrollList>();
		go.stagePanel = stagePanel.GetComponent<UIPanel>();
		go.tournamentPanel = Part(garage, "TournamentPanel").AddComponent<UIPanel>();
		// Bet is not created in this method but found by name under the tournament panel, so it
		// has to be there once RankPanel has run on that panel.
		go.rankStats = RankPanel(go.tournamentPanel.gameObject);
		GarageButton(Part(go.tournamentPanel.gameObject, "Race"), go, "onRace");
		GarageButton(go.tournamentPanel.transform.Find("Bet").gameObject, go, "onBet");
		GarageBossButton(stagePanel, progression);
		GarageBossManager(progression);
		StagePicture(Part(stagePanel, "LeaguePicture"), progression);

		GameObject statsBar = Part(garage, "PlayerStatsBar");
		GameObject moneyBar = Part(statsBar, "MoneyBar");
		// The money display holds the cash and MP texts, the top list, stage list and stats bar
		// transforms and the coin shop prefab; BuyCoins and BuyMP buttons call into it.
		Money money = Part(moneyBar, "Money").AddComponent<Money>();
		money.moneyValue = Part(money.gameObject, "Cash").AddComponent<SpriteText>();
		money.MPmoneyValue = Part(money.gameObject, "MP").AddComponent<SpriteText>();
		money.topList = topList.transform;
		money.stageList = stageList.transform;
		money.playerStatsBar = statsBar.transform;
		money.coinShop = Kept("CoinShop", GarageCoinShopPrefab);
		GarageButton(Part(moneyBar, "BuyCoins"), money, "BuyCoins");
		GarageButton(Part(moneyBar, "BuyMP"), money, "BuyMP");
		// Two MoneyLabel texts on the stage panel; only the second has isMp set.
		Part(stagePanel, "CashLabel").AddComponent<SpriteText>().gameObject.AddComponent<MoneyLabel>();
		Part(stagePanel, "MPLabel").AddComponent<SpriteText>().gameObject.AddComponent<MoneyLabel>().isMp = true;

		GameObject consumables = Part(stagePanel, "Consumables");
		// One button per ConsumableType value, named after the value; Boost costs 5 and every
		// other type 10.
		foreach (ConsumableType type in Enum.GetValues(typeof(ConsumableType)))
		{
			GameObject c = Part(consumables, type.ToString());
			GarageButton(c, null, null);
			Consumable consumable = c.AddComponent<Consumable>();
			consumable.type = type;
			consumable.consumableCost = type == ConsumableType.Boost ? 5 : 10;
		}

		// The saleswoman's offer panel has its text, its cost and Yes and No buttons wired to the
		// Woman.
		GameObject woman = Part(garage, "Woman");
		Woman w = woman.AddComponent<Woman>();
		w.panel = Part(woman, "Offer").AddComponent<UIPanel>();
		w.offerText = Part(w.panel.gameObject, "Text").AddComponent<SpriteText>();
		w.costText = Part(w.panel.gameObject, "Cost").AddComponent<SpriteText>();
		GarageButton(Part(w.panel.gameObject, "Yes"), w, "Yes");
		GarageButton(Part(w.panel.gameObject, "No"), w, "No");

		// The hiding steps below come after this call, which activates the whole tree and would
		// switch them back on.
		garage.SetActiveRecursively(true);
		// The bet labels are off until BetCost shows the one of the player's league.
		foreach (GameObject label in go.tournamentPanel.GetComponentInChildren<BetCost>().betLabels)
			label.active = false;
		// The stage panel comes in with GO; car selection does not show it.
		stagePanel.active = false;
	}

	// The story races are the bosses in the order they are met (three a gang, the gang's leader
	// last); the boss races use the boss's car.
	private static readonly string[] garageBosses = { "SubJacker1", "SubJacker2", "Jacker", "SubButcher1", "SubButcher2", "Escalade",
		"SubWraith1", "SubWraith2", "Wraith", "SubVindicator1", "SubVindicator2", "Cobra", "SubThunder1", "SubThunder2", "Tesla" };
	/// <summary>
	/// Car indices per gang of three races: race i uses garageBossCars[i / 3], so races 0–2 use car
	/// 12, 3–5 car 8 and 12–14 car 15.
	/// </summary>
	private static readonly int[] garageBossCars = { 12, 8, 9, 10, 15 };

	// The career: the story and random races and the tracks they run on.
	private static GameProgression GarageGameProgression(CarInstantiator carInstantiator)
	{
		GameProgression progression = Inactive("GameProgression").AddComponent<GameProgression>();
		progression.carInstantiator = carInstantiator;
		GameObject stageButton = Kept("StageButton", GarageStageButtonPrefab);
		// One TrackInfo per Track value below Track.Number, with name and scene taken from the
		// enum name; three tracks share a group, so tracks 0–2 are group 0 and 3–5 group 1.
		progression.tracks = new TrackInfo[(int)Track.Number];
		for (int i = 0; i < progression.tracks.Length; i++)
			progression.tracks[i] = new TrackInfo { name = ((Track)i).ToString(), sceneName = ((Track)i).ToString(), buttonPrefab = stageButton, groupNumber = i / 3 };
		progression.storyRaces = new RaceDefinition[garageBosses.Length];
		for (int i = 0; i < garageBosses.Length; i++)
		{
			// Each story race has three enemies and needs three won races; difficulty steps every
			// five races, so races 0–4 are 1, 5–9 are 2 and 10–14 are 3, and tracks repeat by i
			// modulo Track.Number.
			RaceDefinition race = GarageRace(garageBosses[i], 3, 1 + i / 5);
			race.racesWonRequired = 3;
			race.specialRule = SpecialRule.BossRace;
			race.levelIndex = i % (int)Track.Number;
			// Enemy 2, the last of the three, is the boss with a fixed config instead of a random
			// one; for race 4, SubButcher2, i / 3 = 1 picks car 8.
			race.enemies[2].isBoss = true;
			race.enemies[2].useRandomCarConfig = false;
			race.enemies[2].fixedConfig = new CarData();
			race.enemies[2].fixedConfig.carIndex = garageBossCars[i / 3];
			progression.storyRaces[i] = race;
		}
		// Five random races with four enemies and difficulties 1, 2, 3, 1, 2 from 1 + i % 3, then
		// an all-bosses race with five enemies at difficulty 3.
		progression.randomRaces = new RaceDefinition[5];
		for (int i = 0; i < progression.randomRaces.Length; i++)
			progression.randomRaces[i] = GarageRace("Race" + i, 4, 1 + i % 3);
		progression.allBossesRace = GarageRace("AllBosses", 5, 3);
		progression.gameObject.SetActiveRecursively(true);
		return progression;
	}

	private static GameObject GarageStageButtonPrefab()
	{
		GameObject stageButton = HostLoop.NewPrefab("StageButton");
		StageButton button = stageButton.AddComponent<StageButton>();
		GarageButton(stageButton, null, null);
		// GarageButton is used only for its control_text child: the UIButton it adds is removed at
		// once, and a UIListItem takes over, calling onClick on the StageButton and using that
		// text.
		UnityEngine.Object.DestroyImmediate(stageButton.GetComponent<UIButton>());
		UIListItem item = stageButton.AddComponent<UIListItem>();
		item.spriteText = stageButton.transform.Find("control_text").GetComponent<SpriteText>();
		item.scriptWithMethodToInvoke = button;
		item.methodToInvoke = "onClick";
		return stageButton;
	}

	// The league's boss (or the joker) until a race is chosen, then the stage with its track name
	// and rule.
	private static LeaguePicture StagePicture(GameObject go, GameProgression progression)
	{
		LeaguePicture league = go.AddComponent<LeaguePicture>();
		league.gameProgression = progression;
		league.stageName = Part(go, "StageName").AddComponent<SpriteText>();
		league.specialRule = Part(go, "SpecialRule").AddComponent<SpriteText>();
		league.raceParametersBackground = Part(go, "Background").AddComponent<MeshRenderer>();
		// The joker, five boss pictures and one picture per track are made as named renderer
		// children; no field here holds them.
		foreach (string picture in new string[] { "Joker", "Boss1", "Boss2", "Boss3", "Boss4", "Boss5" })
			Part(go, picture).AddComponent<MeshRenderer>();
		for (int i = 0; i < (int)Track.Number; i++)
			Part(go, "Stage" + i).AddComponent<MeshRenderer>();
		return league;
	}

	private static RaceDefinition GarageRace(string name, int enemies, int difficulty)
	{
		RaceDefinition race = new RaceDefinition();
		race.name = name;
		race.difficultyLevel = difficulty;
		race.enemies = new EnemyCarConfig[enemies];
		for (int i = 0; i < enemies; i++)
			race.enemies[i] = new EnemyCarConfig { name = "Enemy" + i, startingAIProfile = new DriverProfile(), randomConfigPerformanceOffset = 10 * (i - 1) };
		return race;
	}

	// The boss button on the stage list, with the picture of each boss and the wins still needed.
	private static void GarageBossButton(GameObject stagePanel, GameProgression progression)
	{
		GameObject panel = Part(stagePanel, "BossPanel");
		panel.AddComponent<UIPanel>();
		GameObject bossButton = Part(panel, "BossButton");
		BossUIManager boss = bossButton.AddComponent<BossUIManager>();
		boss.gameProgression = progression;
		boss.allBoss = Part(bossButton, "AllBoss");
		boss.botao = Part(bossButton, "Button");
		GarageButton(boss.botao, null, null);
		boss.bossNameText = Part(bossButton, "BossName").AddComponent<SpriteText>();
		// Fifteen pictures, three per gang in the story order of garageBosses, under their own
		// lower-case names.
		string[] pictures = { "subJacker1", "subJacker2", "jacker", "subButcher1", "subButcher2", "butcher", "subWraith1", "subWraith2", "wraith",
			"subVindicator1", "subVindicator2", "vindicator", "subTesla1", "subTesla2", "tesla" };
		foreach (string picture in pictures)
		{
			PackedSprite sprite = GarageSprite(boss.allBoss, picture);
			sprite.gameObject.AddComponent<Animation>();
			// Each name has to match a public field of BossUIManager: GetField returns null for an
			// unknown name, and SetValue on that null throws NullReferenceException.
			typeof(BossUIManager).GetField(picture).SetValue(boss, sprite);
		}
		// The wins-left text uses the same progression and the same Button object as the boss
		// button, plus a Noise child.
		BossCountDownTextGUI countDown = Part(bossButton, "WinsLeft").AddComponent<BossCountDownTextGUI>();
		countDown.gameObject.AddComponent<SpriteText>();
		countDown.gp = progression;
		countDown.raceNowBtn = boss.botao;
		countDown.ruido = Part(bossButton, "Noise");
	}

	// The boss manager with one popup per boss and the last one for the end of the gangs.
	private static void GarageBossManager(GameProgression progression)
	{
		GameObject go = Inactive("BossManager");
		BossManager manager = go.AddComponent<BossManager>();
		manager.gameProgression = progression;
		manager.bossPopupGUI = new System.Collections.Generic.List<BossPopupGUI>();
		// The loop runs one past the last boss: indices 0–14 build the boss popups in story order
		// and index 15 builds AllGangs, sixteen in all.
		for (int i = 0; i <= garageBosses.Length; i++)
			manager.bossPopupGUI.Add(Kept("BossPopup" + i, () => GarageBossPopupPrefab(i < garageBosses.Length ? garageBosses[i] : "AllGangs")));
		go.SetActiveRecursively(true);
	}

	private static BossPopupGUI GarageBossPopupPrefab(string name)
	{
		GameObject prefab = HostLoop.NewPrefab("BossPopup" + name);
		BossPopupGUI popup = prefab.AddComponent<BossPopupGUI>();
		popup._currentGang = Child(prefab, "CurrentGang");
		popup._defeatedGang = Child(prefab, "DefeatedGang");
		popup._hideBossAnimation = new Animation[3];
		popup._noiseEffects = new GameObject[3];
		popup._stamp = new GameObject[3];
		popup._currentBossPortrait = new BossPopupGUI.Portrait[3];
		popup._defeatedBossPortrait = new BossPopupGUI.Portrait[3];
		GameObject portrait = HostLoop.NewPrefab("Portrait");
		portrait.AddComponent<MeshRenderer>();
		// Three slots per gang; all six Portrait entries, current and defeated, share one portrait
		// prefab and are anchored on Boss0 to Boss2 under their gang.
		for (int i = 0; i < 3; i++)
		{
			GameObject boss = Child(popup._currentGang, "Boss" + i);
			popup._hideBossAnimation[i] = boss.AddComponent<Animation>();
			popup._noiseEffects[i] = Child(boss, "Noise");
			popup._stamp[i] = Child(boss, "Stamp");
			popup._currentBossPortrait[i] = new BossPopupGUI.Portrait { _anchor = boss.transform, _prefab = portrait };
			popup._defeatedBossPortrait[i] = new BossPopupGUI.Portrait { _anchor = Child(popup._defeatedGang, "Boss" + i).transform, _prefab = portrait };
		}
		popup._blackAndWhiteShader = new Shader { name = "BlackAndWhite" };
		popup._gangName = Child(popup._currentGang, "GangName").AddComponent<SpriteText>();
		popup._bossName = Child(popup._currentGang, "BossName").AddComponent<SpriteText>();
		popup._introText = Child(popup._currentGang, "IntroText").AddComponent<SpriteText>();
		popup._mainText = Child(popup._currentGang, "MainText").AddComponent<SpriteText>();
		popup._mainText.gameObject.AddComponent<MeshRenderer>();
		// The main text's fade runs along an ease-in-out curve from 0 to 1 over a time of 0 to 1.
		popup._mainText.gameObject.AddComponent<FontFade>()._fadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		popup._defeatedGangName = Child(popup._defeatedGang, "GangName").AddComponent<SpriteText>();
		popup._tapToContinue = Child(prefab, "TapToContinue").AddComponent<SpriteText>();
		// The two close buttons get no handler here.
		popup._currentGangClose = GarageButton(Child(popup._currentGang, "Close"), null, null);
		popup._defeatedGangClose = GarageButton(Child(popup._defeatedGang, "Close"), null, null);
		return popup;
	}

	// A part button of the garage's top list: its price text and the square shown when in use.
	private static GameObject GaragePartIcon(string name)
	{
		GameObject icon = HostLoop.NewPrefab(name);
		// Clicking the list item calls onClick on the icon's PartButton, whose selected sprite is
		// the Selected child.
		UIListItem item = icon.AddComponent<UIListItem>();
		item.spriteText = Child(icon, "control_text").AddComponent<SpriteText>();
		PartButton part = icon.AddComponent<PartButton>();
		part.selected = GarageSprite(icon, "Selected");
		item.scriptWithMethodToInvoke = part;
		item.methodToInvoke = "onClick";
		return icon;
	}

	private static GameObject GarageColorPickerPrefab()
	{
		GameObject picker = HostLoop.NewPrefab("ColorPicker");
		ColorPicker cp = picker.AddComponent<ColorPicker>();
		// The hue scale is a strip below the saturation/value square.
		cp.hueScale = GarageSprite(picker, "H");
		cp.hueScale.transform.localPosition = new Vector3(0, -0.75f, 0);
		cp.hueScale.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.25f, 1);
		cp.hueSelector = GarageSprite(picker, "HueSelector");
		GarageSprite(cp.hueSelector.gameObject, "Color");
		cp.colorScale = GarageSprite(picker, "SV");
		cp.colorScale.gameObject.AddComponent<BoxCollider>();
		cp.svSelector = GarageSprite(cp.colorScale.gameObject, "SVSelector");
		GarageSprite(cp.svSelector.gameObject, "Color");
		// The hue scale's image runs through the hues from left to right.
		cp.HueTexture = new Texture2D(64, 1);
		for (int x = 0; x < cp.HueTexture.width; x++)
		{
			// x maps to h in 0..6 and each channel is a clamped triangle of h: x = 0 gives (1, 0,
			// 0), red; x = 16 gives h = 1.5 and (0.5, 1, 0); x = 32 gives h = 3 and (0, 1, 1).
			float h = 6f * x / cp.HueTexture.width;
			cp.HueTexture.SetPixel(x, 0, new Color(Mathf.Clamp01(Mathf.Abs(h - 3) - 1), Mathf.Clamp01(2 - Mathf.Abs(h - 2)), Mathf.Clamp01(2 - Mathf.Abs(h - 4))));
		}
		return picker;
	}

	// The coin shop over the garage: a panel per CoinShopState (free MP, buy MP, MP to cash, more
	// games) with the shop's items, the tab control that brings each panel in, and the close button.
	private static GameObject GarageCoinShopPrefab()
	{
		GameObject shop = HostLoop.NewPrefab("CoinShop");
		CoinShopManager manager = shop.AddComponent<CoinShopManager>();
		string[] tabs = { "FreeMP", "BuyMP", "MPtoCash", "MoreGames" };
		manager.panels = new UIPanel[tabs.Length];
		GameObject tabControls = Child(shop, "Tabs");
		// Panels are indexed in tab order, 0 FreeMP, 1 BuyMP, 2 MPtoCash, 3 MoreGames, and each
		// tab control gets the panel of its index.
		for (int i = 0; i < tabs.Length; i++)
		{
			manager.panels[i] = Child(shop, tabs[i]).AddComponent<UIPanel>();
			Child(tabControls, tabs[i]).AddComponent<UIPanelTab>().panel = manager.panels[i];
		}

		FreeStuffButtons free = manager.panels[0].gameObject.AddComponent<FreeStuffButtons>();
		// The three free buttons call AddFree, AddFreeFlurry and AddVideos on FreeStuffButtons;
		// the videos button's own text also serves as WatchVideosText.
		free.tapjoyButton = GarageButton(Child(free.gameObject, "Tapjoy"), free, "AddFree").gameObject;
		free.flurryButton = GarageButton(Child(free.gameObject, "Flurry"), free, "AddFreeFlurry").gameObject;
		free.videosButton = GarageButton(Child(free.gameObject, "Videos"), free, "AddVideos").gameObject;
		GarageSprite(free.videosButton, "Icon");
		free.WatchVideosText = free.videosButton.GetComponent<UIButton>().spriteText;
		free.videoDialogPrefab = GarageVideoDialogPrefab();

		// One purchase popup is shared by every shop item.
		Popup popup = GaragePopupPrefab();
		AddCoins first = null;
		// With N MP packages the loop makes N + 2 items: MP1 to MPN on BuyMP with index 0 to N −
		// 1, then PREMIUM_PACK on BuyMP and DOUBLE_CASH on MPtoCash, both with index 0. With N =
		// 5, i = 5 is the premium pack and i = 6 the double cash.
		for (int i = 0; i < Money.inappMpPackage.Length + 2; i++)
		{
			bool mp = i < Money.inappMpPackage.Length;
			InappType type = mp ? InappType.MP : i == Money.inappMpPackage.Length ? InappType.PREMIUM_PACK : InappType.DOUBLE_CASH;
			GameObject tab = manager.panels[type == InappType.DOUBLE_CASH ? 2 : 1].gameObject;
			GameObject item = Child(tab, mp ? "MP" + (i + 1) : type.ToString());
			AddCoins coins = item.AddComponent<AddCoins>();
			coins.inappType = type;
			coins.index = mp ? i : 0;
			coins.popupPrefab = popup;
			coins.coinShopManager = manager;
			Child(item, "bonus").AddComponent<SpriteText>();
			Child(item, "cost").AddComponent<SpriteText>();
			Child(item, "loadingcost");
			GarageButton(Child(item, "Buy"), coins, "BuyInapp");
			if (first == null)
				first = coins;
		}
		// Close calls Close on the first item made: MP1, or PREMIUM_PACK when there are no MP
		// packages.
		GarageButton(Child(shop, "Close"), first, "Close");
		return shop;
	}

	// The "checking" popup of a purchase, with its OK and cancel buttons.
	private static Popup GaragePopupPrefab()
	{
		GameObject prefab = HostLoop.NewPrefab("Popup");
		Popup popup = prefab.AddComponent<Popup>();
		popup.text = Child(prefab, "Text").AddComponent<SpriteText>();
		// OK and Cancel call OnOK and OnCancel on the popup.
		popup.buttonOK = GarageButton(Child(prefab, "OK"), popup, "OnOK");
		popup.buttonCancel = GarageButton(Child(prefab, "Cancel"), popup, "OnCancel");
		return popup;
	}

	// The free video offer: its texts, the play button and the close button.
	private static VideoDialog GarageVideoDialogPrefab()
	{
		GameObject prefab = HostLoop.NewPrefab("VideoDialog");
		VideoDialog dialog = prefab.AddComponent<VideoDialog>();
		GameObject texts = Child(prefab, "Texts");
		dialog.textsTransform = texts.transform;
		dialog.text = Child(texts, "Text").AddComponent<SpriteText>();
		dialog.text2 = Child(texts, "Text2").AddComponent<SpriteText>();
		dialog.text2Shadow = Child(texts, "Text2Shadow").AddComponent<SpriteText>();
		// Play is kept as the dialog's playButton; Close calls OnClose.
		dialog.playButton = GarageButton(Child(prefab, "Play"), dialog, "OnPlay").gameObject;
		GarageButton(Child(prefab, "Close"), dialog, "OnClose");
		return dialog;
	}

	/// <summary>
	/// Adds a UIButton whose text is a new control_text child; a null script and method, as for the
	/// upgrade bars and consumables, leave the click with no handler set here.
	/// </summary>
	private static UIButton GarageButton(GameObject go, MonoBehaviour script, string method)
	{
		UIButton button = go.AddComponent<UIButton>();
		button.spriteText = Child(go, "control_text").AddComponent<SpriteText>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	/// <summary>
	/// A named child with a MeshRenderer and a PackedSprite; every garage picture and icon state is
	/// built this way.
	/// </summary>
	private static PackedSprite GarageSprite(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<PackedSprite>();
	}
}
