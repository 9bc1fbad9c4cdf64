/*
 * Each frame, casts a ray from the HUD camera for every held touch, sets brake, shoot and rotation
 * flags by the names of the colliders hit, opens a pause menu on a just-pressed Android back or
 * menu key, then applies the inputs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InputConfig1 : InputConfigBase
{
	protected override void Start ()
	{
		base.Start();
	}
	
	void Update()
	{
		List<Collider> touchColliders = new List<Collider>();
		RaycastHit hit;
		for (int i=0; i<Input.touchCount; i++) {
			if(Input.GetTouch(i).phase.Equals(TouchPhase.Began)
			   || Input.GetTouch(i).phase.Equals(TouchPhase.Moved)
			   || Input.GetTouch(i).phase.Equals(TouchPhase.Stationary)){
				Ray ray = HudCamera.ScreenPointToRay (Input.GetTouch (i).position);
				// Rays reach only 10 units.
				if(Physics.Raycast(ray, out hit, 10)){
					touchColliders.Add(hit.collider);
				}
			}
		}
		if (touchColliders.FirstOrDefault(item => item.name.Equals("BreakButton")) != null) {
			Break(true);
		}
		else{
			Break(false);
		}

		if (touchColliders.FirstOrDefault(item => item.name.Equals("ShootButton")) != null) {
			Shoot(true);
		}
		else {
			Shoot(false);
		}

		// Counter-clockwise wins if both arrows are touched.
		if (touchColliders.FirstOrDefault(item => item.name.Equals("CCWArrow")) != null) {
			CCWArrow(true);
		}
		else if (touchColliders.FirstOrDefault(item => item.name.Equals("CWArrow")) != null) {
			CWArrow(true);
		}
		else {
			CWArrow(false);
		}

		if (AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed || AndroidHardButtons.Menu == AndroidHardButtons.ButtonState.JustPressed)
		{
			if (!PauseGUI.isPaused && gameObject.active)
			{
				Instantiate(PauseMenu);
			}
		}

		
		// Runs after every flag is set.
		ApplyInputs();
	}
}
