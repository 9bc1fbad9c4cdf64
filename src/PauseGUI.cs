/*
 * A pause overlay for a race. On creation it freezes time in single-player, pauses every playing
 * AudioSource except one named "BGM", and hooks up the Resume, Exit and Restart buttons and the
 * settings sliders. Awake sets the static isPaused flag before Start collects the sounds and reads
 * saved preferences into the slider positions. Close undoes the pause state and saves the SFX
 * volume. Resume, Back and ForceClose then replay the collected sounds and destroy the overlay,
 * while Restart and Exit hand control to a reload or the garage instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseGUI : MonoBehaviour {

    private CarControllerLocalPlayer localPlayerInstance;
    private List<AudioSource> audios;

    public AudioClip selectSound;
    public AudioClip sampleSound;

    private UISlider offsetSlider;
    private UISlider accelerometerSlider;
    private UISlider namesSlider;
    private UISlider soundSlider;

    /// <summary>
    /// Static, so other code can check it without a reference. It is cleared only in Close.
    /// </summary>
    public static bool isPaused = false;

    private bool isExiting = false;

    private void Awake() {
        if(BGMControl.instance != null) {
            BGMControl.instance.Check();
        }

        if(!RaceControl.IsMultiplayer()) {
            // Only single-player freezes time; in multiplayer the race keeps running behind the
            // menu.
            Time.timeScale = 0.0f;
        }
        isPaused = true;
    }

    // Use this for initialization
    void Start () {
        localPlayerInstance = CarControllerLocalPlayer.instance;

        // Kept off while paused and turned back on in Close and on any Resume input.
        Input.multiTouchEnabled = false;

        audios = new List<AudioSource>();
        if(!RaceControl.IsMultiplayer()) {
            Object[] audObject = GameObject.FindObjectsOfType(typeof(AudioSource));
            foreach(Object aud in audObject) {
                AudioSource _audio = (AudioSource)aud;
                // Only sources that are actually playing are paused and remembered, so resuming
                // never starts a sound that was silent before the pause.
                if(_audio != null && _audio.enabled == true && _audio.isPlaying == true && _audio.name != "BGM") {
                    audios.Add(_audio);
                    _audio.Pause();
                }
            }
        }


        IUIObject resumeButton = (IUIObject) transform.FindChild("Resume").GetComponent(typeof(IUIObject));
        resumeButton.AddInputDelegate(this.OnResumeBtnClick);

        IUIObject exitButton = (IUIObject) transform.FindChild("Exit").GetComponent(typeof(IUIObject));
        exitButton.AddInputDelegate(this.OnExitBtnClick);

        IUIObject restartButton = (IUIObject) transform.FindChild("Restart").GetComponent(typeof(IUIObject));
        restartButton.AddInputDelegate(this.OnRestartBtnClick);

        // Multiplayer has no restart, so the Resume and Exit buttons are each moved 0.6 units
        // toward the gap the removed button leaves.
        if(GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer) {
            GameObject.Destroy(restartButton.gameObject);
            resumeButton.transform.position -= new Vector3(0, 0.6f, 0);
            exitButton.transform.position += new Vector3(0, 0.6f, 0);
        }
        accelerometerSlider = transform.FindChild("AccelerometerPanel").FindChild("AccelerometerSlider").GetComponent<UISlider>();
        accelerometerSlider.AddInputDelegate(this.OnAccelerometerReleased);
        accelerometerSlider.SetValueChangedDelegate(this.OnAccelerometerChanged);
        // Slider position is 2 minus the saved config: the default config of 1 gives position 1,
        // and a config of 2 gives position 0.
        accelerometerSlider.Value = 2 - ValteRixPlayerPrefs.GetInt("InputConfig", 1);
        accelerometerSlider.defaultValue = accelerometerSlider.Value;

        namesSlider = transform.FindChild("ShowNames").FindChild("Slider").GetComponent<UISlider>();
        namesSlider.AddInputDelegate(this.OnNamesReleased);
        namesSlider.SetValueChangedDelegate(this.OnNamesChanged);
        // A saved value of 1, the default, gives position 0, which OnNamesChanged reads as "show
        // names".
        namesSlider.Value = ValteRixPlayerPrefs.GetInt("DisplayOpponentNames", 1) - 1;
        namesSlider.defaultValue = namesSlider.Value;

        soundSlider = transform.FindChild("SoundEffectsPanel").FindChild("Slider").GetComponent<UISlider>();
        soundSlider.AddInputDelegate(this.OnSoundReleased);
        soundSlider.Value = ValteRixPlayerPrefs.GetFloat("SFXVolume", 1);
        soundSlider.defaultValue = soundSlider.Value;

        // The offset panel is removed, so offsetSlider is never assigned and OnOffsetChanged must
        // check it for null.
        Destroy(this.transform.FindChild("OffsetPanel").gameObject);

        transform.position -= new Vector3(0, 1, 0);

        transform.FindChild("ShowNames").position += new Vector3(0, 2.307656f, 0);

        // Single-player has no opponents, so the names panel is dropped there.
        if(GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
            Destroy(transform.FindChild("ShowNames").gameObject);
    }

    // Update is called once per frame
    void Update () {
        // The Android Back button acts exactly like tapping Resume.
        if(AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed) {
            Close();
            foreach(AudioSource source in audios) {
                if(source == null)
                    continue;

                source.Play();
            }
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Resets global pause state without destroying anything; each caller decides about audio and
    /// destruction. The stored SFX volume is whatever AudioListener.volume holds at this moment.
    /// </summary>
    private void Close() {
        Time.timeScale = 1;
        isPaused = false; 
        Input.multiTouchEnabled = true;
        ValteRixPlayerPrefs.SetFloat("SFXVolume", AudioListener.volume);
        ValteRixPlayerPrefs.Save(false);
    }

    /// <summary>
    /// Public entry for other code to dismiss the menu the same way Resume does.
    /// </summary>
    public void ForceClose() {
        Close();
        foreach(AudioSource source in audios) {
            if(source == null)
                continue;

            source.Play();
        }
        Destroy(this.gameObject);
    }

    private void OnRestartBtnClick(ref POINTER_INFO ptr) {
        // Blocks a second tap from starting another reload while the first is under way.
        if(isExiting == true)
            return;

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            Close();

            // The click sound gets its own object that survives the scene load and removes itself
            // after the clip's length, so it is not cut off by ReloadState.
            GameObject oneshotAudio = new GameObject("one shot audio");
            DontDestroyOnLoad(oneshotAudio);
            AudioSource source = oneshotAudio.AddComponent<AudioSource>();
            source.clip = selectSound;
            source.volume = 0.5f;
            source.Play();
            Destroy(oneshotAudio, selectSound.length);
            GameManager.Instance.ReloadState();
            isExiting = true;
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
            // (0,0,1,0) is a 180° turn about z, used as a pressed look. Release, move-off or
            // cancel restores identity.
            transform.FindChild("Restart").FindChild("BotFundo").transform.rotation = new Quaternion(0, 0, 1, 0);
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
       || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            transform.FindChild("Restart").FindChild("BotFundo").transform.rotation = Quaternion.identity;

        }
    }
    private void OnExitBtnClick(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            Close();
            Destroy(this.gameObject);
            // Destroy is deferred to the end of the frame, so the sound and the garage transition
            // below still run.
            AudioSource.PlayClipAtPoint(selectSound, Vector3.zero, 0.25f);
            RaceControl.GoBackToGarage();
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
            transform.FindChild("Exit").FindChild("BotFundo").transform.rotation = new Quaternion(0, 0, 1, 0);
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
       || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            transform.FindChild("Exit").FindChild("BotFundo").transform.rotation = Quaternion.identity;

        }
    }

    private void OnResumeBtnClick(ref POINTER_INFO ptr) {
        // Runs for every pointer event on Resume, not only taps.
        Input.multiTouchEnabled = true;
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            Close();

            foreach(AudioSource source in audios) {
                if(source == null)
                    continue;

                source.Play();
            }
            Destroy(this.gameObject);
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
            transform.FindChild("Resume").FindChild("BotFundo").transform.rotation = new Quaternion(0, 0, 1, 0);
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
       || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            transform.FindChild("Resume").FindChild("BotFundo").transform.rotation = Quaternion.identity;

        }
    }

    private void OnWelrolinClick(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
            transform.FindChild("Welrolin").FindChild("BotFundo").transform.rotation = new Quaternion(0, 0, 1, 0);
        }

        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
       || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            transform.FindChild("Welrolin").FindChild("BotFundo").transform.rotation = Quaternion.identity;

        }
    }


    private void OnAccelerometerChanged(IUIObject obj) {
        int val = localPlayerInstance.PlayerInputConfig;
        // Inverse of the mapping in Start: position 0 gives config 2, and position 1 gives config
        // 1.
        int newVal = 2 - Mathf.RoundToInt((obj as UISlider).Value);
        if(val != newVal) {
            localPlayerInstance.PlayerInputConfig = newVal;
        }
    }

    private void OnAccelerometerReleased(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            // Snaps a dragged slider to the nearest whole position.
            accelerometerSlider.Value = Mathf.Round(accelerometerSlider.Value);
        } else if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // manually do the value changed
            // so that value changed only happens once
            // and only when the user intended it to
            int val = localPlayerInstance.PlayerInputConfig;
            // A tap flips the slider. At position 0, newVal is 1 and the slider moves to 1; at
            // position 1, newVal is 2 and the slider moves to 0. OnAccelerometerChanged applied to
            // the new position gives 2-(2-newVal)=newVal, so it makes no further change.
            int newVal = Mathf.RoundToInt(accelerometerSlider.Value) + 1;
            if(val != newVal) {
                localPlayerInstance.PlayerInputConfig = newVal;
            }
            accelerometerSlider.Value = 2 - newVal;
        }
    }

    /// <summary>
    /// Same flip as the tap branch of OnAccelerometerReleased, usable without a pointer event.
    /// </summary>
    private void ToggleAccelerometer() {
        int val = localPlayerInstance.PlayerInputConfig;
        int newVal = Mathf.RoundToInt(accelerometerSlider.Value) + 1;
        if(val != newVal) {
            localPlayerInstance.PlayerInputConfig = newVal;
        }
        accelerometerSlider.Value = 2 - newVal;
    }

    private void ToggleNames() {
        // Flips the global, then moves the slider to the other position: position 0 gives val 2
        // and then position 1, and position 1 gives val 1 and then position 0.
        GlobalVars.displayOpponentNames = !GlobalVars.displayOpponentNames;
        int val = 2 - Mathf.RoundToInt(namesSlider.Value);
        namesSlider.Value = val - 1;
    }

    private void OnNamesReleased(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL) {
            namesSlider.Value = Mathf.Round(namesSlider.Value);
        } else if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // val is read before ToggleNames moves the slider, so the assignment below sets the
            // same flipped position ToggleNames already chose.
            int val = 2 - Mathf.RoundToInt(namesSlider.Value);
            ToggleNames();
            namesSlider.Value = val - 1;
        }
    }

    private void OnNamesChanged(IUIObject obj) {
        // Position 0 means names are shown; any other rounded position hides them.
        GlobalVars.displayOpponentNames = Mathf.RoundToInt((obj as UISlider).Value) == 0;
    }

    private void OnOffsetChanged() {
        if(offsetSlider != null) {
            localPlayerInstance.SetInputOffset(offsetSlider.Value);
        }
    }

    private void OnSoundReleased(ref POINTER_INFO ptr) {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.CANCEL || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Plays a sample at the current listener volume so the user hears the new level once
            // the slider is let go.
            AudioSource.PlayClipAtPoint(sampleSound, Vector3.zero);
        }
    }

    private void OnSoundChanged() {
        // Looks the slider up again if the field is still null, for example when called before
        // Start.
        if(soundSlider == null) {
            soundSlider = transform.FindChild("SoundEffectsPanel").FindChild("Slider").GetComponent<UISlider>();
        }

        // This is the global listener volume that Close saves as SFXVolume.
        AudioListener.volume = soundSlider.Value;
    }
}
