using UnityEngine;

public class pauseCallerScript : MonoBehaviour {
	public GameObject PauseScreen;


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI() {
		if (GUI.Button (new Rect (10,10,150,100), "I am a button")) {
			print ("You clicked the button!");
			Instantiate(PauseScreen);
			
		}
	}
}
