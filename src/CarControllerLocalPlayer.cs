/*
 * Drives the on-screen or keyboard controls for the local player's car and links the car to a
 * networked remote copy. Setup must run first: it stores the car's CarInput, creates both control
 * layouts under this object and shows the one saved under "InputConfig" (default 1). StartRace
 * applies that choice again through the PlayerInputConfig setter, which also hands the car input
 * to the active layout while RaceControl reports the race running, and then fades the controls.
 * Offset and opacity reach the layouts only by SendMessage, so a layout without those methods
 * ignores them. Finished hides both layouts and passes the time on to the remote player.
 */
using System.Collections;
using UnityEngine;

public class CarControllerLocalPlayer : CarControllerBase {

	/// <summary>
	/// Setup assigns this, so it refers to the local controller that was set up most recently.
	/// </summary>
	public static CarControllerLocalPlayer instance = null;
	
	public GameObject KeyboardInputConfig;
	public GameObject PlayerInputConfig1;
	public GameObject PlayerInputConfig2;
	
	/// <summary>
	/// Reads the saved layout number with no default, while Setup and StartRace fall back to 1.
	/// Setting it saves the number first and then shows that layout. Any number other than 1 or 2
	/// is still saved, but it only logs an error and leaves visibility unchanged.
	/// </summary>
	public int PlayerInputConfig {
		get {
			return ValteRixPlayerPrefs.GetInt("InputConfig");
		}
		set {
			ValteRixPlayerPrefs.SetInt("InputConfig", value);
			if(value == 1) {
				inputConfig1.SetActiveRecursively(true);
				inputConfig2.SetActiveRecursively(false);
				float offset = ValteRixPlayerPrefs.GetFloat("InputOffset");
				inputConfig1.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
				inputConfig1.SendMessage("SetOpacity", inputOpacity, SendMessageOptions.DontRequireReceiver);
				if (RaceControl.instance.IsRunning()) {
					// This call has no DontRequireReceiver, so Unity reports an error if the
					// active layout has no SetInput method.
					inputConfig1.SendMessage("SetInput", targetCarInput);
				}
			} else if(value == 2) {
				inputConfig1.SetActiveRecursively(false);
				inputConfig2.SetActiveRecursively(true);
				float offset = ValteRixPlayerPrefs.GetFloat("InputOffset");
				Debug.Log("TOLSTA InputOffset " + offset);
				inputConfig2.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
				inputConfig2.SendMessage("SetOpacity", inputOpacity, SendMessageOptions.DontRequireReceiver);
				if (RaceControl.instance.IsRunning()) {
					inputConfig2.SendMessage("SetInput", targetCarInput);
				}
			} else {
				Debug.LogError("Invalid input config number.");
			}
		}
	}
	
