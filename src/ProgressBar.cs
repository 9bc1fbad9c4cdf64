using UnityEngine;

public class ProgressBar : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<UIProgressBar>().Value = 0.3f;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
