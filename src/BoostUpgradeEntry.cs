/// <summary>
/// One level of a car's boost upgrade table; CarInstantiator copies it into CarSetupNoTorque
/// (boostDuration becomes boostTimePerFlip).
/// </summary>
[System.Serializable]
public class BoostUpgradeEntry
{
    public float boostDuration;
    public float boostForce;
}
