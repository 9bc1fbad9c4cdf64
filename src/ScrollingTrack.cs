using UnityEngine;

public class ScrollingTrack : MonoBehaviour {
	public Vector2 scrollingFactor = new Vector2(0.1f, 0.1f);
	
	private Material mat;
	public Transform wheel;
	
	// Use this for initialization
	void Start () {
		if(renderer) {
			mat = renderer.material;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(mat && wheel) {
			mat.mainTextureOffset = new Vector2 (Mathf.Repeat(-wheel.rotation.eulerAngles.z/360f, 1.0f), 0);
		}
	}
}
