/*
 * Shows a message with optional OK and Cancel buttons, and offers coroutines that wait for a
 * press, a timeout or both. Two flags drive every wait: okPressed is set by either button handler,
 * and waiting is cleared by SetOKButtonHidden, by WaitForTime and when WaitForOK ends. Because
 * SetOKButtonHidden resets both flags, each variant calls it before starting WaitForOK, which sets
 * waiting again. Several variants destroy the popup when the wait ends.
 */
using System.Collections;
using UnityEngine;

public class Popup : MonoBehaviour
{
    private bool waiting = true;
    public bool okPressed;
    public UIButton buttonOK;
    public UIButton buttonCancel;
    public SpriteText text;

    void Awake()
    {
        okPressed = false;
        // Starts with OK shown and Cancel hidden.
        SetOKButtonHidden(false, true);
    }

    void SetOKButtonHidden(bool okHidden, bool cancelHidden)
    {
        buttonOK.gameObject.SetActiveRecursively(!okHidden);
        buttonCancel.gameObject.SetActiveRecursively(!cancelHidden);
        // Resets both flags, so it must run before WaitForOK starts rather than during it, or it
        // would end the wait.
        okPressed = false;
        waiting = false;
    }

    public void OnOK()
    {
        SetOKButtonHidden(true, true);
        okPressed = true;
    }

    public void OnCancel()
    {
        // Cancel reuses the OK flag, so WaitForOK ends on either button.
        okPressed = true;
    }

    public void Display(string newText)
    {
        text.Text = newText;
        SetOKButtonHidden(true, true);
    }

    public IEnumerator DisplayAndWaitForOK(string newText)
    {
        Display(newText);
        SetOKButtonHidden(false, true);
        yield return StartCoroutine(WaitForOK());
    }

    //Waits for time and also for OK
    public IEnumerator DisplayAndWait(string newText, float time)
    {
        Display(newText);
        SetOKButtonHidden(false, true);
        StartCoroutine(WaitForOK());
        yield return null;
        // The timer runs alongside WaitForOK; whichever finishes first clears waiting and lets the
        // popup be destroyed.
        StartCoroutine(WaitForTime(time));
        yield return null;

        while (waiting)
        {
            yield return null;
        }

        if (gameObject != null)
        {
            Debug.LogError("");
            Debug.LogError("");
            Destroy(gameObject);
        }

        yield return null;
    }

    public IEnumerator DisplayAndWait(string newText)
    {
        Display(newText);
        // Nothing here starts a timer or WaitForOK. The loop ends when something else clears
        // waiting, such as OnOK through SetOKButtonHidden.
        waiting = true;

        while (waiting)
        {
            yield return null;
        }
    }

    //Waits for time and also for OK
    public IEnumerator DisplayAndWaitAndFade(string newText, float time)
    {
        Display(newText);
        // Same as the timed DisplayAndWait, but with Cancel shown too.
        SetOKButtonHidden(false, false);
        StartCoroutine(WaitForOK());
        StartCoroutine(WaitForTime(time));
        yield return null;
        while (waiting)
        {
            yield return null;
        }

        if (gameObject != null)
        {
            Debug.LogError("");
            Debug.LogError("");
            Destroy(gameObject);
        }

        yield return null;
    }

    private IEnumerator WaitForTime(float time)
    {
        yield return new WaitForSeconds(time);
        waiting = false;
    }

    public IEnumerator DisplayAndDestroyOnOK(string newText)
    {
        yield return StartCoroutine(DisplayAndWaitForOK(newText));
        Destroy(gameObject);
    }

    public IEnumerator DisplayAndWaitForCancel(string newText)
    {
        Display(newText);
        SetOKButtonHidden(true, false);
        yield return StartCoroutine(WaitForOK());
    }

    public IEnumerator DisplayAndDestroyOnCancel(string newText)
    {
        yield return StartCoroutine(DisplayAndWaitForCancel(newText));
        Destroy(gameObject);
    }

    private IEnumerator WaitForOK()
    {
        waiting = true;
        // Ends on a button press or when WaitForTime clears waiting first.
        while (!okPressed && waiting)
        {
            yield return false;
        }
        waiting = false;
    }

}
