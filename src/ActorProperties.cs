/// <summary>
/// Holds the byte key named PlayerName for actor properties.
/// </summary>
public class ActorProperties
{
    public const byte PlayerName = 255;
}
