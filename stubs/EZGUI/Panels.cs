// Stand-in for the EZ GUI library (Unity UI plugin): panels and their transitions (bring-in shows the panel, dismiss hides it), the panel manager and the UI manager.
using UnityEngine;

public class AnimParams
{
    public Vector3 vec;
}

public class EZTransition
{
    public AnimParams[] animParams = new AnimParams[] { new AnimParams() };
}

public class UIPanel : MonoBehaviour
{
    private EZTransition[] transitions;

    public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
    {
        if (transitions == null)
        {
            transitions = new EZTransition[6];
        }
        int i = (int)mode;
        if (transitions[i] == null)
        {
            transitions[i] = new EZTransition();
        }
        return transitions[i];
    }

    public void StartTransition(UIPanelManager.SHOW_MODE mode)
    {
        switch (mode)
        {
            case UIPanelManager.SHOW_MODE.BringInForward:
            case UIPanelManager.SHOW_MODE.BringInBack:
            case UIPanelManager.SHOW_MODE.PM_INITIALIZING:
                gameObject.SetActive(true);
                break;
            default:
                gameObject.SetActive(false);
                break;
        }
    }
}

public class UIPanelManager : MonoBehaviour
{
    public enum SHOW_MODE
    {
        BringInForward,
        BringInBack,
        DismissForward,
        DismissBack,
        PM_INITIALIZING,
        PM_DESINITIALIZING
    }

    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
}

public class UIManager : MonoBehaviour
{
    private static UIManager s_Instance;

    public bool blockInput;

    public static UIManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(UIManager)) as UIManager;
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("UIManager").AddComponent<UIManager>();
                }
            }
            return s_Instance;
        }
    }

    // True while a live UI manager blocks input; finds, never makes, one.
    internal static bool InputBlocked()
    {
        UIManager m = s_Instance != null ? s_Instance : FindObjectOfType(typeof(UIManager)) as UIManager;
        return m != null && m.blockInput;
    }
}
