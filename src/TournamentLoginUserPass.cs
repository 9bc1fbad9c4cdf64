/*
 * Drives the nickname-and-password tournament login screen. Start skips the screen when a rank id
 * is stored; otherwise a tap on the login button checks the field lengths, hashes the password and
 * asks the rank server for the account's id. Success stores the credentials and switches to the
 * multiplayer garage. Errors show a message for 3 s while the matching field's first child is
 * hidden. isExiting keeps the garage switch from running twice and makes further taps do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TournamentLoginUserPass : MonoBehaviour
{
    public GameObject LoginBtn;
    public UITextField nickname;
    public UITextField pass;
    public Rotate[] loadingImg;
    public SpriteText message;
    public SpriteText messagepass;

    private bool isExiting = false;

    void Start()
    {
        // Guards against running the setup after the garage switch has been requested.
        if (isExiting) return;

        foreach (Rotate img in loadingImg)
        {
            img.gameObject.active = false;
        }
        IUIObject loginButton = (IUIObject)LoginBtn.GetComponent(typeof(IUIObject));
        loginButton.AddInputDelegate(new EZInputDelegate(Login));

        // A stored rank id means the player is already signed in, so the screen is left at once.
        if (ValteRixPlayerPrefs.HasIntKey("rankid"))
        {
            GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
            GlobalVars.goToStageSelect = false;
            GameManager.Instance.GotoState(GameManager.State.Garage);
            isExiting = true;
            RankInfoConnection.GetRankInfo();
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Input delegate on the login button. A tap either starts the credential check or, when a rank
    /// id already exists, logs the transition and goes to the garage. Press flips the button's
    /// first child 180° about Z and release resets it. Once exiting, every event is ignored.
    /// </summary>
    void Login(ref POINTER_INFO ptr)
    {
        if (isExiting) return;

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            LoginBtn.transform.GetChild(0).rotation = Quaternion.identity;
            if (!ValteRixPlayerPrefs.HasIntKey("rankid"))
                StartCoroutine(GetRankID());
            else
            {
                Dictionary<string, string> par = new Dictionary<string, string>();
                par["MainMenu"] = "_to_MultiPlayer_LogedWithPass";
                IntegrationFlurry.LogEventWithParameters ("Transition", par);
                GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
                GlobalVars.goToStageSelect = false;
                GameManager.Instance.GotoState(GameManager.State.Garage);
                isExiting = true;
                RankInfoConnection.GetRankInfo();
            }
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            LoginBtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            LoginBtn.transform.GetChild(0).rotation = Quaternion.identity;
        }

    }



    private IEnumerator GetRankID()
    {

        if (isExiting) yield break;

        // Nicknames must be 2 to 10 characters; for example an 11-character name is rejected
        // before any network call.
        if (nickname.Text.Length < 2 || nickname.Text.Length > 10)
        {
            // The field's first child is hidden while the message is shown and restored after 3 s.
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            message.Text = Localization.get(Messages.WrongNickSize);
            yield return (new WaitForSeconds(3));
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            message.Text = string.Empty;
            yield break;
        }

        // Passwords must be 3 to 16 characters.
        if (pass.Text.Length > 16 || pass.Text.Length < 3)
        {
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            messagepass.Text = Localization.get(Messages.WrongPassSize);
            yield return (new WaitForSeconds(3));
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messagepass.Text = string.Empty;
            yield break;
        }

        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        foreach (Rotate img in loadingImg)
        {
            img.gameObject.active = true;
        }
        // Only a SHA-1 hash of the password with a fixed suffix appended is sent, never the plain
        // text.
        yield return (StartCoroutine(client.GetMyIDUserPass(nickname.Text, SHA1Hash.Hash(pass.Text + "RoadWarrior719652"))));
        ValterixRankResponse resp = client.getResponse(ValterixRankEnums.RankRequestType.GetMyIDUserPass);
        foreach (Rotate img in loadingImg)
        {
            img.gameObject.active = false;
        }
        // Connection failure is checked before MyID so a network error is not reported as bad
        // credentials.
        if (resp.connectionState == ValterixRankEnums.RankStateEnum.failed)
        {
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            message.Text = "Connection Failed";
            yield return (new WaitForSeconds(3));
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            message.Text = string.Empty;
            yield break;
        }
        // Only ids above zero count as success, unlike the Facebook flow, which accepts zero; a
        // salted hash of the password is then stored locally along with the rank id and nickname.
        if (resp.MyID > 0)
        {
            ValteRixPlayerPrefs.SetString("rankhashedpass", SHA1Hash.SaltedHash(pass.Text));
            CredentialManager.ResolveNewRankId(resp.MyID.ToString());
            ValteRixPlayerPrefs.SetString("rankuser", nickname.Text);
            ValteRixPlayerPrefs.Save(true);
            GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
            GlobalVars.goToStageSelect = false;
            GameManager.Instance.GotoState(GameManager.State.Garage);
            isExiting = true;
            RankInfoConnection.GetRankInfo();
        }
        else
        {
            // −5 means the nickname and password did not match; other non-positive ids end the
            // coroutine with no message shown.
            if (resp.MyID == -5)
            {

                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
                message.Text = Localization.get(Messages.WrongUserPass);
                yield return (new WaitForSeconds(3));
                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
                message.Text = string.Empty;
                yield break;
            }
        }
    }


}
