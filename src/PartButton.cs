/*
 * Drives one garage part button, whose object name is "<Type> <index>". On Start it works out the
 * part's price and label, marks it if the part is in use, and auto-clicks if it is the suggested
 * part. A click on an owned part toggles it in the current car's used parts and saves. A click on
 * an unowned part of an owned car previews it and opens a purchase prompt. For Color, the prompt
 * opens a ColorPicker instead. OnConfirmation buys and commits the part, OnRejection undoes the
 * preview, and OnMoneyChange recolors the price by affordability.
 */
using System.Collections;
using UnityEngine;

public class PartButton : MonoBehaviour
{
	Inventory inventory;
	GarageGUI garageGUI;
	CarInstantiator carInstantiator;

	int cost;
	int partIndex;
	string partType;

	public PackedSprite selected;

	string description;

	ColorPicker colorPicker;

	void Start()
	{
		garageGUI = transform.root.GetComponent<GarageGUI>();
		carInstantiator = garageGUI.carInstantiator;
		inventory = Inventory.GetInstance(carInstantiator);
		// The name is split on a space, so "Decal 2" gives type "Decal" and index 2. A name
		// without a space or with a non-numeric index throws here.
		string[] partdata = name.Split(' ');
		partType = partdata[0];
		partIndex = int.Parse(partdata[1]);
		
		SetSquareIfUsed();
		CheckCost();
		// Runs after CheckCost because it reads the cost that CheckCost sets.
		OnMoneyChange();
		
		if (GlobalVars.suggestion == name)
		{
			onClick();
			// Clearing the suggestion makes the auto-click happen once only.
			GlobalVars.suggestion = string.Empty;
		}
	}

	public void CheckCost()
	{
		if (this.partType == null)
			return;
		
		if (isAlreadyOwned()) // the player alread has this part bought
		{
			// int.MaxValue marks an owned part: OnMoneyChange blanks its label, and CanBeBoughtNow
			// is false because of the ownership check.
			cost = int.MaxValue;
			GetComponent<UIListItem>().Text = string.Empty;
		}
		else
		{
			if (partType == "Accessory")
			{
				cost = carInstantiator.accessoryCost;
				// Label is the localized part name plus a 1-based number, so index 0 shows as 1.
				description = Localization.get(Messages.Accessory) + " " + (partIndex+1);
			}
			else if (partType == "Color")
			{
				// Colors are free when the "PremiumPack" pref is 1.
				cost = ValteRixPlayerPrefs.GetInt("PremiumPack", 0) == 1 ? 0 : carInstantiator.colorCost;
				description = Localization.get(Messages.Color) + " " + (partIndex+1);
			}
			else if (partType == "Decal")
			{
				cost = carInstantiator.decalCost;
				description = Localization.get(Messages.Decal) + " " + (partIndex+1);
			}
			else if (partType == "Strip")
			{
				cost = carInstantiator.stripCost;
				description = Localization.get(Messages.Stripe) + " " + (partIndex+1);
			}
			else if (partType == "Weapon")
			{
				WeaponData currentWeapon = carInstantiator.weapons[partIndex];
				cost = currentWeapon.purchaseCost;
				description = currentWeapon.description;
			}
			else if (partType == "Wheel")
			{
				cost = carInstantiator.wheelCost;
				description = Localization.get(Messages.Wheel) + " " + (partIndex+1);
			}
			else
			{
				Debug.LogError("Invalid partType: " + partType + " in " + name);
			}

			description = description.ToUpper();
			GetComponent<UIListItem>().Text = Money.FormattedMoney(cost);
		}
	}

	public void SetSquareIfUsed()
	{
		// The square shows whether the part is currently applied to the selected car.
		selected.renderer.enabled = isInUse();
	}

	bool isInUse()
	{
		// Without a GarageGUI, nothing counts as in use.
		if (garageGUI == null) // we're not at Garage
			return false;
		return inventory.IsPartInUse(partType, partIndex);
	}

	bool isAlreadyOwned()
	{
		return inventory.IsPartOwned(partType, partIndex);
	}

