/*
 * Drives an orthographic follow camera for a target rigidbody from FixedUpdate. It finds the
 * highest enabled rail under the target, smooths that as a ground base, and sizes and places the
 * view from the target's height above that base and from its smoothed velocity. StartLag holds the
 * current view, shakes it, then eases back into live tracking, and near the finish transform the
 * view blends toward a fixed framing. PrepareCameraAnimation has to run before
 * StartingCameraAnimation, because it sets the close-up override and saves the size that the intro
 * zooms back out to. All sizes stay in a base-aspect unit until the final multiplication by
 * baseRatio times height over width.
 */
using UnityEngine;
using System.Collections;

public class CameraControl : MonoBehaviour {

	public Transform target;

	public Vector3 offset = new Vector3(0.0f, 0.0f, -50.0f);
	public float speedDamping = 2.0f;
	public float speedPredictionTime = 0.3f;
	public float heightDamping = 3.0f;
	
	public float verticalMaxCarPositionInCamera = 0.9f;
	public float startSizeX = 4.0f;
	public float velocityFactorSizeX = 0.2f;
	public float cameraSizeVariationSpeed = 1.0f;

	public float minCameraSize = 4.0f;
	public float maxCameraSize = 30.0f;
	public float positionXPerVelocityFactor = 0.1f;

	private Vector3 currentSpeedPrediction;

	private Vector3 shakeOffset = Vector3.zero;
	
	private CameraRail[] cameraRails;

	public float cameraInterpolatedBase;

	public float startShowDuration = 4.0f;
	
	public float closeupSize = 4.0f;

	private bool initialized = false;
	private bool overrideSize = false;
	private float overrideSizeValue = 0.0f;
	private Vector3 overrideOffset;

	public float cameraWaitTime = 0.5f;
	public float cameraLaggingTime = 2.0f;
	private float currentLaggingTime;
	
	private Vector2 storedCameraPosition;
	private float storedCameraSize;

	public Transform finish;

	public Vector3 finishCameraOffset = new Vector3(0.0f, 0.0f, -50.0f);
	public float finishCameraSize = 15.0f;
	public float finishRange = 50.0f;

	public float baseRatio = 1.5f;

	public float cameraXLimitFactor = 1.0f;

	float savedOrthographicSize;

	void Awake() {
		// Pushes the camera back along z before tracking starts; FixedUpdate replaces the position
		// once a target is assigned.
		transform.Translate(0.0f, 0.0f, -500.0f);
		
		// Rails are collected once here, so FixedUpdate never considers a rail created after
		// Awake.
		Object[] objects = FindSceneObjectsOfType(typeof(CameraRail));
		cameraRails = new CameraRail[objects.Length];
		
		for(int i = 0; i < objects.Length; ++i) {
			cameraRails[i] = objects[i] as CameraRail;
		}
		
		shakeOffset = Vector3.zero;
	}

	public IEnumerator PrepareCameraAnimation(Vector3 startingPosition, Vector3 startingOffset) {
		transform.position = startingPosition + offset;
		// Runs one tracking step right away so the camera is already framing the target before the
		// close-up override takes effect.
		FixedUpdate ();

		overrideSize = true;
		overrideSizeValue = closeupSize;
		overrideOffset = startingOffset;
		
		// Divides out the aspect factor that FixedUpdate applies, which puts the saved size in the
		// same base unit as overrideSizeValue. For example, baseRatio 1.5 at 1920x1080 gives a
		// factor of 0.84375, so a size of 10 is saved as about 11.85.
		savedOrthographicSize = camera.orthographicSize / (baseRatio / camera.pixelWidth * camera.pixelHeight);
		
		yield return new WaitForFixedUpdate ();
	}

	public IEnumerator StartingCameraAnimation(Vector3 startingOffset) {
		float time = startShowDuration;

		yield return new WaitForSeconds(1.0f);

		while(time > 0.0f) {
			time = Mathf.Max(0.0f, time - Time.deltaTime);

			// Cosine ease: when time equals startShowDuration the sine is -1 and the blend is 0,
			// so the offset is startingOffset. When time reaches 0 the blend is 1, so the offset
			// is zero.
			overrideOffset = Vector3.Lerp(startingOffset, Vector3.zero, Mathf.Sin((0.5f - time / startShowDuration) * Mathf.PI) * 0.5f + 0.5f);
			
			yield return 0;
		}

		while(overrideSizeValue < savedOrthographicSize) {
			// The step is sized so that zooming from closeupSize to the saved size takes about one
			// second. If the saved size is not larger than closeupSize, the loop is skipped.
			overrideSizeValue = Mathf.MoveTowards(overrideSizeValue, savedOrthographicSize, (savedOrthographicSize - closeupSize) * Time.deltaTime);
			yield return 0;
		}

		overrideSize = false;
	}

