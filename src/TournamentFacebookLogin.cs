/*
 * Drives the Facebook-based tournament sign-in screen. If a rank id is already stored it goes
 * straight to the garage. Otherwise it logs in to Facebook, asks the graph API for the user's id,
 * and then looks up or creates a rank account for that id with the entered nickname. The
 * coroutines share the response and graphRequestArrived fields, which the Facebook callbacks fill
 * in. All exits go through GoToGarage or the same garage switch, and isExiting makes that switch
 * happen once.
 */
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;
using System;

public class TournamentFacebookLogin : MonoBehaviour
{
    public GameObject CreateBtn;
    public UITextField nickname;
    public SpriteText message;
    public Rotate loadingImg;
    public UIButton blocker;
    /// <summary>
    /// Last graph-request result, written by GetFacebookInfo or the event handlers and read by
    /// GetFacebookID once graphRequestArrived is set.
    /// </summary>
    public object response;
    public bool graphRequestArrived;

    public TournamentScreen tournamentScreen;


    /// <summary>
    /// Set once the garage switch has been requested; it stops Start and GoToGarage from repeating
    /// the transition.
    /// </summary>
    private bool isExiting = false;


    private void Awake()
    {
        message.Text = string.Empty;
        loadingImg.gameObject.active = false;
    }

    private IEnumerator Start()
    {
        if (isExiting) yield break;

        message.Text = string.Empty;
        loadingImg.gameObject.active = false;
        IUIObject createButton = (IUIObject)CreateBtn.GetComponent(typeof(IUIObject));
        // The Create button reports all its pointer events to Create, which tells taps apart from
        // press and release.
        createButton.AddInputDelegate(new EZInputDelegate(Create));


        // A stored rank id means the account already exists, so the screen switches to the garage
        // without giving the reward that GoToGarage would grant.
        if (ValteRixPlayerPrefs.HasIntKey("rankid"))
        {
            GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
            GlobalVars.goToStageSelect = false;
            GameManager.Instance.GotoState(GameManager.State.Garage);
            isExiting = true;
            RankInfoConnection.GetRankInfo();
        }
        else
        {
            if (!ValteRixPlayerPrefs.HasStringKey("facebookid"))
            {
                BlockScreen();
                // This timer lifts the blocker and hides the spinner after 5 s whatever happens,
                // so a slow login cannot leave the screen blocked; the direct ReleaseScreen
                // afterwards covers a login that finishes sooner.
                StartCoroutine(ReleaseScreen(5f));
                yield return(StartCoroutine(GetFacebookID()));
                ReleaseScreen();
            }
        }
    }

    private void BlockScreen()
    {
        blocker.gameObject.active = true;
    }
    private void ReleaseScreen()
    {
        blocker.gameObject.active = false;
    }
    private IEnumerator ReleaseScreen(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        loadingImg.gameObject.active = false;
        ReleaseScreen();
    }

