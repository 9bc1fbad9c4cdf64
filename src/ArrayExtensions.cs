/// <summary>
/// Extension methods for arrays.
/// </summary>
public static class ArrayExtensions
{
	/// <summary>
	/// Sets v to a[i] and returns true when i is a valid index; otherwise returns false and leaves
	/// v as it was, so the caller's default stands.
	/// </summary>
	public static bool TryGetElement(this int[] a, int i, ref int v)
	{
		if (i < 0 || i >= a.Length)
		{
			return false;
		}
		v = a[i];
		return true;
	}
}