	/// <summary>
	/// Saves the offset and sends it to both layouts, including the hidden one. The setter and
	/// Setup read the saved value again whenever they show a layout.
	/// </summary>
	public void SetInputOffset(float offset) {
		ValteRixPlayerPrefs.SetFloat("InputOffset", offset);
		inputConfig1.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
		inputConfig2.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Opacity is kept only in the field and is never saved, so each Setup starts the layouts at 1.
	/// </summary>
	public void SetInputOpacity(float opacity) {
		inputOpacity = opacity;
		inputConfig1.SendMessage("SetOpacity", opacity, SendMessageOptions.DontRequireReceiver);
		inputConfig2.SendMessage("SetOpacity", opacity, SendMessageOptions.DontRequireReceiver);
	}
	
	GameObject inputConfig1;
	GameObject inputConfig2;
	private CarInput targetCarInput;
	
	public GameObject remotePlayerPrefab;
	
	public CarControllerRemotePlayer remotePlayer;
	
	/// <summary>
	/// Starts at 1 and is lowered by FadeOutInput. The setter sends it again on a layout switch, so
	/// the new layout matches the faded one.
	/// </summary>
	float inputOpacity = 1.0f;
	
	/// <summary>
	/// Lowers opacity by 0.008 every 0.1 s. From 1.0 that takes about 100 steps, roughly 10
	/// seconds. After the loop the value is set to exactly 0.2 to remove float drift.
	/// </summary>
	IEnumerator FadeOutInput() {
		while(inputOpacity > 0.2f) {
			inputOpacity -= 0.008f;
			SetInputOpacity(inputOpacity);
			yield return new WaitForSeconds(0.1f);
		}
		inputOpacity = 0.2f;
		SetInputOpacity(inputOpacity);
	}
	
	public override void Setup(int index, GameObject car) {
		base.Setup(index, car);
		instance = this;
		// The car's CarInput is handed to the layouts and is also used by CreateRemotePlayer,
		// which passes on its GameObject.
		targetCarInput = car.GetComponent<CarInput>();
		// On PC the keyboard prefab replaces the first touch layout, so layout 1 means keyboard
		// there.
		if(PlatformInfo.IsPC() && KeyboardInputConfig != null) {
			PlayerInputConfig1 = KeyboardInputConfig;
		}
		Input.multiTouchEnabled = true;
		// Both layouts are created whichever one is chosen, so a later switch only toggles their
		// visibility.
		int playerInputConfig = ValteRixPlayerPrefs.GetInt("InputConfig", 1);
		inputConfig1 = (GameObject)Instantiate(PlayerInputConfig1);
		inputConfig2 = (GameObject)Instantiate(PlayerInputConfig2);
		inputConfig1.transform.parent = transform;
		inputConfig2.transform.parent = transform;
		// Opacity is sent as 1 here because the fade only starts in StartRace. A saved number
		// other than 1 or 2 leaves both layouts as they were instantiated.
		if(playerInputConfig == 1) {
			inputConfig1.SetActiveRecursively(true);
			inputConfig2.SetActiveRecursively(false);
			float offset = ValteRixPlayerPrefs.GetFloat("InputOffset");
			inputConfig1.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
			inputConfig1.SendMessage("SetOpacity", 1f, SendMessageOptions.DontRequireReceiver);
		} else if(playerInputConfig == 2) {
			inputConfig1.SetActiveRecursively(false);
			inputConfig2.SetActiveRecursively(true);
			float offset = ValteRixPlayerPrefs.GetFloat("InputOffset");
			inputConfig2.SendMessage("SetOffset", offset, SendMessageOptions.DontRequireReceiver);
			inputConfig2.SendMessage("SetOpacity", 1f, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void StartRace() {
		base.StartRace();
		// Goes through the setter so the saved layout is shown again and can receive the car
		// input.
		PlayerInputConfig = ValteRixPlayerPrefs.GetInt("InputConfig", 1);
		StartCoroutine(FadeOutInput());
	}

	public override void Finished(float time) {
		base.Finished(time);
		// Both layouts are hidden, so no controls remain on screen after the finish.
		inputConfig1.SetActiveRecursively(false);
		inputConfig2.SetActiveRecursively(false);
		// An open pause menu is closed when the race ends.
		if(PauseGUI.isPaused) {
			PauseGUI pause = FindObjectOfType(typeof(PauseGUI)) as PauseGUI;
			if(pause != null) {
				pause.ForceClose();
			}
		}
		
		if(remotePlayer != null) {
			remotePlayer.Finished(time);
		}
	}
	
	/// <summary>
	/// Spawns the remote player over Photon from the prefab's name, at the origin in group 0. It
	/// then sets the remote player up with this controller's index and the same car, and keeps it
	/// so Finished can forward the time. Setup must have run first, because targetCarInput is set
	/// there.
	/// </summary>
	public CarControllerRemotePlayer CreateRemotePlayer() {
		// Here we request the creation of the remote player this player controls using PhotonNetwork.Instantiate() method
		remotePlayer = (PhotonNetwork.Instantiate(remotePlayerPrefab.name, Vector3.zero, Quaternion.identity, 0)).GetComponent<CarControllerRemotePlayer>();
		
		remotePlayer.Setup(index, targetCarInput.gameObject);
		
		return remotePlayer;
	}
}
