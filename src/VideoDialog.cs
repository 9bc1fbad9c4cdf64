/*
 * Runs the reward-video dialog as a small state machine. Creating the dialog mutes and stops the
 * shared background music, then picks the preferred video and offers it. Playing falls through to
 * lower-priority suppliers until one starts. Update then polls the playing video, granting
 * mpReward MP for each one watched to the end and offering another. Close resumes the music and
 * destroys the dialog, and finding no videos at all closes it at once.
 */
using System;
using UnityEngine;
using System.Collections;

public class VideoDialog : MonoBehaviour
{
    public SpriteText text; ///Not disabled
    public SpriteText text2; ///Disabled
    public SpriteText text2Shadow; ///Disabled

    public GameObject playButton;

    public Transform textsTransform;
    public IPromotionalVideo promotionalVideo;

    /// <summary>
    /// MP granted per fully watched video, also shown in the offer texts, e.g. "EARN MP 10".
    /// </summary>
    public const int mpReward = 10;

    VideoSupplier currentVideoPlayed = VideoSupplier.Invalid;
    /// <summary>
    /// Position in the supplier chain of the current video, passed by ref in
    /// LoadVideoAndChangeState; retries start one past it.
    /// </summary>
    private int currentVideoPriority;
    State state;
    float stateTimer;

    enum State
    {
        STARTING,
        CLOSED,
        OFFERING_FIRST,
        PLAYING_VIDEO,
        OFFERING_SECOND_OR_MORE,
        NO_VIDEOS,
        NO_MORE_VIDEOS,
    };

    public VideoDialog Create()
    {
        // Instantiate copies this dialog's whole object; the copy's Awake runs during the call, so
        // the music stops as soon as Create returns.
        GameObject g = (GameObject)Instantiate(gameObject);  

        return g.GetComponent<VideoDialog>();
    }

    void SetTexts(string topText, string bottomText)
    {
        text.Text = topText;
        text2.Text = bottomText;
        text2Shadow.Text = bottomText;
    }

    void Start()
    {
        // Stops the repeating Check so BGMControl does not restart the music while the dialog is
        // open; Close registers it again.
        BGMControl bgm = FindObjectOfType(typeof(BGMControl)) as BGMControl;
        if (bgm)
        {
            bgm.CancelInvoke("Check");
            BGMControl.sharedAudioSource.Stop();
        }
    }

    void Awake()
    {
        BGMControl.sharedAudioSource.volume = 0; //set before Start() so checks are not done
        BGMControl.sharedAudioSource.Stop();
        SetState(State.STARTING);
        // The first load decides between offering a video and the NO_VIDEOS state, which closes
        // the dialog straight away.
        LoadVideoAndChangeState(true);
    }

    void LoadVideoAndChangeState(bool first, int start = 0)
    {
        // A null result means no supplier at or after start has a video; first chooses which empty
        // state or offer text follows.
        promotionalVideo = PromotionalVideoSupplier.CreateVideo(ref currentVideoPriority, start);
        if (promotionalVideo == null)
        {
            if (first)
                SetState(State.NO_VIDEOS);
            else
                SetState(State.NO_MORE_VIDEOS);

            return;
        }

        currentVideoPlayed = promotionalVideo.GetSupplier();

        Debug.Log("Next video is from " + currentVideoPlayed);

        if (first)
            SetState(State.OFFERING_FIRST);
        else
            SetState(State.OFFERING_SECOND_OR_MORE);

    }

    /// <summary>
    /// Every change resets stateTimer and updates the button and texts; entering NO_VIDEOS also
    /// closes and destroys the dialog, so the state ends as CLOSED.
    /// </summary>
    void SetState(State state)
    {
        stateTimer = 0;
        this.state = state;

        switch (state)
        {
            case State.STARTING:
                playButton.SetActiveRecursively(false);
                SetTexts("LOADING", string.Empty);
                break;

            case State.PLAYING_VIDEO:
                playButton.SetActiveRecursively(false);
                SetTexts("STARTING VIDEO", string.Empty);
                break;

            case State.OFFERING_FIRST:
                playButton.SetActiveRecursively(true);
                SetTexts("WATCH A VIDEO", earnMpString);
                break;

            case State.OFFERING_SECOND_OR_MORE:
                playButton.SetActiveRecursively(true);
                SetTexts(
                        "YOU HAVE EARNED MP [AMOUNT]! ANOTHER VIDEO?".Replace("[AMOUNT]", mpReward.ToString()),
                        earnMpString
                    );
                break;

            case State.NO_MORE_VIDEOS:
                playButton.SetActiveRecursively(false);
                // Both empty states move the text block to local y = 1, keeping its x and z.
                textsTransform.localPosition = new Vector3(
                    textsTransform.localPosition.x,
                    1f,
                    textsTransform.localPosition.z
                    );
                SetTexts(
                        ("YOU HAVE EARNED MP [AMOUNT]!\nLOADING MORE VIDEOS\nCHECK AGAIN IN A FEW MOMENTS.").Replace("[AMOUNT]", mpReward.ToString()),
                        string.Empty
                        );
                break;

            case State.NO_VIDEOS:
                playButton.SetActiveRecursively(false);
                textsTransform.localPosition = new Vector3(
                    textsTransform.localPosition.x,
                    1f,
                    textsTransform.localPosition.z
                    );
                SetTexts(
                        "LOADING VIDEOS\nCHECK AGAIN IN A FEW MOMENTS",
                        string.Empty
                        );
                print("no video available");

                // OnClose accepts NO_VIDEOS, so this state always leads to Close.
                OnClose();
                break;

            case State.CLOSED:
                SetTexts(string.Empty, string.Empty);
                break;
        }
    }

