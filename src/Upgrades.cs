/*
 * Drives one garage upgrade button, taking its stat (Weapon, Boost, Armor or Speed) from its
 * GameObject's name. LoadUpgradesFromUsedData reads the level, level count and cost from the
 * inventory and car data, then updates the progress bar. OnMoneyChange sets the button's label,
 * colour and click target. Clicking opens a confirmation dialog; OnConfirmation raises the level
 * by one, saves, reloads and charges the cost. A cost of int.MaxValue marks the top level.
 */
using System;
using UnityEngine;

public class Upgrades : MonoBehaviour
{
    private Progress upgradeProgress;
    private int currentLevel;
    private GarageGUI garageGUI;
    private int upgradeCost;
    private UIButton button;
    private int initialLevel;
    private int levelCount;
    private Inventory inventory;

    private void Awake()
    {
        this.garageGUI = this.transform.root.GetComponent<GarageGUI>();

        this.upgradeProgress = this.transform.FindChild("UpgradeProgress").GetComponent<Progress>();
        this.button = this.GetComponent<UIButton>();
        this.inventory = Inventory.GetInstance(this.garageGUI.carInstantiator);
    }

    private void Start()
    {
        this.LoadUpgradesFromUsedData();

        this.OnMoneyChange();

        // A matching suggestion opens the confirmation dialog at once, unless the stat is already
        // maxed. It is then cleared so it fires only once.
        if (GlobalVars.suggestion == this.name && this.upgradeCost < int.MaxValue)
        {
            this.onClick();
            GlobalVars.suggestion = string.Empty;
        }
    }

    public void LoadUpgradesFromUsedData()
    {
        CarInstantiator carInstantiator = this.garageGUI.carInstantiator;
        CarInstantiatorData carData = carInstantiator.GetCar(this.inventory.currentCar);

        initialLevel = 0;
        if (this.name == "Weapon")
        {
            this.initialLevel = 0;
            this.levelCount = carInstantiator.weaponUpgradesCount + 1;
            this.currentLevel = this.inventory.usedWeaponLevel;
            // Boss cars always get a fully upgraded weapon.
            if (carInstantiator.GetCarType(this.inventory.currentCar) == CarType.BOSS)
            {
                this.currentLevel = this.levelCount - 1;
            }
            else
            {
                // With the premium pack the weapon level is at least 5; for example, 2 becomes 5
                // while 6 stays 6.
                if (ValteRixPlayerPrefs.GetInt("PremiumPack", 0) == 1)
                    this.currentLevel = Mathf.Max(5, this.currentLevel);
            }

            // Levels run from 0 to levelCount - 1. At the top level the cost becomes int.MaxValue,
            // which Start and CanBeBoughtNow compare against.
            this.upgradeCost = this.currentLevel == this.levelCount - 1 ? int.MaxValue : carInstantiator.weapons[this.inventory.usedWeaponIndex].upgradeCost;
        }
        else if (this.name == "Boost")
        {
            this.initialLevel = carData.initialBoostLevel;
            this.levelCount = carData.boostUpgradeTable.Length;
            this.currentLevel = this.inventory.GetCurrentCarUsedParts().boostUpgradeLevel;
            this.upgradeCost = this.currentLevel == this.levelCount - 1 ? int.MaxValue : carData.upgradeCashPrice;
        }
        else if (this.name == "Armor")
        {
            this.initialLevel = carData.initialArmorLevel;
            this.levelCount = carData.armorUpgradeTable.Length;
            this.currentLevel = this.inventory.GetCurrentCarUsedParts().armorUpgradeLevel;
            this.upgradeCost = this.currentLevel == this.levelCount - 1 ? int.MaxValue : carData.upgradeCashPrice;
        }
        else if (this.name == "Speed")
        {
            this.initialLevel = carData.initialSpeedLevel;
            this.levelCount = carData.speedUpgradeTable.Length;
            this.currentLevel = this.inventory.GetCurrentCarUsedParts().speedUpgradeLevel;
            this.upgradeCost = this.currentLevel == this.levelCount - 1 ? int.MaxValue : carData.upgradeCashPrice;
        }

        // The bar is offset by the car's starting level. With initial level 2, table length 4 and
        // current level 1, it reads 3 of 5.
        this.upgradeProgress.SetValue(this.currentLevel + this.initialLevel, this.levelCount + this.initialLevel - 1);

        this.OnMoneyChange();
    }

