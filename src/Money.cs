/*
 * Holds the player's cash and MP balances, persists them in ValteRixPlayerPrefs and animates the
 * on-screen counters toward them. The Update* methods change the real balances and pick a
 * per-second counting rate so the display catches up in about maxTime seconds. They then save the
 * new values and notify every upgrade, part and consumable button under the shop hierarchy. Update
 * steps the shown values each frame until they match, and LateUpdate keeps the bar below the
 * lowest of three UI panels. Static helpers format amounts and keep a running total of real-money
 * spending in cents.
 */
using System.Collections;
using UnityEngine;
public class Money : MonoBehaviour
{
    private const int numberOfInapps = 6;
    public GameObject coinShop;
    /// <summary>
    /// A price in cents: 499 shows as "$4.99" through FormattedCents.
    /// </summary>
    public static readonly int doubleCashCost = 499;
    /// <summary>
    /// Parallel arrays: index i costs inappCost[i] cents and grants inappMpPackage[i] MP, so index
    /// 2 is 499 cents for 1800 MP.
    /// </summary>
    public static readonly int[] inappCost = { 99, 199, 499, 999, 2499, 4999 };
    public static readonly int[] inappMpPackage = { 270, 540, 1800, 4000, 12000, 25000 };
    public static readonly int[] mpConversionCosts = { 10, 100, 1000 };
    public static readonly int premiumPackCost = 7499;
    public static readonly int premiumPackMP = 300;

    /// <summary>
    /// Also used by FormattedCents as the cents-per-dollar divisor.
    /// </summary>
    public const int cashPerMpConversionRate = 100;

    public static Money Instance
    {
        get
        {
            // The lookup by the object name "Money" is cached. It returns null when no such object
            // is in the scene, so callers must check.
            if (instance == null)
            {
                GameObject moneyObject = GameObject.Find("Money");
                if (moneyObject == null)
                {
                    return null;
                }

                instance = moneyObject.GetComponent<Money>();
            }

            return instance;
        }
    }

    private void OnDestroy()
    {
        // Clears the cache so the next access finds a new Money object instead of the destroyed
        // one.
        instance = null;
    }


    public static void AddToTotalMoneySpentInCents(int cents)
    {
        // Running total kept in player prefs; each call adds to the stored value.
        int totalMoneySpent = ValteRixPlayerPrefs.GetInt("MoneySpentInCents");
        ValteRixPlayerPrefs.SetInt("MoneySpentInCents", totalMoneySpent + cents);
    }

    public static int CalculateTotalMoneySpentInCents()
    {
        return ValteRixPlayerPrefs.GetInt("MoneySpentInCents");
    }

    private static Money instance;
    public HideInteger currentShownMoney;
    public HideInteger currentShownMPMoney;
    private HideInteger variation;
    private HideInteger mpVariation;
    private HideInteger _money = 0;
    private HideInteger _mp = 0;
    public Transform topList;
    public Transform stageList;
    public Transform playerStatsBar;
    
    public SpriteText moneyValue;
    public SpriteText MPmoneyValue;
    public int minDelta = 1;
    public float maxTime = 2;
    public float yOffset = -0.85f;

    public HideInteger currentMoney { get { return _money; } }
    public HideInteger currentMPMoney { get { return _mp; } }
    public string FormattedMoney()
    {
        return FormattedMoney(_money);
    }
    public string FormattedMPMoney()
    {
        // C0 is currency format with no decimals. Removing the first character drops the symbol
        // where it is one leading character, so under en-US 1800 becomes "$1,800", then "MP
        // 1,800".
        string add = _mp.ToString("C0");
        
        add = add.Remove(0, 1);
        return "MP " + add;
    }

    public static string FormattedCents(int cents)
    {
        // For example, 1999 cents gives "$" + 19 + "." + "99" = "$19.99", and 5 cents gives
        // "$0.05" thanks to the "00" format.
        return "$" + (cents / cashPerMpConversionRate).ToString() + "." + (cents % cashPerMpConversionRate).ToString("00");
    }

    public static string FormattedMPMoney(int val)
    {
        string add = val.ToString("C0");

        add = add.Remove(0, 1);
        return "MP " + add;
    }

    public static string FormattedMoney(int val)
    {
        // Culture-dependent currency string without decimals, e.g. "$1,800" under en-US.
        return val.ToString("C0");
    }

    void Awake()
    {
        // Saved balances, or the GlobalVars starting amounts when nothing is stored.
        _money = ValteRixPlayerPrefs.GetInt("Money", GlobalVars.initialMoney);
        _mp = ValteRixPlayerPrefs.GetInt("MPMoney", GlobalVars.initialMP);

        // Shown values start equal to the real ones, so nothing animates on load.
        currentShownMoney = _money;
        currentShownMPMoney = _mp;

        moneyValue.Text = FormattedMoney();
        MPmoneyValue.Text = FormattedMPMoney();
        StartCoroutine(KeepChecking());
    }

    IEnumerator KeepChecking()
    {
        yield break;
    }

    void UpdateButtons()
    {
        // Walks three parents up from this object, so it must sit at least three levels deep.
        // Every matching component, active or not, reacts to the new balance.
        foreach (Upgrades upgrade in transform.parent.parent.parent.GetComponentsInChildren<Upgrades>(true))
        {
            upgrade.OnMoneyChange();
        }
        foreach (PartButton part in transform.parent.parent.parent.GetComponentsInChildren<PartButton>(true))
        {
            part.OnMoneyChange();
        }
        foreach (Consumable part in transform.parent.parent.parent.GetComponentsInChildren<Consumable>(true))
        {
            part.OnMoneyChange();
        }
        transform.root.SendMessage("OnUnlockMoneyChange");
    }

