/// <summary>
/// Mutable int holder, v starting at zero, that can be shared by reference.
/// </summary>
public class IntContainer
{
	public int v;

	public IntContainer()
	{
		this.v = 0;
	}
}
