using UnityEngine;


public class boxResizer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	

}