    public void UpdateCurrencies(int mp, int money)
    {
        _mp += mp;
        // The rate in units per second is the gap between target and shown value divided by
        // maxTime, at least minDelta. For example, gaining 1000 MP with maxTime 2 gives 500 per
        // second.
        mpVariation = Mathf.RoundToInt(Mathf.Max(minDelta, Mathf.Abs((_mp - currentShownMPMoney) / maxTime)));
        // Blue (green for cash below) for a positive balance, red for zero or negative.
        if (_mp > 0)
            MPmoneyValue.SetColor(GlobalVars.blueColor);
        else
            MPmoneyValue.SetColor(GlobalVars.redColor);

        _money += money;
        variation = Mathf.RoundToInt(Mathf.Max(minDelta, Mathf.Abs((_money - currentShownMoney) / maxTime)));
        if (_money > 0)
            moneyValue.SetColor(GlobalVars.greenColor);
        else
            moneyValue.SetColor(GlobalVars.redColor);

        // Saves only when something changed, but the buttons are notified either way.
        if (mp != 0 || money != 0)
        {
            ValteRixPlayerPrefs.SetInt("MPMoney", _mp);
            ValteRixPlayerPrefs.SetInt("Money", _money);
            ValteRixPlayerPrefs.Save(true);
        }

        UpdateButtons();
    }

    public void UpdateMPMoney(int deltaMoney)
    {
        _mp += deltaMoney;
        mpVariation = Mathf.RoundToInt(Mathf.Max(minDelta, Mathf.Abs((_mp - currentShownMPMoney) / maxTime)));
        if (_mp > 0)
            MPmoneyValue.SetColor(GlobalVars.blueColor);
        else
            MPmoneyValue.SetColor(GlobalVars.redColor);

        if (deltaMoney != 0)
        {
            ValteRixPlayerPrefs.SetInt("MPMoney", _mp);
            ValteRixPlayerPrefs.Save(true);
        }

        UpdateButtons();
    }
    public void UpdateMoney(int deltaMoney)
    {
        _money += deltaMoney;
        variation = Mathf.RoundToInt(Mathf.Max(minDelta, Mathf.Abs((_money - currentShownMoney) / maxTime)));
        if (_money > 0)
            moneyValue.SetColor(GlobalVars.greenColor);
        else
            moneyValue.SetColor(GlobalVars.redColor);

        if (deltaMoney != 0)
        {
            ValteRixPlayerPrefs.SetInt("Money", _money);
            ValteRixPlayerPrefs.Save(true);
        }

        UpdateButtons();
    }

    private void Update()
    {
        if (currentShownMoney != _money)
        {
            // The per-frame step is the rate times frame time, at least 1: at 500 per second and
            // 0.02 s per frame it moves 10. The clamp below stops it overshooting the target.
            int delta = Mathf.Max((int)(Mathf.Abs(variation) * Time.deltaTime), 1);

            if (currentShownMoney < _money)
            {
                currentShownMoney += delta;
                if (currentShownMoney > _money)
                    currentShownMoney = _money;
            }
            else if (currentShownMoney > _money)
            {
                currentShownMoney -= delta;
                if (currentShownMoney < _money)
                    currentShownMoney = _money;
            }

            moneyValue.Text = FormattedMoney(currentShownMoney);
        }
        if (currentShownMPMoney != _mp)
        {
            int delta = Mathf.Max((int)(Mathf.Abs(mpVariation) * Time.deltaTime), 1);

            if (currentShownMPMoney < _mp)
            {
                currentShownMPMoney += delta;
                if (currentShownMPMoney > _mp)
                    currentShownMPMoney = _mp;
            }
            else if (currentShownMPMoney > _mp)
            {
                currentShownMPMoney -= delta;
                if (currentShownMPMoney < _mp)
                    currentShownMPMoney = _mp;
            }

            MPmoneyValue.Text = FormattedMPMoney(currentShownMPMoney);
        }
    }

    void LateUpdate()
    {
        Vector3 locPo = transform.position;
        // Mathf.Min picks the lowest of the three panels' y positions; the default yOffset of
        // -0.85 puts the bar that far below it.
        locPo.y = Mathf.Min(stageList.position.y, topList.position.y, playerStatsBar.position.y) + yOffset;
        transform.position = locPo;
    }

    public void BuyCoins()
    {
        // Spawns a new shop from the coinShop prefab on each call and opens it in MPtoCash mode;
        // BuyMP does the same in BuyMP mode.
        GameObject coin = Instantiate(coinShop) as GameObject;
        CoinShopManager shop = coin.GetComponent<CoinShopManager>();
        if (shop != null)
            shop.StartUsingState(CoinShopState.MPtoCash);
        else
            Debug.Log("GameObject without CoinShopManager");
    }


    public void BuyMP()
    {
        GameObject coin = Instantiate(coinShop) as GameObject;
        CoinShopManager shop = coin.GetComponent<CoinShopManager>();
        if (shop != null)
            shop.StartUsingState(CoinShopState.BuyMP);
        else
            Debug.Log("GameObject without CoinShopManager");
    }
}