    /// <summary>
    /// Logs in, reads the Facebook id from the "me" graph request, then asks the rank server for an
    /// account tied to that id. When one exists it stores the rank id and username, posts the
    /// profile with those added, and goes to the garage with the reward. Every other outcome only
    /// hides the spinner and clears the message.
    /// </summary>
    private IEnumerator GetFacebookID()
    {
        loadingImg.gameObject.active = true;
        if (!ValteRixPlayerPrefs.HasStringKey("facebookid"))
        {
            // Cleared before each request so the wait loop below stops only on this request's
            // answer.
            graphRequestArrived = false;
            yield return(StartCoroutine(IntegrationFacebook.LoginSimple()));
            if (IntegrationFacebook.IsLoggedIn())
            {
                Debug.Log("DEVLOG IntegrationFacebook.IsLoggedIn() = " + IntegrationFacebook.IsLoggedIn());
                // The handlers unregister themselves after one completion or failure, so
                // registering on each attempt does not stack them.
                RegisterFacebookGraphReqCallbacks();
                // login has succeeded
                Facebook.instance.graphRequest("me", HTTPVerb.GET, GetFacebookInfo);
                message.Text = "Fetching Facebook ID";

                // Yields one frame at a time until GetFacebookInfo or one of the event handlers
                // sets the flag.
                while (!graphRequestArrived)
                    yield return null;
            }
            else
            {
                Debug.Log("DEVLOG IntegrationFacebook.IsLoggedIn() = " + IntegrationFacebook.IsLoggedIn());
                Debug.Log("DEVLOG Login failed");

            }

            
            if (response != null)
            {
                Dictionary<string, object> responseDictionary = response as Dictionary<string, object>;
                // Without an "id" entry nothing can be linked, so the coroutine stops here with
                // the spinner hidden.
                if (!responseDictionary.ContainsKey("id"))
                {
                    loadingImg.gameObject.active = false;
                    yield break;
                }

                string id = responseDictionary["id"].ToString();
                CredentialManager.ResolveNewFacebookId(id);
                message.Text = Localization.get (Messages.FetchingRankID);
                yield return new WaitForSeconds(0.1f);
                // The rank server takes the Facebook id as a 64-bit number, so the id string is
                // parsed before the request.
                yield return StartCoroutine(ValterixRankClientManager.Instance.GetMyIDFace(Int64.Parse(id)));
                ValterixRankResponse resp = ValterixRankClientManager.Instance.getResponse(ValterixRankEnums.RankRequestType.GetMyIDFace);
                // A non-negative MyID means an account already exists for this Facebook id; in any
                // other case the coroutine falls through and GetRankID must create the account.
                if (resp.MyID >= 0)
                {
                    CredentialManager.ResolveNewRankId(resp.MyID.ToString());
                    nickname.Text = resp.username;
                    ValteRixPlayerPrefs.SetString("rankuser", resp.username);
                    ValteRixPlayerPrefs.Save(true);
                    responseDictionary["rankid"] = resp.MyID;
                    responseDictionary["rankuser"] = resp.username;
                    // The post's result is only logged; the garage switch that follows runs
                    // whether it succeeded or not.
                    yield return StartCoroutine(RWNodePost(responseDictionary.toJson()));
                    GoToGarage(true);
                    //so we don t try to do stuff after destroying this gameobject
                    yield return null;
                }
            }
            else
            {
                Debug.Log("DEVLOG response = null");
            }

            loadingImg.gameObject.active = false;
        }
        yield return new WaitForSeconds(0.1f);

        message.Text = string.Empty;
        loadingImg.gameObject.active = false;
    }

    /// <summary>
    /// Posts the JSON body with a JSON content-type header and waits for the reply, which is only
    /// printed; an error does not stop the caller.
    /// </summary>
    private IEnumerator RWNodePost(string json)
    {
        Hashtable postHeader = new Hashtable();
        postHeader["Content-Type"] = "application/json";
        WWW post = new WWW("http://social-datastore.example/ReceiveJSON",System.Text.Encoding.UTF8.GetBytes(json), postHeader);
        yield return post;
        if (post.error == null)
        {
            print("DEVLOG post " + post.text);
        }
        else
        {
            print("DEVLOG error " + post.error);
        }
        yield return null;
    }


