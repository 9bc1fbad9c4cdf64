/*
 * Switches the friend-code panel between its redeemed and open states from the RequestedCode
 * preference each time it is enabled. Two inspector flags each write that preference once. At 10
 * or more the button is disabled and newMessage is shown; any lower value enables the button and
 * shows the invitation text.
 */
using UnityEngine;

public class RedeemCodeControl : MonoBehaviour
{
    public UIButton btn;
    public bool debug;
    public bool disableIt;
    public SpriteText message;
    public string newMessage = "You already used a friend's code! Share with others to win";

    private void Start()
    {
    }

    private void Update()
    {
        // Each flag clears itself after one write, so ticking it in the inspector saves exactly
        // once.
        if (debug)
        {
            debug = false;
            ValteRixPlayerPrefs.SetInt("RequestedCode", 1);
            ValteRixPlayerPrefs.Save(true);
        }

        if (disableIt)
        {
            disableIt = false;
            ValteRixPlayerPrefs.SetInt("RequestedCode", 0);
            ValteRixPlayerPrefs.Save(true);
        }
    }

    private void OnEnable()
    {
        if (ValteRixPlayerPrefs.GetInt("RequestedCode") >= 10)
        {
            btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            StartCoroutine(ShowCodeUsedText());
        }
        else
        {
            btn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            StartCoroutine(ShowInvitationText());
        }
    }

    public void RunCoroutine()
    {
        StartCoroutine(ShowCodeUsedText());
    }

    /// <summary>
    /// The text is set after a 0.1 second wait rather than at once in OnEnable.
    /// </summary>
    private System.Collections.IEnumerator ShowCodeUsedText()
    {
        yield return new WaitForSeconds(0.1f);
        message.Text = newMessage;
    }

    private System.Collections.IEnumerator ShowInvitationText()
    {
        yield return new WaitForSeconds(0.1f);
        message.Text = "REDEEM A FRIEND'S CODE AND BOTH WILL EARN";
    }
}
