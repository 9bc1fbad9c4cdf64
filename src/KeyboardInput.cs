/*
 * Copies the keyboard axes and the fire button into a CarInput every frame, once one has been
 * handed over through SetInput; until then Update does nothing.
 */
using System.Collections;
using UnityEngine;

public class KeyboardInput : MonoBehaviour
{
	private const float lag = 0.2f;

	private CarInput input;

	private void SetInput(CarInput carInput)
	{
		input = carInput;
		carInput.Reset();
	}

	private void Update()
	{
		if (input == null)
		{
			return;
		}
		// With no vertical input the car still accelerates forward at 1; only a negative axis
		// reverses it.
		if (Input.GetAxis("Vertical") > 0f)
		{
			StartCoroutine(SetAccel(1f));
		}
		else if (Input.GetAxis("Vertical") < 0f)
		{
			StartCoroutine(SetAccel(-1f));
		}
		else
		{
			StartCoroutine(SetAccel(1f));
		}
		if (Input.GetButton("Fire1"))
		{
			StartCoroutine(SetShoot(1f));
		}
		else
		{
			StartCoroutine(SetShoot(0f));
		}
		// Horizontal is negated, so pressing right (+1) gives rotate -1.
		StartCoroutine(SetRotate(-Input.GetAxis("Horizontal")));
	}

	private IEnumerator SetAccel(float accelerate)
	{
		input.accelerate = accelerate;
		yield return null;
	}

	private IEnumerator SetShoot(float shoot)
	{
		input.shoot = shoot;
		yield return null;
	}

	private IEnumerator SetRotate(float rotate)
	{
		input.rotate = rotate;
		yield return null;
	}
}
