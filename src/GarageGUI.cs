/*
 * Runs the garage screen, where the player browses, customizes and buys cars. On Start it builds
 * one physics-driven car per inventory entry, a pool of part buttons, and restores the last
 * selected car from saved preferences. Each car switch drops the new car in from above the camera,
 * drives or snaps the previous one aside, then refreshes the part list, upgrade bars, cosmetics,
 * prices and buy button in that order. Two indices are kept apart: currentCarPos is a position in
 * garage order, while inventory.currentCar is the car index that carList and the inventory use,
 * converted through carInstantiator.MapGarageIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class GarageGUI : MonoBehaviour
{
	/// <summary>
	/// The pool below is sized to the sum of these maxima (36 slots), and both InstantiateTopList
	/// and GenerateTopList walk it in the order weapons, wheels, color, accessories, strips,
	/// decals, so the categories start at offsets 0, 6, 16, 17, 24 and 30.
	/// </summary>
	private const int maxAccessoryCount = 7;
	private const int maxColorCount = 1;
	private const int maxDecalCount = 6;
	private const int maxStripCount = 6;
	private const int maxWeaponCount = 6;
	private const int maxWheelCount = 10;

	/// <summary>
	/// Holds "title|body"; Start splits it on '|' into the dialog's title and text and clears it
	/// once the dialog closes. Being static, it survives the scene change made by
	/// GoBackToGarageWithMessage.
	/// </summary>
	public static string postRaceMessage = null;

	[HideInInspector] public Money money;
	public GarageState garageState;
	public Transform[] carList;
	public int currentCarPos;
	public Inventory inventory;
	public GameObject leagueInfoScreen;
	
	public RoadWarriorDialog alertDialog;

	private GameObject mainCamera;

	/// <summary>
	/// While true, arrow presses play no engine sound and Update does not pin the car's x position;
	/// goToCarPos sets it on every switch.
	/// </summary>
	public bool falling = true;
	/// <summary>
	/// Degrees per second about z for the wheel meshes; Update divides it by each wheel's x scale.
	/// </summary>
	private Vector3 rotationSpeed;

	public CarInstantiator carInstantiator;
	public GameObject[] upgradeBars;
	public GameObject decalIcon;
	public GameObject stripIcon;
	public GameObject accessoryIcon;
	public GameObject decalIconWithRed;
	public GameObject stripIconWithRed;
	public GameObject accessoryIconWithRed;
	public GameObject colorIcon;
	public GameObject[] weaponIcons;
	public GameObject[] wheelIcons;
	public GameObject unlock;
	public GameObject prerequisite;
	/// <summary>
	/// Cached by goToCarPos from the current car, then read by SetLockStatus, onUnlock and
	/// OnUnlockMoneyChange.
	/// </summary>
	private int currentCarCost;
	private int currentCarCostMP;

	public GameObject goButton;
	public UIScrollList topList;
	public UIPanel bottomList;
	public AccountConflictScreenController _accountScreenConflictController;
	/// <summary>
	/// Filled once by InstantiateTopList; GenerateTopList re-adds a per-car subset of these items
	/// without creating new ones.
	/// </summary>
	UIListItem[] topListPool = new UIListItem[maxWeaponCount + maxWheelCount + maxColorCount + maxAccessoryCount + maxStripCount + maxDecalCount];

	public AudioClip[] engineSounds;
	public Popup inappPopupPrefab;
	public ColorPicker colorPicker;

	public UIPanel rightArrow;
	public UIPanel leftArrow;
	public UIPanelTab descriptionLabel;
	/// <summary>
	/// Seconds left for the description label; ShowDescription sets it to 1.5 and Update shrinks
	/// the label during the last 0.5.
	/// </summary>
	private float descriptionTime;

	/// <summary>
	/// Returns the car's description in upper case; when it is empty, falls back to the name of the
	/// car's fullCar object with its last four characters removed, which that name must have for
	/// Substring to succeed.
	/// </summary>
	public string GetDescription(int carIndex)
	{
		string s = carInstantiator.GetCar(carIndex).description.ToUpper();
		if (s == string.Empty) {
			string temp = carInstantiator.GetCar(carIndex).fullCar.name;
			s = temp.Substring(0, temp.Length-4);
		}
		return s; 
	}

	void Awake()
	{
		// Done in Awake so the inventory exists before Start instantiates cars from it.
		inventory = Inventory.GetInstance(carInstantiator);
	}

	private static bool isExiting = false;

	/// <summary>
	/// A coroutine so it can wait for the post-race dialog to close before clearing the message.
	/// </summary>
	IEnumerator Start()
	{
		// Reset on every garage entry so GoBackToGarageWithMessage works again later.
		isExiting = false;
		money = Money.Instance;
		garageState = GarageState.CarSelection;
		Woman.Instance.Hide();

		rotationSpeed = new Vector3(0, 0, -90);
		// Zero scale hides the label until ShowDescription sets it to full size.
		descriptionLabel.transform.localScale = new Vector3(0, 0, 0);

		mainCamera = GameObject.Find("Main Camera");

		// The pool must exist before any car selection below, because selection calls ShowTopList,
		// which reads topListPool.
		InstantiateAllCars();
		InstantiateTopList();
		UnlockDefeatedBosses();

		// Keeps a stale saved position in range, e.g. a stored 12 with 10 garage cars becomes 9.
		currentCarPos = Mathf.Clamp(ValteRixPlayerPrefs.GetInt("CurrentCar"), 0, carInstantiator.garageCarCount - 1);

		inventory.currentCar = carInstantiator.MapGarageIndex(currentCarPos);
		inventory.usedWeaponIndex = ValteRixPlayerPrefs.GetInt("CurrentWeapon");
		// Weapon levels are saved per weapon under "WeaponLevel" followed by the weapon index.
		inventory.usedWeaponLevel = ValteRixPlayerPrefs.GetInt("WeaponLevel" + inventory.usedWeaponIndex); 
		// A premium pack paid while no garage was open is applied now that the money bar and upgrades are up.
		inventory.CheckPremiumPack();

		Input.multiTouchEnabled = false;

		if (!inventory.IsCarOwned(0))
		{
		}

		if (GlobalVars.suggestion.Contains(" ") && GlobalVars.suggestion.StartsWith("Car"))
		{
			// For a suggestion such as "Car 7", Substring(4) drops the first four characters, 7 is
			// parsed as a car index, mapped to its garage position and selected; clearing it keeps
			// the jump to one garage visit. Otherwise updateCar(0) reselects the current position
			// through the same refresh.
			int partId = int.Parse(GlobalVars.suggestion.Substring(4));
			int partIndex = carInstantiator.MapGarageIndexInverse(partId);
			goToCarPos(partIndex);
			GlobalVars.suggestion = string.Empty;
		}
		else
		{
			updateCar(0);
		}

		// Recomputed on each garage entry; FlurryLogCarBought buckets this total.
		GlobalVars.totalMoneySpentInCents = Money.CalculateTotalMoneySpentInCents();

		// The flag is cleared only after the car selection above, so ShowDescription stays
		// suppressed on this entry when going straight to stage select.
		if (GlobalVars.goToStageSelect)
		{
			goButton.GetComponent<GoButton>().GoToSecondState(false);
			GlobalVars.goToStageSelect = false;
		}
		else
			GarageVoice.PlayChooseCar();
		
		if (postRaceMessage != null)
		{
			string[] s = postRaceMessage.Split('|');
			RoadWarriorDialog rwd = alertDialog.CreateInstance(s[0], s[1], false, RoadWarriorDialogImage.Vanessa);
			// Unity's null comparison turns true once the dialog object is destroyed, so this
			// waits frame by frame until the player closes it.
			while (rwd != null)
			yield return null;
			postRaceMessage = null;
		}
	}
	
	/// <summary>
	/// Builds carList indexed by car index, fitting each car with the used weapon and its saved
	/// wheel type.
	/// </summary>
	void InstantiateAllCars()
	{
		int max = inventory.GetCarCount();
		carList = new Transform[max];
		for(int q=0;q<max;q++)
		{
			CarData cd = inventory.GetUsedParts(q);
			carList[q] = carInstantiator.InstantiateGarageCar(cd);
						
			InstantiateWeapon(q, inventory.usedWeaponIndex);
			InstantiateWheel(q, cd.wheelIndex);
		}
		
		carList[currentCarPos].rigidbody.isKinematic = false;
	}
	
	/// <summary>
	/// The engine sound plays only after the current car has landed; the same applies to the right
	/// arrow.
	/// </summary>
	void onLeftArrow()
	{
		if (!falling)
			AudioSource.PlayClipAtPoint(engineSounds[Random.Range(0, engineSounds.Length)], Vector3.zero);
		updateCar(-1);
	}

	void onRightArrow()
	{
		if (!falling)
			AudioSource.PlayClipAtPoint(engineSounds[Random.Range(0, engineSounds.Length)], Vector3.zero);
		updateCar(1);
	}
	
	public void updateCar(int delta)
	{
		// Adding garageCarCount before the modulo keeps the result non-negative: with 10 cars,
		// position 0 and delta -1 give (0 - 1 + 10) % 10 = 9, and position 9 with delta 1 gives 0.
		int newCarPos = (currentCarPos + delta + carInstantiator.garageCarCount) % carInstantiator.garageCarCount;
		goToCarPos(newCarPos);
	}

	public void goToCarPos(int newCarPos)
	{
		if (newCarPos < 0)
		{
			Debug.LogError("Trying to access a car that does not exist.");
		}
		// Converts the garage position into the car index used by carList and the inventory.
		int newCarIndex = carInstantiator.MapGarageIndex(newCarPos);

		GarageVoice.PlayCarName(newCarIndex);

		ValteRixPlayerPrefs.SetInt("CurrentCar", newCarPos);
	
		// inventory.currentCar still names the outgoing car here: if it is still falling it is
		// snapped to x -4.7, otherwise it is driven away with full throttle.
		if (falling)
			carList[inventory.currentCar].position = new Vector3(-4.7f,
  		                                                       carList[inventory.currentCar].position.y,
  		                                                       carList[inventory.currentCar].position.z);
		else
			carList[inventory.currentCar].GetComponent<CarInput>().accelerate = 1;

		// The incoming car gets physics, is placed 5 units above the camera at z 10 with all
		// motion zeroed and reverse throttle, and falls into view.
		carList[newCarIndex].rigidbody.isKinematic = false;

		Vector3 tempPos = mainCamera.transform.position;
		tempPos.y += 5;
		tempPos.z = 10;
		carList[newCarIndex].transform.position = tempPos;
		carList[newCarIndex].rigidbody.velocity = Vector3.zero;
		carList[newCarIndex].GetComponent<CarInput>().accelerate = -1;
		carList[newCarIndex].rigidbody.angularVelocity = Vector3.zero;
		falling = true;

		// Both indices must be updated before the calls below, which all read
		// inventory.currentCar.
		currentCarPos = newCarPos;
		inventory.currentCar = carInstantiator.MapGarageIndex(currentCarPos);

		ShowTopList();

		for(int q=0;q<upgradeBars.Length;q++)
			upgradeBars[q].GetComponent<Upgrades>().LoadUpgradesFromUsedData();

		ApplyFromUsedPartsToCarTransform();

		// Prices are cached before SetLockStatus, which passes them to the unlock panel.
		currentCarCost = carInstantiator.GetCar(inventory.currentCar).cashPrice;
		currentCarCostMP = carInstantiator.GetCar(inventory.currentCar).mpPrice;

		SetLockStatus();
		money.UpdateMoney(0);
		money.UpdateMPMoney(0);

		ShowDescription(GetDescription(inventory.currentCar));
	}
	
	/// <summary>
	/// Takes a car index rather than a garage position and converts it first.
	/// </summary>
	public void goToCar(int car)
	{
		goToCarPos(carInstantiator.MapGarageIndexInverse(car));
	}
	
	public void ShowTopList()
	{
		// Boss cars cannot be customized, so the part list is dismissed; other cars bring it in
		// and rebuild it for the new car's slot counts.
		if (carInstantiator.IsCarBoss(inventory.currentCar))
			topList.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		else
		{
			topList.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			GenerateTopList();
		}
	}

	public void ShowDescription(string text)
	{
		// Descriptions show only while browsing cars and not when the garage opens straight into
		// stage select.
		if (garageState != GarageState.CarSelection || GlobalVars.goToStageSelect) 
			return;

		descriptionLabel.Text = text;
		descriptionTime = 1.5f;
		descriptionLabel.transform.localScale = new Vector3(1, 1, 1);
	}

	/// <summary>
	/// Replaces every wheel graphic under "Wheels" with copies of the chosen wheel prefab, keeping
	/// each old wheel's local position and scale; boss cars are left alone.
	/// </summary>
	public void InstantiateWheel(int carIndex, int wheelIndex)
	{
		if(carInstantiator.IsCarBoss(carIndex))
			return;

		Transform wheels = carList[carIndex].FindChild("Wheels");
		int max = wheels.childCount;
		Vector3[] tr = new Vector3[max];
		Vector3[] scale = new Vector3[max];

		for(int q=0;q<max;q++)
		{
			// DestroyImmediate removes the child at once, so index 0 holds the next remaining
			// wheel on each pass.
			Transform w = wheels.GetChild(0);
			tr[q] = w.localPosition;
			scale[q] = w.localScale;
			DestroyImmediate(w.gameObject);
		}

		for(int q=0;q<max;q++)
		{
			GameObject wheel = (GameObject)Instantiate(carInstantiator.wheels[wheelIndex].gameObject);
			wheel.name += wheelIndex;

			wheel.transform.parent = wheels;
			wheel.transform.localPosition = tr[q];
			wheel.transform.localRotation = Quaternion.identity;
			wheel.transform.localScale = scale[q];

			// The new graphics are wired into the setup component's wheels and, up to its own
			// wheel count, into the control component's wheels.
			carList[carIndex].GetComponent<CarSetupNoTorque>().wheels[q].wheelGraphic = wheel.transform;
			if(q < carList[carIndex].GetComponent<CarControlNoTorque>().wheels.Length)
				carList[carIndex].GetComponent<CarControlNoTorque>().wheels[q].wheelGraphic = wheel.transform;
		}
		
		Transform carGraphics = carList[carIndex].FindChild("BodyGraphics");
		CarMovablePart[] movablePart = carGraphics.GetComponentsInChildren<CarMovablePart>();
		if (movablePart != null && movablePart.Length > 0)
		{
			// Movable body parts are aimed at the first new wheel so they follow the replaced
			// graphics.
			foreach (CarMovablePart doMove in movablePart)
				doMove.targetLookAt = carList[carIndex].GetComponent<CarSetupNoTorque>().wheels[0].wheelGraphic;
		}
		
		carList[carIndex].GetComponent<CarControlNoTorque>().CheckRotatingParts();
	}
	
	/// <summary>
	/// Swaps the weapon under the car's "Weapon" child for a new copy of the chosen weapon,
	/// removing at most one existing child; boss cars are left alone.
	/// </summary>
	public void InstantiateWeapon(int carIndex, int weaponIndex)
	{
        if(carInstantiator.IsCarBoss(carIndex))
			return;

		WeaponFire weapon = (WeaponFire)Instantiate(carInstantiator.weapons[weaponIndex].weapon);
         weapon.name += weaponIndex;
        
        
		Transform weaponGO = carList[carIndex].FindChild("Weapon");
		if(weaponGO.childCount > 0)
		{
			DestroyImmediate(weaponGO.GetChild(0).gameObject);
		}

		weapon.transform.parent = weaponGO;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
		// Negative x scale mirrors the weapon model.
		weapon.transform.localScale = new Vector3(-1, 1, 1);
		
	}
	
	/// <summary>
	/// Applies the current car's saved accessories, color, decal, strip, weapon and wheels to its
	/// scene object.
	/// </summary>
	public void ApplyFromUsedPartsToCarTransform()
	{
		Transform car = carList[inventory.currentCar];
		CarData cd = inventory.GetCurrentCarUsedParts();
		
		car.FindChild("Accessories").GetComponent<CarUseMask>().SetMask(cd.accessoriesMask);
		
		Transform body = car.FindChild("BodyGraphics").FindChild("Front");
		if (body != null)
		{
			CarInstantiatorData cInst = carInstantiator.GetCar(inventory.currentCar);
			// Black counts as no color chosen, so the car's initial color is used instead; boss
			// cars keep their sprite color either way.
			if (cd.color == Color.black) {
				if (cInst.type != CarType.BOSS)
				{
					Color c = ColorPicker.ConstrainColorIfWrong(cInst.initialColor);
					body.GetComponent<PackedSprite>().SetColor(c);
				}
			}
			else
			{
				if (cInst.type != CarType.BOSS)
				{
					Color c = ColorPicker.ConstrainColorIfWrong(cd.color);
					body.GetComponent<PackedSprite>().SetColor(c);
				}
			}
		}
									
		car.FindChild("Decals").GetComponent<CarUseOne>().SetIndex(cd.decalIndex);
		car.FindChild("Strips").GetComponent<CarUseOne>().SetIndex(cd.stripIndex);

		InstantiateWeapon(inventory.currentCar, inventory.usedWeaponIndex);
		InstantiateWheel(inventory.currentCar, cd.wheelIndex);
	}

	public void ApplyFromUsedPartsToButtonSelection()
	{
		// Passing true includes inactive buttons, so pooled items not in the list are refreshed as
		// well.
		PartButton[] list = topList.transform.GetComponentsInChildren<PartButton>(true);
		foreach(PartButton pb in list)
		{
			pb.SetSquareIfUsed();
			pb.CheckCost();
			pb.OnMoneyChange();
		}
	}

	/// <summary>
	/// Marks every part the current car uses as owned: accessories are OR-ed in, and the decal,
	/// strip, weapon and wheel bits are set. Weapon and wheel ownership is inventory-wide, the rest
	/// is per car.
	/// </summary>
	public void SetAllUsedAsOwned()
	{
		CarOwnedData cod = inventory.GetCurrentCarOwnedParts();
		CarData cd = inventory.GetCurrentCarUsedParts();

		cod.accessoriesMask |= cd.accessoriesMask;
		CarOwnedData.setMaskIndex(ref cod.decalsMask, cd.decalIndex, true);
		CarOwnedData.setMaskIndex(ref cod.stripsMask, cd.stripIndex, true);
		CarOwnedData.setMaskIndex(ref inventory.ownedWeapons, inventory.usedWeaponIndex, true);
		CarOwnedData.setMaskIndex(ref inventory.ownedWheels, cd.wheelIndex, true);
 	}

	void Update()
	{
		Transform wheels = carList[inventory.currentCar].FindChild("Wheels");
		
		foreach(Transform w in wheels)
		{
			Transform wR = w.FindChild("Wheel");
			// Dividing by the wheel's x scale spins larger wheels more slowly, e.g. scale 2 turns
			// at 45 degrees per second.
			wR.Rotate(Time.deltaTime * rotationSpeed / w.localScale.x);
		}

		// Once landed, the car is held at x -16 unless DismissCar is driving it away.
		if (falling == false)
		{
			Vector3 p = carList[inventory.currentCar].position;
			if (dismissingCar == false) 
				carList[inventory.currentCar].position = new Vector3(-16.0f, p.y, p.z);

		}

		// The label stays full size until 0.5 seconds remain, then scales by sin(t·π): 1 at 0.5,
		// about 0.71 at 0.25 and 0 at 0.
		if (descriptionTime > 0)
		{
			descriptionTime = Mathf.Max(descriptionTime - Time.deltaTime, 0);
			if (descriptionTime < 0.5f)
				descriptionLabel.gameObject.transform.localScale = Mathf.Sin(descriptionTime * Mathf.PI) * Vector3.one;
		}
	}
	
	/// <summary>
	/// Adds all weapon and wheel items, the color item, and as many accessory, strip and decal
	/// items as the car has children of each; those child counts must not exceed the maxima, or
	/// items from the next category are added.
	/// </summary>
	void GenerateTopList()
	{
		topList.ClearList(false);

		Transform car = carList[inventory.currentCar];
		int wheelCount = maxWheelCount;
		int accessoryCount = car.FindChild("Accessories").childCount;
		int stripCount = car.FindChild("Strips").childCount;
		int decalCount = car.FindChild("Decals").childCount;
		int i = 0;

		for (int q = 0; q < maxWeaponCount; q++)
			topList.AddItem(topListPool[i + q]);
		i += maxWeaponCount;

		for (int q = 0; q < wheelCount; q++)
			topList.AddItem(topListPool[i + q]);
		i += maxWheelCount;

		topList.AddItem(topListPool[i]);
		i += maxColorCount;

		for (int q = 0; q < accessoryCount; q++)
			topList.AddItem(topListPool[i + q]);
		i += maxAccessoryCount;

		for (int q = 0; q < stripCount; q++)
			topList.AddItem(topListPool[i + q]);
		i += maxStripCount;

		for (int q = 0; q < decalCount; q++)
			topList.AddItem(topListPool[i + q]);

		ApplyFromUsedPartsToButtonSelection();
	}

	void InstantiateTopList()
	{
		// Pool items are parented under a separate object next to the list, outside it until
		// GenerateTopList adds them.
		Transform t = new GameObject("TopListPool").transform;
		t.parent = topList.transform.parent;

		int i = 0;
		for (int q = 0; q < weaponIcons.Length; q++)
		{
			GameObject g = (GameObject)Instantiate(weaponIcons[q]);
			g.name = "Weapon " + q;
			g.transform.parent = t;
		    topListPool[i++] = g.GetComponent<UIListItem>();
		}

		for (int q = 0; q < wheelIcons.Length; q++, i++)
		{
			GameObject g = (GameObject)Instantiate(wheelIcons[q]);
			g.name = "Wheel " + q;
			g.transform.parent = t;
			topListPool[i] = g.GetComponent<UIListItem>();
		}

		// instantiate the color selection item
		GameObject colorPickerItem = (GameObject)Instantiate(colorIcon);
		colorPickerItem.name = "Color 0";
		colorPickerItem.transform.parent = t;
		topListPool[i++] = colorPickerItem.GetComponent<UIListItem>();

		for (int q = 0; q < maxAccessoryCount; q++, i++)
		{
			// The first item of accessories, strips and decals uses the red-marked icon variant.
			GameObject g = (GameObject)Instantiate(q == 0 ? accessoryIconWithRed : accessoryIcon);
			g.name = "Accessory " + q;
			g.transform.parent = t;
			topListPool[i] = g.GetComponent<UIListItem>();
		}

		for (int q = 0; q < maxStripCount; q++, i++)
		{
			GameObject g = (GameObject)Instantiate(q == 0 ? stripIconWithRed : stripIcon);
			g.name = "Strip " + q;
			g.transform.parent = t;
			topListPool[i] = g.GetComponent<UIListItem>();
		}

		for (int q = 0; q < maxDecalCount; q++, i++)
		{
			GameObject g = (GameObject)Instantiate(q == 0 ? decalIconWithRed : decalIcon);
			g.name = "Decal " + q;
			g.transform.parent = t;
			topListPool[i] = g.GetComponent<UIListItem>();
		}
	}

	/// <summary>
	/// Each saved defeated-boss flag equal to 1 unlocks the car named beside it.
	/// </summary>
	private void UnlockDefeatedBosses()
	{
		if (ValteRixPlayerPrefs.GetInt("DefeatedBossJacker") == 1)
			inventory.UnlockCar((int)CarIndexes.CarJacker);
		if (ValteRixPlayerPrefs.GetInt("DefeatedBossEscalade") == 1)
			inventory.UnlockCar((int)CarIndexes.Butcher);
		if (ValteRixPlayerPrefs.GetInt("DefeatedBossWraith") == 1)
			inventory.UnlockCar((int)CarIndexes.Wraith);		
		if (ValteRixPlayerPrefs.GetInt("DefeatedBossCobra") == 1)
			inventory.UnlockCar((int)CarIndexes.Vindicator);
		if (ValteRixPlayerPrefs.GetInt("DefeatedBossTesla") == 1)
			inventory.UnlockCar((int)CarIndexes.ThunderGod);
	}

	/// <summary>
	/// Hides the unlock panel for owned cars; otherwise sets it up by car type. Boss cars show a
	/// disabled not-for-sale button and a defeat-the-boss prerequisite. Regular cars are buyable
	/// only when unlockable, else the prerequisite names the car to unlock first. Like cars route
	/// the button to AddLike on the scene's GetLikeButton.
	/// </summary>
	public void SetLockStatus()
	{
		if (inventory.IsCurrentCarOwned())
		{
			unlock.GetComponent<MPDisplayController>().HideMP();
			unlock.SetActiveRecursively(false);
		}
		else
		{
			unlock.SetActiveRecursively(true);
			UIButton b = unlock.GetComponent<UIButton>();
			CarType t = carInstantiator.GetCarType(inventory.currentCar); 
			switch (t)
			{
			case CarType.BOSS:
				prerequisite.GetComponent<UIPanelTab>().Text = Localization.get(Messages.DefeatX).Replace("[boss]", GetDescription(inventory.currentCar)).ToUpper();				
				b.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				b.Text = Localization.get(Messages.NotForSale);
				unlock.GetComponent<MPDisplayController>().controltext.SetColor(GlobalVars.greenColor);
				unlock.SendMessage("BossCarType", SendMessageOptions.DontRequireReceiver);
				break;
			case CarType.REGULAR:
				if (inventory.IsCurrentCarUnlockable())
				{
					prerequisite.SetActiveRecursively(false);
					b.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}
				else
				{
					int car = inventory.GetPreRequisiteCarIndex(inventory.currentCar);
					prerequisite.GetComponent<UIPanelTab>().Text = Localization.get(Messages.UnlockXFirst).Replace("[x]", GetDescription(car));
					prerequisite.SetActiveRecursively(true);
					b.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
				unlock.GetComponent<MPDisplayController>().RegularCarType(currentCarCostMP, currentCarCost);
				break;
			case CarType.LIKE:
				prerequisite.GetComponent<UIPanelTab>().Text = Localization.get(Messages.TapToUnlock);
				prerequisite.SetActiveRecursively(false);
				b.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				b.scriptWithMethodToInvoke = FindObjectOfType(typeof(GetLikeButton)) as GetLikeButton;
				b.methodToInvoke = "AddLike";
				unlock.GetComponent<MPDisplayController>().LikeCarType(GetLikeButton.IsChecking);
				break;
			}
		}
	}

	private void FlurryLogCarBought()
	{
		Dictionary<string , string> flurryParams = new Dictionary<string,string>();

		// Buckets the player's total spend; e.g. 500 cents is at least 495 and below 990, so the
		// bucket is "4.95".
		string amount;
		if (GlobalVars.totalMoneySpentInCents < 99)
			amount = "0.00";
		else if (GlobalVars.totalMoneySpentInCents < 198)
			amount = "0.99";
		else if (GlobalVars.totalMoneySpentInCents < 495)
			amount = "1.98";
		else if (GlobalVars.totalMoneySpentInCents < 990)
			amount = "4.95";
		else if (GlobalVars.totalMoneySpentInCents < 2475)
			amount = "9.9";
		else if (GlobalVars.totalMoneySpentInCents < 4950)
			amount = "24.75";
		else
			amount = "49.5";

		// The bucket is the parameter key and the car index its value.
		flurryParams[amount] = inventory.currentCar.ToString();

		IntegrationFlurry.LogEventWithParameters("CarBought", flurryParams, false);
	}

	/// <summary>
	/// Boss cars cannot be bought; otherwise logs, unlocks, saves ownership, then deducts both
	/// prices as negative amounts and refreshes the buy button.
	/// </summary>
	void onUnlock()
	{
		if (carInstantiator.IsCarBoss(inventory.currentCar))
			return;

		FlurryLogCarBought();

		inventory.UnlockCar(inventory.currentCar);
		inventory.SaveOwnedData(false);
		Money.Instance.UpdateCurrencies(-currentCarCostMP, -currentCarCost);
		SetLockStatus();
	}

	/// <summary>
	/// Run shortly after OnUnlockMoneyChange for free regular cars, turning the price text blue
	/// only if enough MP is held.
	/// </summary>
	void changeColorToBlue()
	{
		if (Money.Instance.currentMPMoney >= currentCarCostMP)
		{
			unlock.GetComponent<MPDisplayController>().controltext.SetColor(GlobalVars.blueColor);
		}
	}

	/// <summary>
	/// Re-evaluates the buy button on each money change. With enough cash and MP it colors the
	/// prices and routes the button to onUnlock; otherwise it disables the interface and routes the
	/// button to the shop, BuyMP when MP is short, else BuyCoins. Like cars keep the route set by
	/// SetLockStatus.
	/// </summary>
	void OnUnlockMoneyChange()
	{
		// Unity's bool check also fails when the object has been destroyed.
		if (!unlock)
			return;

		UIButton buttonBuyCar = unlock.GetComponent<UIButton>();
		CarType type = carInstantiator.GetCarType(inventory.currentCar); 

		if (Money.Instance.currentMoney >= currentCarCost && Money.Instance.currentMPMoney >= currentCarCostMP)
		{
			bool canBuyMP = false;
			bool canBuyCash = false;

			if (Money.Instance.currentMoney >= currentCarCost)
			{
				canBuyCash = true;
				// Free regular cars get blue text after a short delay instead of green.
				if (currentCarCost == 0 && type == CarType.REGULAR)
				{
					Invoke("changeColorToBlue", 0.01f);
				}
				else if (currentCarCost != 0)
				{
					unlock.GetComponent<MPDisplayController>().controltext.SetColor(GlobalVars.greenColor);
				}
			}
			if (Money.Instance.currentMPMoney >= currentCarCostMP)
			{
				canBuyMP = true;
				unlock.GetComponent<MPDisplayController>().mp.SetColor(GlobalVars.blueColor);
			}
			unlock.GetComponent<MPDisplayController>().plus.SetColor(GlobalVars.yellowColor);

			unlock.GetComponent<MPDisplayController>().EnableMPInterface(canBuyMP, canBuyCash);

			if (type != CarType.LIKE)
			{
				if (Money.Instance.currentMoney >= currentCarCost && Money.Instance.currentMPMoney >= currentCarCostMP)
				{
					buttonBuyCar.scriptWithMethodToInvoke = this;
					buttonBuyCar.methodToInvoke = "onUnlock";
				}
				else
				{
					buttonBuyCar.scriptWithMethodToInvoke = Money.Instance;
					if (Money.Instance.currentMPMoney < currentCarCostMP)
						buttonBuyCar.methodToInvoke = "BuyMP";
					else
						buttonBuyCar.methodToInvoke = "BuyCoins";
				}
			}
		}
		else
		{
			unlock.GetComponent<MPDisplayController>().UnableMPInterface(currentCarCost <= 0);

			if (type != CarType.LIKE)
			{
				buttonBuyCar.scriptWithMethodToInvoke = Money.Instance;
				if (Money.Instance.currentMPMoney < currentCarCostMP)
					buttonBuyCar.methodToInvoke = "BuyMP";
				else
					buttonBuyCar.methodToInvoke = "BuyCoins";
			}
		}
	}

	/// <summary>
	/// Once set, Update stops pinning the car, so the car driven with full throttle here leaves the
	/// screen.
	/// </summary>
	private bool dismissingCar = false;
	public void DismissCar()
	{
		AudioSource.PlayClipAtPoint(engineSounds[Random.Range(0, engineSounds.Length)], Vector3.zero);
		dismissingCar = true;
		carList[inventory.currentCar].GetComponent<CarInput>().accelerate = 1;
	}

	/// <summary>
	/// Static so other scenes can return to the garage; repeated calls before the garage's Start
	/// resets isExiting are ignored, and a null title leaves no message.
	/// </summary>
	public static void GoBackToGarageWithMessage(string title, string body)
	{
		if (isExiting) return;

		GameManager.Instance.GotoState(GameManager.State.Garage);

		isExiting = true;
		if (title != null)
			postRaceMessage = title + "|" + body;
	}

}
