/// <summary>
/// Texture placement modes; AbsolutePosition is 0 and thus the default.
/// </summary>
public enum TexturingMode
{
	AbsolutePosition,
	TopAligned,
	BottomAligned
}
