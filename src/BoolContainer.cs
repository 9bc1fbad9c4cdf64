/// <summary>
/// Mutable bool holder, Value starting false, that can be shared by reference (a coroutine sets
/// it for its caller to read once it ends).
/// </summary>
public class BoolContainer
{
	public bool Value;

	public BoolContainer()
	{
		this.Value = false;
	}
}
