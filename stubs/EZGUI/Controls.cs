// Stand-in for the EZ GUI library (Unity UI plugin): controls, their input delegates and the method a control invokes; a panel tab brings its panel in.
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        NO_CHANGE,
        PRESS,
        RELEASE,
        TAP,
        MOVE,
        MOVE_OFF,
        RELEASE_OFF,
        DRAG,
        CANCEL
    }

    public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
    GameObject gameObject { get; }
    Transform transform { get; }
    void AddInputDelegate(EZInputDelegate del);
}

public interface IUIListObject : IUIObject
{
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public SpriteText spriteText;
    protected EZInputDelegate inputDelegate;
    private bool m_controlIsEnabled = true;

    public bool controlIsEnabled
    {
        get { return m_controlIsEnabled; }
        set { m_controlIsEnabled = value; }
    }

    public string Text
    {
        get { return spriteText == null ? "" : spriteText.Text; }
        set
        {
            if (spriteText == null)
            {
                // EZ GUI makes the control's text object on demand and names it "control_text".
                Transform t = transform.Find("control_text");
                spriteText = t != null ? t.GetComponent<SpriteText>() : null;
                if (spriteText == null)
                {
                    GameObject go = new GameObject("control_text");
                    go.transform.parent = transform;
                    spriteText = go.AddComponent<SpriteText>();
                }
            }
            spriteText.Text = value;
        }
    }

    public void AddInputDelegate(EZInputDelegate del)
    {
        inputDelegate += del;
    }

    // Stand-in only: a finger taps the control (press, tap, release); the method to invoke runs on the tap.
    public void Tap()
    {
        if (!AcceptsInput())
        {
            return;
        }
        SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
        SendInput(POINTER_INFO.INPUT_EVENT.TAP);
        OnTapped();
        SendInput(POINTER_INFO.INPUT_EVENT.RELEASE);
    }

    protected virtual bool AcceptsInput()
    {
        return m_controlIsEnabled && gameObject.activeInHierarchy && !UIManager.InputBlocked();
    }

    protected virtual void OnTapped()
    {
        InvokeMethod();
    }

    protected void SendInput(POINTER_INFO.INPUT_EVENT evt)
    {
        if (inputDelegate != null)
        {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = evt;
            inputDelegate(ref ptr);
        }
    }

    protected void InvokeMethod()
    {
        if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
        {
            scriptWithMethodToInvoke.SendMessage(methodToInvoke, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE
    {
        NORMAL,
        OVER,
        ACTIVE,
        DISABLED
    }

    private CONTROL_STATE state = CONTROL_STATE.NORMAL;

    public CONTROL_STATE controlState
    {
        get { return state; }
    }

    public void SetControlState(CONTROL_STATE s)
    {
        state = s;
        SetState((int)s);
    }

    protected override bool AcceptsInput()
    {
        return state != CONTROL_STATE.DISABLED && base.AcceptsInput();
    }
}

public class UIListItem : UIButton, IUIListObject
{
}

public class UIPanelTab : AutoSpriteControlBase
{
    // The panel a tap brings in; the tabs beside this one (its radio group) dismiss theirs.
    public UIPanel panel;

    protected override void OnTapped()
    {
        if (panel != null)
        {
            foreach (Transform sibling in transform.parent)
            {
                UIPanelTab tab = sibling.GetComponent<UIPanelTab>();
                if (tab != null && tab != this && tab.panel != null)
                {
                    tab.panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                }
            }
            panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        base.OnTapped();
    }
}

public class UIProgressBar : AutoSpriteControlBase
{
    private float value;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }
}

public class UITextField : AutoSpriteControlBase
{
}

public class UISlider : AutoSpriteControlBase
{
    public float defaultValue;
    private float value;
    private EZValueChangedDelegate changeDelegate;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }

    public void SetValueChangedDelegate(EZValueChangedDelegate del)
    {
        changeDelegate = del;
    }

    // Stand-in only: a finger drags the knob to a value (press, value change, release).
    public void SlideTo(float newValue)
    {
        if (!AcceptsInput())
        {
            return;
        }
        SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
        Value = newValue;
        if (changeDelegate != null)
        {
            changeDelegate(this);
        }
        InvokeMethod();
        SendInput(POINTER_INFO.INPUT_EVENT.RELEASE);
    }

    // A slider invokes its method when its value changes, not on a tap.
    protected override void OnTapped()
    {
    }
}