    /// <summary>
    /// Copies the string's UTF-16 code units raw, two bytes per char, so "abc" gives 6 bytes with
    /// no encoding step.
    /// </summary>
    static byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }


    /// <summary>
    /// Completion callback of the "me" graph request. It stores the result even when error is set
    /// and raises the flag that ends the wait loop.
    /// </summary>
    private void GetFacebookInfo(string error, object obj)
    {
        print("DEVLOG MSN = " + error);
        response = obj;
        graphRequestArrived = true;
    }

    private void ExtendAccessSuccessful(System.DateTime time)
    {
        Debug.Log("*************************Received");
    }
    private void ExtendAccessFailed()
    {
        Debug.Log("*************************Failed");
    }

    /// <summary>
    /// Creates or fetches the rank account for the stored Facebook id using the entered nickname.
    /// Each rejection shows a localized message for 3 s and then releases the screen.
    /// </summary>
    private IEnumerator GetRankID()
    {
        CreateBtn.transform.rotation = Quaternion.identity;
        // Nicknames must be 2 to 11 characters; for example "A" fails here and a 12-character name
        // fails below.
        if (nickname.Text.Length < 2)
        {
            message.Text = Localization.get(Messages.UseMoreThan1Char);
            loadingImg.gameObject.active = false;
            yield return (new WaitForSeconds(3));
            message.Text = string.Empty;
            ReleaseScreen();
            yield break;
        }
        if (nickname.Text.Length > 11)
        {
            message.Text = Localization.get (Messages.UseUpTo11Characters);
            loadingImg.gameObject.active = false;
            yield return(new WaitForSeconds(3));
            message.Text = string.Empty;
            ReleaseScreen();
            yield break;
        }
        // GetMyIDFace and SetMyIDFace both need the numeric Facebook id, so nothing can proceed
        // until it has been saved.
        if (!ValteRixPlayerPrefs.HasStringKey("facebookid"))
        {
            print("must get fb id first");
            ReleaseScreen();
            yield break;
        }
        loadingImg.gameObject.active = true;
        Int64 id = Int64.Parse(ValteRixPlayerPrefs.GetString("facebookid"));
        ValterixRankClientManager client = ValterixRankClientManager.Instance;
        yield return(StartCoroutine(client.GetMyIDFace(id)));
        ValterixRankResponse resp = client.getResponse(ValterixRankEnums.RankRequestType.GetMyIDFace);
        if (resp.connectionState == ValterixRankEnums.RankStateEnum.failed)
        {
            message.Text = Localization.get (Messages.ConnectionFailed);
            loadingImg.gameObject.active = false;
            yield return(new WaitForSeconds(3));
            message.Text = string.Empty;
            ReleaseScreen();
            yield break;
        }
        loadingImg.gameObject.active = false;
        // An existing account is reused: its id and username replace the entered nickname and the
        // garage switch starts.
        if (resp.MyID >= 0)
        {
            CredentialManager.ResolveNewRankId(resp.MyID.ToString());
            nickname.Text = resp.username;
            ValteRixPlayerPrefs.SetString("rankuser", resp.username);
            ValteRixPlayerPrefs.Save(true);
            GoToGarage(true);
            yield return null;
        }
        Inventory inventory = Inventory.GetInstance(tournamentScreen.carInstantiator);
        loadingImg.gameObject.active = true;
        // Registers the nickname together with the index of the best car the player owns, so the
        // garage car list must be ready through tournamentScreen.
        yield return(StartCoroutine(client.SetMyIDFace(id, nickname.Text, tournamentScreen.carInstantiator.getCarIndex(inventory.BestCarOwned))));
        resp = client.getResponse(ValterixRankEnums.RankRequestType.SetMyIDFace);
        loadingImg.gameObject.active = false;
        // Success needs both a non-negative id and a fetched state; a valid id without that state
        // falls through to the error branches.
        if (resp.MyID >= 0 && resp.state == ValterixRankEnums.RankStateEnum.fetched)
        {
            CredentialManager.ResolveNewRankId(resp.MyID.ToString());
            ValteRixPlayerPrefs.SetString("rankuser", nickname.Text);
            ValteRixPlayerPrefs.Save(true);

            Dictionary<string, string> par = new Dictionary<string, string>();
            par["MainMenu"] = "_to_MultiPlayer_CreatedWithFace";
            IntegrationFlurry.LogEventWithParameters ("Transition", par);

            GoToGarage(true);
        }
        else
        {
            // The server signals errors through negative ids: −1 means the nickname size was
            // rejected and −2 means the nickname is taken.
            if (resp.MyID == -1)
            {
                message.Text = Localization.get(Messages.WrongNickSize);
                yield return(new WaitForSeconds(3));
                message.Text = string.Empty;
                ReleaseScreen();
                yield break;
            }
            if (resp.MyID == -2)
            {
                message.Text = Localization.get(Messages.NicknameAlreadyExists);

                yield return(new WaitForSeconds(3));
                message.Text = string.Empty;
                ReleaseScreen();
                yield break;
            }
        }
        // Reached on success and on error codes other than −1 and −2; the message is cleared after
        // 3 s and the nickname field is enabled again.
        yield return(new WaitForSeconds(3));
        message.Text = string.Empty;

        nickname.controlIsEnabled = true;
    }
    /// <summary>
    /// Handles a Create tap. It blocks the screen with the 5 s safety release, gets the Facebook id
    /// if needed, then creates the rank account or goes straight to the garage when both ids are
    /// already stored.
    /// </summary>
    private IEnumerator tryLog()
    {
        BlockScreen();
        StartCoroutine(ReleaseScreen (5f));

        if (!ValteRixPlayerPrefs.HasStringKey("facebookid"))
        {
            yield return(StartCoroutine(GetFacebookID()));
            if (!ValteRixPlayerPrefs.HasIntKey("rankid"))
            {
                // GetFacebookID may already have found an account and saved a rank id, so this
                // check is made again after it returns.
                yield return(StartCoroutine(GetRankID()));
            }
        }
        else
        {
            if (!ValteRixPlayerPrefs.HasIntKey("rankid"))
            {
                StartCoroutine(GetRankID());
            }
            else
            {
                GoToGarage(true);
            }
        }
    }

    /// <summary>
    /// Input delegate for the Create button. A press flips its first child 180° about Z, release or
    /// drag resets it, and a tap plays a short flip and starts the login flow.
    /// </summary>
    void Create(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            StartCoroutine(rotate(CreateBtn.transform.GetChild(0)));
            StartCoroutine(tryLog());
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            CreateBtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF ||
            ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            CreateBtn.transform.GetChild(0).rotation = Quaternion.identity;
        }
    }

    private IEnumerator rotate(Transform button)
    {
        button.rotation = new Quaternion(0, 0, 1, 0);
        yield return(new WaitForSeconds(0.25f));
        button.rotation = Quaternion.identity;
    }

    #region facebook

    /// <summary>
    /// Subscribes to the static graph-request events as well as passing a callback, so whichever
    /// path reports first ends the wait in GetFacebookID.
    /// </summary>
    void RegisterFacebookGraphReqCallbacks()
    {


        Debug.LogError("registered");
        FacebookManager.graphRequestCompletedEvent += facebookReceivedCustomRequest;
        FacebookManager.graphRequestFailedEvent += facebookCustomRequestFailed;
    }

    void UnregisterFacebookGraphCallbacks()
    {
        Debug.LogError("unregistered");
        FacebookManager.graphRequestCompletedEvent -= facebookReceivedCustomRequest;
        FacebookManager.graphRequestFailedEvent -= facebookCustomRequestFailed;
    }

    void facebookReceivedCustomRequest(object obj)
    {
        response = obj;

        graphRequestArrived = true;

        UnregisterFacebookGraphCallbacks();

    }

    /// <summary>
    /// A failure still raises the flag so the wait loop ends; the null response then leads to the
    /// "response = null" branch.
    /// </summary>
    void facebookCustomRequestFailed(P31Error error)
    {
        graphRequestArrived = true;

        response = null;

        UnregisterFacebookGraphCallbacks();
    }


    /// <summary>
    /// Switches to multiplayer garage mode once and starts the rank-info fetch. With giveReward it
    /// adds 20 multiplayer money to the stored balance, which starts from GlobalVars.initialMP when
    /// none is saved; for example 100 becomes 120.
    /// </summary>
    private void GoToGarage(bool giveReward)
    {

        if (isExiting) return;
        GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
        GlobalVars.goToStageSelect = false;
        GameManager.Instance.GotoState(GameManager.State.Garage);
        isExiting = true;
        RankInfoConnection.GetRankInfo();


        if (giveReward)
        {
            int cashTemp = ValteRixPlayerPrefs.GetInt("MPMoney", GlobalVars.initialMP);
            cashTemp += 20;
            ValteRixPlayerPrefs.SetInt("MPMoney", cashTemp);
            ValteRixPlayerPrefs.Save(true);
        }
    }

    #endregion

}
