/*
 * Scrolls a background with the camera: x wraps the texture offset and y moves the object
 * vertically within limits.
 */
using UnityEngine;
 
public class ScrollingBackground : MonoBehaviour
{
	public Vector2 scrollingFactor = new Vector2(0.1f,0.1f);
	public Camera mainCamera;
	public Vector2 zeroPosition;
	public float maxY = Mathf.Infinity;
	public float minY = Mathf.NegativeInfinity;
	public float relativeOffset	= 0.0f;
	public float relativeHeight = 1.0f;
	
	Transform cameraTransform;
	Material backgroundMaterial;
	Transform backgroundTransform;
	
	void Start()
	{
		if (renderer)
		{
			backgroundMaterial = renderer.material;
		}
		backgroundTransform = transform;
		
		// Falls back to Camera.main. If both are missing, the next line throws.
		if ( mainCamera == null )
			mainCamera = Camera.main;
		
		cameraTransform = mainCamera.transform;

		UpdatePosition ();
	}
	
	public void UpdatePosition ()
	{
		Vector3 g_pTransform = cameraTransform.position;
		
		if (backgroundMaterial)
		{
			// Repeat keeps the offset in [0,1). A camera x of 25, a zero point of 5 and a factor
			// of 0.1 give 2.0, which wraps to 0.
			backgroundMaterial.mainTextureOffset = new Vector2(Mathf.Repeat((g_pTransform.x - zeroPosition.x) * scrollingFactor.x, 1), -0.01f);
		}
		
		// A camera y of 12, a zero point of 2, a factor of 0.1 and no offset give 1, which is then
		// clamped to minY..maxY.
		float position = Mathf.Clamp((g_pTransform.y - zeroPosition.y) * scrollingFactor.y + relativeOffset, minY, maxY);
		
		// Local position is used, so the height is relative to the parent.
		backgroundTransform.localPosition = new Vector3(0, position, backgroundTransform.localPosition.z);
	}

	void Update ()
	{
		UpdatePosition ();
	}
}
