/*
 * Runs the nickname and password account-creation panel for ranked multiplayer. Start hides the
 * blocker and spinners and wires the create button. If a rank id is already stored, Start goes
 * straight to the garage. A tap either makes that same jump or runs SetRankID, which checks the
 * fields locally and sends the nickname, a hashed password and the best owned car's index to the
 * rank server. On success it queues the returned id through CredentialManager. Once isExiting is
 * set by any of these exits, later Start, input and SetRankID calls return at once.
 */
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using System;

public class TournamentCreateUserPass : MonoBehaviour
{
    public GameObject CreateBtn;
    public UITextField nickname, pass, passconf;
    public Rotate[] loadingImg;
    public SpriteText messageNick, messagePass;
    public UIButton blocker;
    public TournamentScreen tournamentScreen;
	
    /// <summary>
    /// Set when the panel has handed off to the garage; stops a second transition.
    /// </summary>
    private bool isExiting = false;

	void Start ()
    {
        if (isExiting)
            return;

        // The blocker stays hidden except while the server request runs.
        blocker.gameObject.SetActiveRecursively(false);

        foreach(var image in loadingImg)
        {
            image.gameObject.active = false;
        }
        IUIObject createbtn= (IUIObject)CreateBtn.GetComponent(typeof(IUIObject));
            createbtn.AddInputDelegate(Create);
        // A player who already has a rank id skips the form entirely.
        if (ValteRixPlayerPrefs.HasIntKey("rankid"))
        {
			
			GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
			GlobalVars.goToStageSelect = false;
			GameManager.Instance.GotoState(GameManager.State.Garage);

            isExiting = true;
            RankInfoConnection.GetRankInfo();
        }
	}

    void BlockScreen()
    {
        blocker.gameObject.SetActiveRecursively(true);
    }

    void ReleaseScreen()
    {
        blocker.gameObject.SetActiveRecursively(false);
    }

    void Create(ref POINTER_INFO ptr)
    {
        if (isExiting)
            return;

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)   
        {
            // Brief press feedback that runs alongside SetRankID.
            StartCoroutine(rotate(CreateBtn.transform.GetChild(0)));
			
			// The stored rank id is checked again at tap time, since Start checked only once.
			if(!ValteRixPlayerPrefs.HasIntKey("rankid"))
			{
				StartCoroutine(SetRankID());
			}
			else
			{
				var flurryParameters = new System.Collections.Generic.Dictionary<string,string>();
                flurryParameters["MainMenu"] = "_to_MultiPlayer_CreatedWithPass";
				IntegrationFlurry.LogEventWithParameters("Transition", flurryParameters, false);
			
			    GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
			    GlobalVars.goToStageSelect = false;
			    GameManager.Instance.GotoState(GameManager.State.Garage);
			
			    isExiting = true;
				RankInfoConnection.GetRankInfo();
			}
        }

        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            CreateBtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);

        else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
            CreateBtn.transform.GetChild(0).rotation = Quaternion.identity;
    }

    /// <summary>
    /// Flips the icon for 0.25 s and back, the same state PRESS sets.
    /// </summary>
    IEnumerator rotate(Transform button)
    {
        button.rotation = new Quaternion(0, 0, 1, 0);
        yield return new WaitForSeconds(0.25f);
        button.rotation = Quaternion.identity;
    }

    IEnumerator SetRankID()
    {
        if (isExiting)
            yield break;

        // stripping extra white spaces
        nickname.Text = nickname.Text.Trim();

        // checking if nickname and password patterns are ok
        Regex regexAlphaNumeric = new Regex("^[a-zA-Z0-9]*$");
        // Only ASCII letters and digits pass; an empty nickname also matches and is caught by the
        // length check below.
        if (!regexAlphaNumeric.IsMatch(nickname.Text))
        {
            messageNick.Text = Localization.get(Messages.UseOnlyLetterNumber);
            // Each failure hides the field's first child for 3 s while the message shows, then
            // restores both and ends without sending anything.
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            yield return new WaitForSeconds(3f);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messageNick.Text = string.Empty;
            yield break;
        }
        
        // After trimming, a nickname is accepted only at 2 to 11 characters.
        if (nickname.Text.Length > 11)
        {
            messageNick.Text = Localization.get(Messages.UseUpTo11Characters);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            yield return new WaitForSeconds(3f);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messageNick.Text = string.Empty;
            yield break;
        }
        
        if (nickname.Text.Length < 2)
        {
            messageNick.Text = Localization.get(Messages.UseMoreThan1Char);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            yield return new WaitForSeconds(3f);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messageNick.Text = string.Empty;
            yield break;
        }
        
        // A password must be 3 to 16 characters; the confirm field only has to match it exactly.
        if (pass.Text.Length > 16 || pass.Text.Length < 3)
        {
            messagePass.Text = Localization.get(Messages.WrongPassSize);
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            yield return new WaitForSeconds(3f);
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messagePass.Text = string.Empty;
            yield break;
        }
        
        if (pass.Text != passconf.Text)
        {
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            messagePass.Text = Localization.get(Messages.PasswordMismatch);
            yield return new WaitForSeconds(3f);
            pass.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messagePass.Text = string.Empty;
            yield break;
        }

        // getting MR instance
        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        Inventory inventory = Inventory.GetInstance(tournamentScreen.carInstantiator);

        // The blocker and spinners show only for the server call and are hidden again right after
        // it, whatever the result.
        BlockScreen();

        foreach (var image in loadingImg)
        {
            image.gameObject.active = true;
        }

		// The server gets SHA1Hash.Hash of the password with a fixed string appended, while the
		// local copy below uses SaltedHash, a separate path. The last argument is the index of the
		// best owned car.
		yield return StartCoroutine(client.SetMyIDUserPass(nickname.Text, SHA1Hash.Hash(pass.Text + "RoadWarrior719652"), tournamentScreen.carInstantiator.getCarIndex(inventory.BestCarOwned)));
        ValterixRankResponse resp = client.getResponse(ValterixRankEnums.RankRequestType.SetMyIDUserPass);

        ReleaseScreen();

        foreach (var image in loadingImg)
        {
            image.gameObject.active = false;
        }

        // A failed connection is reported under the nickname field.
        if (resp.connectionState == ValterixRankEnums.RankStateEnum.failed)
        {
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
            messageNick.Text = Localization.get(Messages.ConnectionFailed);
            yield return new WaitForSeconds(3f);
            nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            messageNick.Text = string.Empty;
            yield break;
        }

        // A positive MyID is the new rank id. ResolveNewRankId only queues it as pending, while
        // the user name and hashed password are written and saved here directly.
        if (resp.MyID > 0)
        {
            // saving user credentials and rank id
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
            // Only -2 and -3 get a message; any other value of 0 or below ends the coroutine with
            // no feedback.
            if (resp.MyID == -2) // rank nickname contains invalid characters
            {
                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
                messageNick.Text = Localization.get(Messages.InvalidCharacters);
                yield return new WaitForSeconds(3f);
                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
                messageNick.Text = string.Empty;
                yield break;
            }
            else if (resp.MyID == -3) // duplicated rank nickname
            {
                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(false);
                messageNick.Text = Localization.get(Messages.NicknameAlreadyExists);
                yield return new WaitForSeconds(3f);
                nickname.transform.GetChild(0).gameObject.SetActiveRecursively(true);
                messageNick.Text = string.Empty;
                yield break;
            }
        }
    }
}
