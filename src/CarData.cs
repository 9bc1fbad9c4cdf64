/*
 * Serializable data for cars. CarOwnedData holds a player's ownership flag and three 32-bit masks
 * of unlocked decals, strips and accessories, plus static helpers that set or test a single bit.
 * CarInstantiatorData holds the prefabs, starting colour, upgrade tables and prices used to build
 * and sell one car. It finds its customization components by fixed child names under the full car
 * prefab.
 */
using UnityEngine;

[System.Serializable]
public class CarOwnedData
{
    public bool isCarOwned;

    public int decalsMask;
    public int stripsMask;
    public int accessoriesMask;

    /// <summary>
    /// Sets the bit when val is true and clears it when false. Indexes outside 0..31 leave mask
    /// unchanged. For example, index 3 with val true turns 0 into 8.
    /// </summary>
    public static void setMaskIndex(ref int mask, int index, bool val) {
        if (index >= 0 && index <= 31) {
            if(val) {
                mask = mask | (1<<(index&31));
            } else {
                mask = mask & ~(1<<(index&31));
            }
        }
    }

    /// <summary>
    /// If index is out of range the mask is not shifted, so the result is true only when the whole
    /// mask equals 1. For example, mask 5 with index 2 gives (5&gt;&gt;2)&amp;1 = 1, which is true.
    /// </summary>
    public static bool getMaskIndex(int mask, int index) {
        if (index >= 0 && index <= 31) {
            mask = (mask >> index) & 1;
        }
        return mask == 1;
    }

    /// <summary>
    /// Every field is a value type, so the copy shares no state with the original.
    /// </summary>
    public CarOwnedData Clone() {
        CarOwnedData ret = new CarOwnedData();
        ret.isCarOwned = this.isCarOwned;
        ret.decalsMask = this.decalsMask;
        ret.stripsMask = this.stripsMask;
        ret.accessoriesMask = this.accessoriesMask;
        return ret;
    }
}


[System.Serializable]
public class CarInstantiatorData
{
    public string description;
    public GameObject emptyCar;
    public GameObject fullCar;
    public Color initialColor;
    public int basePerformanceIndex;
    public int initialSpeedLevel;
    public SpeedUpgradeEntry[] speedUpgradeTable;
    public int initialBoostLevel;
    public BoostUpgradeEntry[] boostUpgradeTable;
    public int initialArmorLevel;
    public HealthUpgradeEntry[] armorUpgradeTable;

    // Derived performance index
    public int minPerformanceIndex;
    public int maxPerformanceIndex;

    public int bestCarOrder;

    public CarType type;
    public int cashPriceIos;
    public int cashPriceAndroid;
    public int mpPriceIos;
    public int mpPriceAndroid;
    public int upgradeCashPriceIos;
    public int upgradeCashPriceAndroid;

    /// <summary>
    /// These three price getters return the Android fields on every platform.
    /// </summary>
    public int cashPrice
    {
        get { return cashPriceAndroid; }
    }

    public int mpPrice
    {
        get { return mpPriceAndroid; }
    }

    public int upgradeCashPrice
    {
        get { return upgradeCashPriceAndroid; }
    }

    /// <summary>
    /// If the named child is missing, FindChild returns null and the GetComponent call throws.
    /// </summary>
    public CarUseMask GetAccessories() {
        return fullCar.transform.FindChild("Accessories").GetComponent<CarUseMask>();
    }

    public CarUseOne GetStrips() {
        return fullCar.transform.FindChild("Strips").GetComponent<CarUseOne>();
    }

    public CarUseOne GetDecals() {
        return fullCar.transform.FindChild("Decals").GetComponent<CarUseOne>();
    }

}
