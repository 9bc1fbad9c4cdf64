/// <summary>
/// Rigidbody values to serialize, with explicit values 0 to 2.
/// </summary>
public enum OnSerializeRigidBody
{
	OnlyVelocity = 0,
	OnlyAngularVelocity = 1,
	All = 2
}
