/// <summary>
/// One level of a car's speed upgrade table; CarInstantiator copies it into CarSetupNoTorque.
/// </summary>
[System.Serializable]
public class SpeedUpgradeEntry
{
    public float topSpeed;
    public float topSpeedFullTorque;
    public float acceleration;
}