    private void onClick()
    {
        // Upgrades are only offered for cars the player owns.
        if (inventory.IsCurrentCarOwned())
        {
            string caller;
            if (this.name == "Speed")
            {
                caller = "Engine";
            }
            else
            {
                caller = this.name;
            }
            // The dialog receives this object and the cost. Speed is labelled ENGINE UPGRADE.
            Woman.Instance.Show(this.gameObject, caller.ToUpper() + " " + "Upgrade".ToUpper(), this.upgradeCost);
        }
    }

    private void OnConfirmation()
    {
        this.currentLevel++;
        // The cost is captured before the reload below, because the reload recomputes upgradeCost
        // for the next level.
        int money = this.upgradeCost;
        if (this.name == "Weapon")
        {
            // Event names combine the caller's name, the car for car stats, and the new level.
            IntegrationFlurry.LogEvent(Woman.Instance.caller.name + "UpgradedToLevel" + this.currentLevel, false);
            this.inventory.usedWeaponLevel = this.currentLevel;
        }
        else if (this.name == "Boost")
        {
            IntegrationFlurry.LogEvent(Woman.Instance.caller.name + "Car" + this.inventory.currentCar + "UpgradedToLevel" + this.currentLevel, false);
            this.inventory.GetCurrentCarUsedParts().boostUpgradeLevel = this.currentLevel;
        }
        else if (this.name == "Armor")
        {
            IntegrationFlurry.LogEvent(Woman.Instance.caller.name + "Car" + this.inventory.currentCar + "UpgradedToLevel" + this.currentLevel, false);
            this.inventory.GetCurrentCarUsedParts().armorUpgradeLevel = this.currentLevel;
        }
        else if (this.name == "Speed")
        {
            IntegrationFlurry.LogEvent(Woman.Instance.caller.name + "Car" + this.inventory.currentCar + "UpgradedToLevel" + this.currentLevel, false);
            this.inventory.GetCurrentCarUsedParts().speedUpgradeLevel = this.currentLevel;
        }
        this.inventory.SaveUsedDataToValterixPlayerPrefs(false);
        this.LoadUpgradesFromUsedData();
        Money.Instance.UpdateMoney(-money);

    }

    private void OnRejection()
    {
    }

    public void OnMoneyChange()
    {
        if (this.currentLevel == this.levelCount - 1)
        {
            this.button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            this.button.Text = "MAX";
            this.button.spriteText.SetColor(GlobalVars.yellowColor);
        }
        else
        {
            this.button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            this.button.Text = Money.FormattedMoney(this.upgradeCost);
            // Money is truncated to int for the comparison. Affordable upgrades route the click to
            // onClick; others route it to Money.BuyCoins, both by method name.
            if ((int)Money.Instance.currentMoney >= this.upgradeCost)
            {
                this.button.spriteText.SetColor(GlobalVars.greenColor);

                this.button.scriptWithMethodToInvoke = this;
                this.button.methodToInvoke = "onClick";
            }
            else {
                this.button.spriteText.SetColor(GlobalVars.redColor);

                this.button.scriptWithMethodToInvoke = Money.Instance;
                this.button.methodToInvoke = "BuyCoins";
            }
        }
    }

    public bool CanBeBoughtNow()
    {
        // Uses the same affordability test as the button; it is false at the top level unless
        // money reaches int.MaxValue.
        return (int)Money.Instance.currentMoney >= this.upgradeCost;
    }
}