    private string earnMpString
    {
        get
        {
            return "EARN MP [AMOUNT]".Replace("[AMOUNT]", mpReward.ToString());
        }
    }

    /// <summary>
    /// Close requests are ignored while STARTING, PLAYING_VIDEO or already CLOSED, so a video in
    /// progress is not interrupted.
    /// </summary>
    void OnClose()
    {
        if (state == State.OFFERING_FIRST ||
            state == State.OFFERING_SECOND_OR_MORE ||
            state == State.NO_MORE_VIDEOS ||
            state == State.NO_VIDEOS)
            Close();
    }

    IEnumerator PlayAndroid()
    {   
        // Only an offering state may start playback; any other state falls to NO_VIDEOS and closes
        // the dialog.
        if (state == State.OFFERING_FIRST || state == State.OFFERING_SECOND_OR_MORE)
        {
            if (promotionalVideo == null)
            {
                Debug.LogError("No promotional video.");
                SetState(State.NO_VIDEOS);
                yield break;
            }

            BoolContainer videoPlayed = new BoolContainer();
            bool first = state == State.OFFERING_FIRST;

            yield return StartCoroutine(promotionalVideo.Play(videoPlayed));

            // For example, if the video at position 0 fails to start, positions 1 up to
            // VideoSupplier.Number - 1 are tried in turn until Play reports success.
            int i = currentVideoPriority + 1;
            //If this video didn't work, try the next one down the chain (no reward was earned on the way)
            for (; !videoPlayed.Value && i < (int)VideoSupplier.Number; i++)
            {
                LoadVideoAndChangeState(first, i);
                // When no later supplier has a video, LoadVideoAndChangeState has already switched
                // to an empty state, so the coroutine just ends.
                if (promotionalVideo == null)
                    yield break;

                yield return StartCoroutine(promotionalVideo.Play(videoPlayed));
            }                     

            // Update polls the video only in PLAYING_VIDEO; if nothing started, the check below
            // replaces this state with NO_VIDEOS at once.
            SetState(State.PLAYING_VIDEO);

            if (!videoPlayed.Value)
            {
                Debug.LogError("Error trying to play video");
                SetState(State.NO_VIDEOS);
            }
        }
        else
        {
            Debug.LogError("Wrong state when trying to play video");
            SetState(State.NO_VIDEOS);
        }
    }

    /// <summary>
    /// Repeats the steps of PlayAndroid exactly.
    /// </summary>
    IEnumerator PlayIOS()
    {        
        if (state == State.OFFERING_FIRST || state == State.OFFERING_SECOND_OR_MORE)
        {
            if (promotionalVideo == null)
            {
                Debug.LogError("No promotional video.");
                SetState(State.NO_VIDEOS);
                yield break;
            }

            BoolContainer videoPlayed = new BoolContainer();
            bool first = state == State.OFFERING_FIRST;

            yield return StartCoroutine(promotionalVideo.Play(videoPlayed));

            int i = currentVideoPriority + 1;
            //If this video didn't work, try the next one down the chain (no reward was earned on the way)
            for (; !videoPlayed.Value && i < (int)VideoSupplier.Number; i++)
            {
                LoadVideoAndChangeState(first, i);
                if (promotionalVideo == null)
                    yield break;

                yield return StartCoroutine(promotionalVideo.Play(videoPlayed));
            }                     

            SetState(State.PLAYING_VIDEO);

            if (!videoPlayed.Value)
            {
                Debug.LogError("Error trying to play video");
                SetState(State.NO_VIDEOS);
            }
        }
        else
        {
            Debug.LogError("Wrong state when trying to play video");
            SetState(State.NO_VIDEOS);
        }
    }

    void OnPlay()
    {
        System.GC.Collect();

        // Playback goes through PlayAndroid after a forced garbage collection.
        StartCoroutine(PlayAndroid());
    }

    void Update()
    {
        stateTimer += Time.deltaTime;

        switch (state)
        {
            case State.PLAYING_VIDEO:
                Debug.Log("Video Playing!");

                if (promotionalVideo == null)
                {
                    Debug.LogError("Error while playing video!");
                    Close();
                    break;
                }

                // Only a full view pays mpReward and offers the next video; any other ending
                // closes the dialog.
                if (promotionalVideo.HasFinished())
                {                    
                    Debug.Log("Video Finished!");

                    if (promotionalVideo.WasWatchedUntilTheEnd())
                    {
                        Debug.Log("Video Watched!");

                        Money.Instance.UpdateMPMoney(mpReward);                        

                        //Load next video
                        LoadVideoAndChangeState(false);
                    }
                    else
                    {
                        Debug.Log("Did not watch until the end");
                        Close();
                        break;
                    }
                }

                break;
        }
    }

    void Close()
    {
        // Plays the shared source and runs Check now and every second, undoing Start; the volume
        // zeroed in Awake returns through BGMControl's Update fade toward targetVolume.
        BGMControl bgm = FindObjectOfType(typeof(BGMControl)) as BGMControl;
        if (bgm)
        {   
            BGMControl.sharedAudioSource.Play();
            bgm.Check();
            bgm.InvokeRepeating("Check", 1, 1);
        }
        SetState(State.CLOSED);
        Destroy(gameObject);
    }
}
