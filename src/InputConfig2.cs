/*
 * Turns device tilt, HUD button touches and hardware keys into car inputs every frame. Update
 * raycasts each live touch through HudCamera to find the brake and shoot buttons, reads the
 * accelerometer for a steering target flipped by the last landscape side, handles pause, rolls or
 * resets the camera, then calls ApplyInputs. Accel only flips the flag that decides the camera
 * roll. Update2 and Update3 are alternative steering calculations that write input.rotate
 * directly.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class InputConfig2 : InputConfigBase
{
	bool crazyCamera = false;
	GameObject mainCamera;

	public float minAngleToMove = 10f, // when > 0, will determine an angle that will start to your car
		maxAngleToMove = 70f, // when angle will be greather than maxAngleToMove, sensitivity will not increase
		sensitivity = 100f;

	DeviceOrientation lastValidOrientation = DeviceOrientation.LandscapeLeft;

	protected override void Start ()
	{
		base.Start();
		mainCamera = Camera.main.gameObject;
		crazyCamera = false;
	}

	void Update2()
	{
		// plane - axes are along bubble's rules ( X - vertical, Y - horizontal ), not unity's ( X - horizontal, Y - vertical)
		float ang = 0f;
		var accel = Input.acceleration;
		print(accel);
		// Tilt in degrees; taking Abs of x keeps the angle within -90..90 whichever way x points.
		// For example, accel (-0.5, 0.5) gives 45.
		float angZ = Mathf.Rad2Deg * Mathf.Atan2(accel.y, Mathf.Abs(accel.x));
		if (Mathf.Abs(angZ) >= 5f)
		{
			// Proportional steering: 15 degrees gives 0.5, and 30 or more clamps to 1. Below 5
			// degrees the target stays 0.
			ang = Mathf.Clamp (angZ / 30f, -1f, 1f);
		}
		// Drops to zero when the target's sign differs, so steering starts the new direction from
		// neutral.
		if (Mathf.Sign(input.rotate) != Mathf.Sign(ang))
			input.rotate = 0;
		input.rotate = Mathf.MoveTowards (input.rotate, ang, sensitivity * Time.deltaTime);
	}
	void Update3()
	{
		// plane - axes are along bubble's rules ( X - vertical, Y - horizontal ), not unity's ( X - horizontal, Y - vertical)
		float ang = 0f;
		var accel = Input.acceleration;
		print(accel);
		float angZ = Mathf.Rad2Deg * Mathf.Atan2 (accel.y, Mathf.Abs(accel.x));
		if (Mathf.Abs(angZ) >= 10f)
		{
			// Full lock in either direction once tilt passes 10 degrees.
			ang = Mathf.Sign (angZ);
		}
		if (Mathf.Sign(input.rotate) != Mathf.Sign(ang))
			input.rotate = 0;
		input.rotate = Mathf.MoveTowards (input.rotate, ang, sensitivity * Time.deltaTime);
	}

	void Update()
	{
		// trying to emulate multitouch with a single one using buttons ( initialy for tablets ).
		// well, NFS has such an option (tilt left, tilt right, action ), so why not us?

		List <Collider> colliders = new List<Collider>();
		for (int i = 0; i < Input.touchCount; i++) {
			// Ended and canceled touches are skipped, so lifting a finger releases its button in
			// the same frame.
			if (Input.GetTouch (i).phase.Equals (TouchPhase.Began) || Input.GetTouch (i).phase.Equals (TouchPhase.Stationary) || Input.GetTouch (i).phase.Equals (TouchPhase.Moved)) {
				var r = HudCamera.ScreenPointToRay(Input.GetTouch (i).position);
				RaycastHit hit;
				if (Physics.Raycast(r, out hit, 10)) {
					colliders.Add(hit.collider);
				}
			}
		}

		// Break and Shoot are sent every frame, true only while some touch hits the named
		// collider.
		if (colliders.FirstOrDefault((item) => {
			return (item.name == "BreakButton");
		}) != null) {
			Break (true);
		} else {
			Break(false);
		}

		if (colliders.FirstOrDefault((item) => {
			return (item.name == "ShootButton");
		}) != null) {
			Shoot (true);
		} else {
			Shoot (false);
		}

		// Other orientations are ignored, so steering keeps the last landscape side, starting from
		// LandscapeLeft.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight )
		{
			lastValidOrientation = Input.deviceOrientation;
		}

		if (AndroidHardButtons.Menu == AndroidHardButtons.ButtonState.JustPressed
		    || AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed)
		{
			// Keeps a second menu from being created while already paused or when this object is
			// inactive.
			if (!PauseGUI.isPaused && gameObject.active)
			{
				// its dummy pause, so we won't even check for delegate
				Instantiate(PauseMenu);
			}
		}

		// rotate is a value from -1.0 to 1.0, getting its values from tilting device
		float ang = 0f;
		var accel = Input.acceleration;
		float angZ = Mathf.Rad2Deg * Mathf.Atan2 (accel.y, Mathf.Abs(accel.x));
		// In LandscapeRight the target is negated below, so the same physical tilt turns the same
		// way on screen.
		if (Mathf.Abs(angZ) >= 10f)
		{
			ang = Mathf.Sign (angZ);
		}
		
		// change direction of steer instantly
		if (input != null)
		{
			// workaround to keep old sensititvity ( not tested on real mobile tho )
			if (Mathf.Sign (input.rotate) != Mathf.Sign(lastValidOrientation == DeviceOrientation.LandscapeRight ? -ang : ang)) input.rotate = 0;
			// i have know idea why was i limiting moveTowards range, its transition between different angles not between directions!
			if (lastValidOrientation == DeviceOrientation.LandscapeRight)
				rotate = Mathf.MoveTowards (input.rotate, -ang, sensitivity * Time.deltaTime);
			else
				rotate = Mathf.MoveTowards (input.rotate, ang, sensitivity * Time.deltaTime);
		}
		if (crazyCamera) 
		{
			// Moves the roll halfway to the tilt angle each frame; LerpAngle handles the wrap at
			// 360.
			mainCamera.transform.eulerAngles = new Vector3 (0, 0, Mathf.LerpAngle (mainCamera.transform.eulerAngles.z, angZ, 0.5f));
		}
		else 
		{
			// Resets the camera rotation every frame while the roll is off.
			mainCamera.transform.eulerAngles = Vector3.zero;
		}

		ApplyInputs ();
	}

	void Accel(ref POINTER_INFO ptr)
	{
		// Taps do nothing until input exists.
		if (input == null)
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			crazyCamera = !crazyCamera;
		}
	}
}
