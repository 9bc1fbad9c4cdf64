/*
 * Base of the touch control schemes (InputConfig1, InputConfig2). The scheme's Update reports the
 * HUD buttons it finds touched through Break, Shoot, CCWArrow and CWArrow (or writes rotate itself)
 * and then calls ApplyInputs, which copies the result into the player's CarInput once the local
 * player controller has handed one over with SetInput. As with the keyboard, the car accelerates
 * unless braking; the counter-clockwise arrow rotates +1 and the clockwise one -1.
 *
 * The controller also sends SetOffset (0..1, from the pause menu slider), which shifts the buttons
 * by up to maxOffset from where the prefab puts them, and SetOpacity, which sets their alpha.
 */
using UnityEngine;

public class InputConfigBase : MonoBehaviour
{
	public Camera HudCamera;
	public GameObject PauseMenu;
	public SpriteRoot[] buttons;
	public Vector3 maxOffset = new Vector3(0f, 1f, 0f);
	
	protected CarInput input;
	protected float rotate;
	
	private float accelerate = 1f;
	private float shoot;
	private Vector3[] buttonPositions;
	
	void Awake()
	{
		// SetOffset may come before Start, right after the controller creates this object.
		buttonPositions = new Vector3[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
			buttonPositions[i] = buttons[i].transform.localPosition;
	}
	
	protected virtual void Start()
	{
		// The HUD camera belongs to the race scene, which the prefab cannot point at.
		HudCamera = GameObject.Find("HUD").GetComponentInChildren<Camera>();
	}
	
	protected void Break(bool pressed)
	{
		accelerate = pressed ? -1f : 1f;
	}
	
	protected void Shoot(bool pressed)
	{
		shoot = pressed ? 1f : 0f;
	}
	
	protected void CCWArrow(bool pressed)
	{
		rotate = pressed ? 1f : 0f;
	}
	
	protected void CWArrow(bool pressed)
	{
		rotate = pressed ? -1f : 0f;
	}
	
	protected void ApplyInputs()
	{
		if (input == null)
			return;
		
		input.accelerate = accelerate;
		input.rotate = rotate;
		input.shoot = shoot;
	}
	
	void SetInput(CarInput carInput)
	{
		input = carInput;
		carInput.Reset();
	}
	
	void SetOffset(float offset)
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].transform.localPosition = buttonPositions[i] + maxOffset * offset;
	}
	
	void SetOpacity(float opacity)
	{
		foreach (SpriteRoot button in buttons)
		{
			Color color = button.color;
			color.a = opacity;
			button.SetColor(color);
		}
	}
}
