/*
 * Floats a text label with the remote owner's Photon name above a car and scales the text with the
 * main camera's orthographic size; Setup has to be called before Update runs while names are
 * shown.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class PlayerLabelIngame : MonoBehaviour {

	private CarControlNoTorque car;

	private SpriteText spriteText;
	
	public void Awake() {
		spriteText = GetComponent<SpriteText>();
	}

	public void Setup(CarControlNoTorque ccnt) {
		car = ccnt;

		spriteText.Text = car.carControllerRemotePlayer.photonView.owner.name;
	}
	
	void Update () {
		if(GlobalVars.displayOpponentNames) {
			// For example, a camera size of 20 gives a character size of 2 and places the label
			// 0.9 + 1.4 = 2.3 units above the car.
			float characterSize = (Camera.main.orthographicSize * 0.1f);
			
			spriteText.SetCharacterSize (characterSize);
			
			transform.position = car.transform.position + new Vector3(0.0f, 0.9f + (characterSize * 0.7f), -30.0f);
			transform.rotation = Quaternion.identity;
		} else if (spriteText.characterSize != 0) {
			spriteText.SetCharacterSize (0);
		}
	}
}
