/// <summary>
/// Transform parts to serialize, from OnlyPosition (0) up to All (4).
/// </summary>
public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All
}
