/*
 * An int that is never stored as itself: the value is kept XORed with a random key drawn for each
 * new value, and both are stored side by side, so a memory search for the plain number finds
 * nothing. It converts to and from int implicitly, so callers treat it as an int; default
 * (key 0, masked 0) reads as 0.
 */
public struct HideInteger
{
    private int masked;
    private int key;

    public HideInteger(int value)
    {
        key = System.Random.Shared.Next(int.MinValue, int.MaxValue);
        masked = value ^ key;
    }

    public int Value
    {
        get { return masked ^ key; }
    }

    public static implicit operator HideInteger(int value)
    {
        return new HideInteger(value);
    }

    public static implicit operator int(HideInteger h)
    {
        return h.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    public string ToString(string format)
    {
        return Value.ToString(format);
    }
}
