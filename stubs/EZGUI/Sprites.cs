// Stand-in for the EZ GUI library (Unity UI plugin): sprites and sprite text, plain holders of colour, size, text and animation state.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public Color color = Color.white;
    public float width;
    public float height;

    public virtual void SetColor(Color c)
    {
        color = c;
    }

    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
    }
}

public class SimpleSprite : SpriteRoot
{
}

public class AutoSpriteBase : SpriteRoot
{
    private bool animating;

    public void PlayAnim(int index)
    {
        animating = true;
    }

    public void PauseAnim()
    {
        animating = false;
    }

    public bool IsAnimating()
    {
        return animating;
    }

    public void SetState(int index)
    {
        PlayAnim(index);
    }
}

public class PackedSprite : AutoSpriteBase
{
}

public class SpriteText : MonoBehaviour
{
    public Color color = Color.white;
    public float characterSize = 1f;
    private string text = "";

    public string Text
    {
        get { return text; }
        set { text = value == null ? "" : value; }
    }

    public Color Color
    {
        get { return color; }
        set { SetColor(value); }
    }

    public void SetColor(Color c)
    {
        color = c;
    }

    public void SetCharacterSize(float size)
    {
        characterSize = size;
    }
}
