/*
 * Reports the Android Back, Menu and Home keys as one of four press states by comparing each key's
 * current state with the state recorded in the previous frame. Reading any of the three properties
 * creates, on first use, a hidden GameObject named "HardwareButtonsReader" that carries this
 * component and survives scene loads, so its LateUpdate keeps recording the last states.
 */
using UnityEngine; using System.Collections;

public class AndroidHardButtons : MonoBehaviour
{
	public enum ButtonState
	{
		Released = 0 // No state at update
		,JustReleased = 1 // Button updated to released
		,Pressed = 3 // No state at update
		,JustPressed = 2 // Button updated to pressed
    }
	
	static bool BackLast = false;
	static bool MenuLast = false;
	static bool HomeLast = false;
	
    public static ButtonState Back
    {
        get
        {
			if (_instance == null) _instance = Instance;
			
			bool cur = Input.GetKey(KeyCode.Escape);
			// The current state adds 2 and the last state adds 1, which gives the enum values:
			// held in both frames gives 2+1=3 (Pressed), down now but up last frame gives 2
			// (JustPressed), and up now but down last frame gives 1 (JustReleased).
			return (ButtonState)((cur ? 2 : 0) + (BackLast ? 1 : 0));
        }
    }
    public static ButtonState Menu
    {
        get
        {
			if (_instance == null) _instance = Instance;
			
			bool cur = Input.GetKey(KeyCode.Menu);
			return (ButtonState)((cur ? 2 : 0) + (MenuLast ? 1 : 0));
        }
    }
    public static ButtonState Home
    {
        get
        {
			if (_instance == null) _instance = Instance;
			
			bool cur = Input.GetKey(KeyCode.Home);
			return (ButtonState)((cur ? 2 : 0) + (HomeLast ? 1 : 0));
        }
    }

    static private GameObject _instance = null;
    public static GameObject Instance
    {
        get
        {
			if (_instance == null)
			{
				_instance = new GameObject("HardwareButtonsReader");
				_instance.AddComponent<AndroidHardButtons>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update, so property reads made during Update compare against the
    /// previous frame.
    /// </summary>
    private void LateUpdate()
    {
		MenuLast = Input.GetKey(KeyCode.Menu);
		HomeLast = Input.GetKey(KeyCode.Home);
		BackLast = Input.GetKey(KeyCode.Escape);
    }
}