	void FixedUpdate() {

		if(!target) {
			return;
		}
		
		bool foundSomething = false;
		Vector3 targetPosition = target.position;

		float height = 0.0f;
		
		// Among enabled rails that span the target's x, keeps the highest rail height that is
		// still below the target.
		for(int i = 0; i < cameraRails.Length; ++i) {
			CameraRail rail = cameraRails[i];
			
			if(rail == null || !rail.enabled) {
				continue;
			}
			
			if(targetPosition.x >= rail.minX && targetPosition.x <= rail.maxX) {
				float railHeight = rail.GetHeightAt(targetPosition.x);
				if(railHeight < targetPosition.y) {
					
					if(!foundSomething) {
						foundSomething = true;
						height = railHeight;
					} else {
						height = Mathf.Max (height, railHeight);
					}
				}
			}
		}

		if(foundSomething) {
			// The first time a rail is found, the camera snaps to the target and the base jumps to
			// the rail height instead of easing in from zero.
			if(!initialized) {
				transform.position = targetPosition;
				cameraInterpolatedBase = height;
				initialized = true;
			}

			cameraInterpolatedBase = Mathf.Lerp(cameraInterpolatedBase, height, heightDamping * Time.deltaTime);
		}
		
		float currentHeightPosition = targetPosition.y - cameraInterpolatedBase;
		currentSpeedPrediction = Vector3.Lerp(currentSpeedPrediction, target.rigidbody.velocity, speedDamping * Time.deltaTime);
		
		// Worked example with base 0 and target y 9: 9/0.9 gives 10, and an upward speed of 10
		// adds 10*0.3 = 3, so heightPosition is 13 and sizeY is 6.5. A forward speed of 20 gives
		// sizeX = 4 + 20*0.2 = 8, so the size is 8, clamped to the range 4 to 30.
		float heightPosition = cameraInterpolatedBase + currentHeightPosition / verticalMaxCarPositionInCamera + Mathf.Max(0.0f, currentSpeedPrediction.y) * speedPredictionTime;
		float sizeY = (heightPosition - cameraInterpolatedBase) * 0.5f;
		float sizeX = startSizeX + Mathf.Max(0.0f, currentSpeedPrediction.x) * velocityFactorSizeX;
		float cameraSize = Mathf.Clamp (Mathf.Max(sizeX, sizeY), minCameraSize, maxCameraSize);
		
		// A lag has two phases. During the first cameraWaitTime seconds the view holds still and
		// shakes. For the following cameraLaggingTime seconds it eases from the stored view back
		// to live tracking.
		if(currentLaggingTime > 0.0f) {
			currentLaggingTime -= Time.deltaTime;
			
			if(currentLaggingTime < cameraLaggingTime) {

				float time = currentLaggingTime / cameraLaggingTime;
				shakeOffset = Vector3.zero;

				// time falls from 1 to 0 over this phase, so the blend starts on the stored values
				// and ends on the live ones; the stored values are overwritten on every step.
				storedCameraSize = Mathf.Lerp(cameraSize, storedCameraSize, time);
				camera.orthographicSize = storedCameraSize;

				Vector2 lastPosition = new Vector2(target.position.x + positionXPerVelocityFactor * currentSpeedPrediction.x, 
				                                   Mathf.Max(cameraInterpolatedBase + cameraSize, heightPosition - cameraSize));
				storedCameraPosition = Vector2.Lerp(lastPosition, storedCameraPosition, time);
				transform.position = offset + new Vector3(storedCameraPosition.x, storedCameraPosition.y, target.position.z) + shakeOffset;

			} else {
				// Shake amplitude falls from 2 at the start of the lag to 0 when the easing phase
				// begins.
				float time = 2.0f * (currentLaggingTime - cameraLaggingTime) / cameraWaitTime;

				camera.orthographicSize = storedCameraSize;

				shakeOffset.x = time * Random.Range(-1.0f, 1.0f);
				shakeOffset.y = time * Random.Range(-1.0f, 1.0f);

				transform.position = offset + new Vector3(storedCameraPosition.x, storedCameraPosition.y, target.position.z) + shakeOffset;
			}

		} else {
			camera.orthographicSize = cameraSize;
			
			// Look-ahead along x is velocity times a factor, limited to plus or minus cameraSize
			// times cameraXLimitFactor.
			float currentCameraVelocityX = Mathf.Clamp(positionXPerVelocityFactor * currentSpeedPrediction.x, -cameraSize * cameraXLimitFactor, cameraSize * cameraXLimitFactor);

			// The bottom edge sits at the base, unless the top edge would then fall below
			// heightPosition; in that case the view is raised to keep heightPosition at the top.
			transform.position = offset + new Vector3(target.position.x + currentCameraVelocityX, Mathf.Max(cameraInterpolatedBase + cameraSize, heightPosition - cameraSize), target.position.z) + shakeOffset;
		}


		if(finish != null) {
			// t ramps from 0 to 1 as the camera x moves from finishRange before the finish up to
			// the finish. For example, a range of 50, a finish at 1000 and a camera at 975 give t
			// = 0.5.
			float t = Mathf.Clamp01((transform.position.x + finishRange - finish.position.x) / finishRange);

			if(t > 0.0f) {
				Vector3 destination = finish.position + finishCameraOffset;
				camera.orthographicSize = Mathf.Lerp (camera.orthographicSize, finishCameraSize, t);
				Vector3 newCameraPosition = transform.position;
				// x is capped at the destination, so the camera never passes the finish framing.
				newCameraPosition.x = Mathf.Min (newCameraPosition.x, destination.x);
				newCameraPosition.y = Mathf.Lerp (newCameraPosition.y, destination.y, t);
				transform.position = newCameraPosition;
			}
		}

		// Applied after lag and finish, so the intro override wins over both.
		if(overrideSize) {
			camera.orthographicSize = overrideSizeValue;
			transform.position += overrideOffset;
		}

		// Converts from base units to the real orthographic size; every earlier size value is in
		// base units.
		camera.orthographicSize *= baseRatio / camera.pixelWidth * camera.pixelHeight;
	}

	/// <summary>
	/// Captures the current view without offset, shake or aspect factor, so both lag phases hold
	/// exactly this framing.
	/// </summary>
	public void StartLag() {
		currentLaggingTime = cameraWaitTime + cameraLaggingTime;
		storedCameraPosition = transform.position - offset - shakeOffset;
		storedCameraSize = camera.orthographicSize / (baseRatio / camera.pixelWidth * camera.pixelHeight);
	}
}