	void DismissHUDforPainter()
	{
		print("dismiss hud");
		garageGUI.bottomList.StartTransition(UIPanelManager.SHOW_MODE.PM_DESINITIALIZING);
		garageGUI.leftArrow.StartTransition(UIPanelManager.SHOW_MODE.PM_DESINITIALIZING);
		garageGUI.rightArrow.StartTransition(UIPanelManager.SHOW_MODE.PM_DESINITIALIZING);
		garageGUI.topList.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.PM_DESINITIALIZING);
	}

	void BringBackHUDforPainter()
	{
		print("BringBackHUDforPainter hud");
		garageGUI.bottomList.StartTransition(UIPanelManager.SHOW_MODE.PM_INITIALIZING);
		garageGUI.leftArrow.StartTransition(UIPanelManager.SHOW_MODE.PM_INITIALIZING);
		garageGUI.rightArrow.StartTransition(UIPanelManager.SHOW_MODE.PM_INITIALIZING);
		garageGUI.topList.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.PM_INITIALIZING);
		// Finds the picker by the name CallPainter gave its copy, so that naming and this lookup
		// must stay in step.
		Destroy(GameObject.Find("ColorPicker"));
	}
	/// <summary>
	/// Coroutine: hides the HUD and marks this button, then waits half a second before showing the
	/// prompt. It creates a ColorPicker copy two units along world z from the main camera.
	/// colorPicker stays null until this runs, and SetThisInUsedParts and OnConfirmation read it
	/// for Color.
	/// </summary>
	IEnumerator CallPainter()
	{
		Woman.Instance.SendMessage("No");
		DismissHUDforPainter();
		selected.renderer.enabled=true;
		yield return new WaitForSeconds(0.5f);
		Woman.Instance.Show(gameObject, description, cost);
		
		GameObject cp = Instantiate(garageGUI.colorPicker.gameObject, Camera.mainCamera.transform.position + new Vector3(0, 0, 2), Quaternion.identity) as GameObject;
		colorPicker = cp.GetComponent<ColorPicker>();
		cp.name = "ColorPicker";
	}

	void onClick()
	{
		if (isAlreadyOwned())	// the player alread has this part bought so just apply to car
		{
			if (selected.renderer.enabled)
			{
				// Only optional parts (Accessory, Strip, Decal) can be switched off. Clicking a
				// selected Color, Weapon or Wheel leaves it selected.
				if (partType == "Accessory" || partType == "Strip" || partType == "Decal")
				{
					SetThisInUsedParts(false);
					selected.renderer.enabled = false;
				}
			}
			else
			{
				SetThisInUsedParts(true);
				selected.renderer.enabled = true;
			}
			Woman.Instance.Hide();
			// Saves with the cloud flag set, then redraws the car and the button squares from the
			// saved data.
			inventory.SaveUsedDataToValterixPlayerPrefs(true);
			garageGUI.ApplyFromUsedPartsToCarTransform();
			garageGUI.ApplyFromUsedPartsToButtonSelection();
		}
		else if (inventory.GetCurrentCarOwnedParts().isCarOwned) // the car itself is owned so check item and propose to buy it
		{
			if (partType == "Color")
			{
				StartCoroutine(CallPainter());
			}
			else
			{
				Woman.Instance.SendMessage("No");
				// Preview only: the car shows the part, but inventory is untouched until
				// OnConfirmation.
				ApplyThisToCarTransform(true);
				selected.renderer.enabled = true;
				Woman.Instance.Show(gameObject, description, cost);
			}
		}

		// Weapon buttons fire the preview effect and show the description on every click, owned or
		// not.
		if (partType == "Weapon")
		{
			garageGUI.carList[inventory.currentCar].FindChild("Weapon").GetChild(0)
				.GetComponent<WeaponFire>().ShowFire();
			if (description != null)
				garageGUI.ShowDescription(description);
		}
	}

	/// <summary>
	/// Writes the choice into the current car's used-parts data. Decal and Strip use −1 for none.
	/// Deselecting Color restores the car's initial color. Deselecting a Weapon or Wheel changes
	/// nothing.
	/// </summary>
	void SetThisInUsedParts(bool selectThis)
	{
		CarData usedParts = inventory.GetCurrentCarUsedParts();
		if (partType == "Accessory")
			CarOwnedData.setMaskIndex(ref usedParts.accessoriesMask, partIndex, selectThis);
		else if (partType == "Color")
			usedParts.color = selectThis ? colorPicker.hsv : carInstantiator.GetCar(inventory.currentCar).initialColor;
		else if (partType == "Decal")
			usedParts.decalIndex = selectThis ? partIndex : -1;
		else if (partType == "Strip")
			usedParts.stripIndex = selectThis ? partIndex : -1;
		else if (partType == "Weapon")
		{
			if (selectThis)
			{
				inventory.usedWeaponIndex = partIndex;
				// The weapon level comes from a per-weapon pref key, for example "WeaponLevel2"
				// for index 2.
				inventory.usedWeaponLevel = ValteRixPlayerPrefs.GetInt("WeaponLevel"+partIndex);
				garageGUI.upgradeBars[0].GetComponent<Upgrades>().LoadUpgradesFromUsedData();
			}	
		}
		else if (partType == "Wheel")
		{
			if (selectThis)
				usedParts.wheelIndex = partIndex;
		}
	}

	/// <summary>
	/// Changes only the car's scene objects, never inventory. The Accessory case flips one bit of
	/// the visible mask.
	/// </summary>
	void ApplyThisToCarTransform(bool selectThis)
	{
		Transform car = garageGUI.carList[inventory.currentCar];
		if (partType == "Accessory")
		{
			CarUseMask cum = car.FindChild("Accessories").GetComponent<CarUseMask>();
			int mask = cum.mask;
			CarOwnedData.setMaskIndex(ref mask, partIndex, selectThis);
			cum.SetMask(mask);
		}
		else if (partType == "Color")
		{
			Transform front = car.FindChild("BodyGraphics").FindChild("Front");
			if (front != null && partIndex >= 0
				&& carInstantiator.GetCar(inventory.currentCar).type != CarType.BOSS)
			{
				Color c = carInstantiator.GetCar(inventory.currentCar).initialColor;
				// Same bands as ColorPicker's constants: saturation at most 0.5 and value 0.1–0.3.
				// Out-of-band initial colors are squeezed before display.
				if (c.g > 0.5f || c.b < 0.1f || c.b > 0.3f)
					c = ColorPicker.ConvertHSVToHSVConstrained(c);
				front.GetComponent<PackedSprite>().SetColor(c);
			}
		}
		else if (partType == "Decal")
			car.FindChild("Decals").GetComponent<CarUseOne>().SetIndex(selectThis ? partIndex : -1);
		else if (partType == "Strip")
			car.FindChild("Strips").GetComponent<CarUseOne>().SetIndex(selectThis ? partIndex : -1);
		else if (partType == "Weapon")
			garageGUI.InstantiateWeapon(inventory.currentCar, partIndex);
		else if (partType == "Wheel")
			garageGUI.InstantiateWheel(inventory.currentCar, partIndex);
	}

	void OnRejection()
	{
		if (partType == "Color") // restore the hud and destroy the color picker
		{
			BringBackHUDforPainter();
		}
		// Undoes the preview, then rebuilds the car, the squares and the upgrade bars from the
		// saved used parts.
		ApplyThisToCarTransform(false);
		garageGUI.ApplyFromUsedPartsToCarTransform();
		garageGUI.ApplyFromUsedPartsToButtonSelection();
		garageGUI.upgradeBars[0].GetComponent<Upgrades>().LoadUpgradesFromUsedData();
	}

	void OnConfirmation()
	{		
		if (partType == "Color") // restore the hud and destroy the color picker
		{
			// Saves the color before BringBackHUDforPainter destroys the picker object.
			colorPicker.SaveColor(cost, false);
			BringBackHUDforPainter();
		}
		// The event name is the prompt caller's object name with "Bought" appended.
		IntegrationFlurry.LogEvent(Woman.Instance.caller.name + "Bought", false);
				
		SetThisInUsedParts(true);
		
		garageGUI.SetAllUsedAsOwned();
		inventory.SaveOwnedData(false);
		inventory.SaveUsedDataToValterixPlayerPrefs(false);

		garageGUI.ApplyFromUsedPartsToCarTransform();

		// The cost is kept first because CheckCost now sees the part as owned and sets cost to
		// int.MaxValue. For example, a 500 part is charged −500, not −MaxValue.
		int originalCost = cost;
		CheckCost();
		Money.Instance.UpdateMoney(-originalCost);

		garageGUI.ApplyFromUsedPartsToButtonSelection();
	}

	public void OnMoneyChange()
	{
		// Buttons outside the garage skip recoloring.
		if (garageGUI == null)
			return;
		if (CanBeBoughtNow())
		{
			transform.FindChild("control_text").GetComponent<SpriteText>().SetColor(GlobalVars.greenColor);
		}
		else
		{
			transform.FindChild("control_text").GetComponent<SpriteText>().SetColor(GlobalVars.redColor);
		}
		if (cost<int.MaxValue)
		{
			GetComponent<UIListItem>().Text = Money.FormattedMoney(cost);
		}else
		{
			GetComponent<UIListItem>().Text = string.Empty;
		}
		
	}

	public bool CanBeBoughtNow()
	{
		// Money is truncated first, so 499.9 cannot buy a part costing 500.
		return (int)Money.Instance.currentMoney >= cost && !isAlreadyOwned();
	}
}
