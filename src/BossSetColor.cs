using UnityEngine;

public class BossSetColor : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        gameObject.GetComponent<PackedSprite>().SetColor(gameObject.GetComponent<PackedSprite>().color);
	    
	}
}
