/// <summary>
/// One level of a car's armor upgrade table; CarInstantiator sets Destructible.maxLife from it.
/// </summary>
[System.Serializable]
public class HealthUpgradeEntry
{
    public int health;
}
