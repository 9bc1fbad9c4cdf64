using UnityEngine;

//Component to keep track of life related stats during a race.
//The life/destructible component will assume this component exists to call the correct updates,
//So don't add the Destructible without this component. This component needs Destructible.

public class CarStatsInRace : MonoBehaviour {
    public int moneyBoxCount;
    public int deathCount;
    public int killCount;
    public float time;
    public int flipCount;
    public int moneyCarSmallCount;
    public int moneyCarAverageCount;
    public int moneyCarBigCount;

    public void AddKill(DestructibleType type) {
        switch (type) {
            case DestructibleType.Normal:
                killCount++;
                break;
            case DestructibleType.MoneyCarSmall:
                MoneyTextGUI.MoneyCarDestroyed(MoneyTextGUI.MoneyCarType.Small);
                moneyCarSmallCount++;
                break;
            case DestructibleType.MoneyCarAverage:
                MoneyTextGUI.MoneyCarDestroyed(MoneyTextGUI.MoneyCarType.Medium);
                moneyCarAverageCount++;
                break;
            case DestructibleType.MoneyCarBig:
                MoneyTextGUI.MoneyCarDestroyed(MoneyTextGUI.MoneyCarType.Big);
                moneyCarBigCount++;
                break;
            default:
                break;
        }
    }
}
