/// <summary>
/// Holds the build version string as a compile-time constant.
/// </summary>
public static class GameInfo
{
	public const string version = "1.4.6";
}
