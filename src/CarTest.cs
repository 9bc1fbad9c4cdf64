/*
 * Debug screen for browsing the eight cars and tuning the front sprite's colour, held as hue,
 * saturation and value in r, g and b. Each car change destroys and rebuilds the garage car through
 * the CarInstantiator. Colour edits are written both to the front sprite and back into the current
 * car's initialColor. The hue is shown shifted by 0.444…: InstantiateCar adds the shift and
 * SetColor removes it, wrapping into 0–1.
 */
using UnityEngine;

public class CarTest : MonoBehaviour {
	
	public CarInstantiator instantiator;
	
	int currentCar = 0;
	int currentColorIndex = 0;
	Color color;
	Color copiedColor;
	Transform car;
	PackedSprite front;
	
	// Use this for initialization
	void Start () {
		InstantiateCar();
	}
	
	/// <summary>
	/// Takes the stored colour from the sprite and shifts the hue forward for display: r 0.6
	/// becomes 1.044 % 1 = 0.044. Gravity is turned off so the preview car stays at the origin.
	/// </summary>
	void InstantiateCar() {
		if(car != null) {
			Destroy(car.gameObject);
		}
		
		CarData carData = new CarData();
		carData.carIndex = currentCar;
		carData.color = instantiator.GetCar(currentCar).initialColor;
		
		
		car = instantiator.InstantiateGarageCar(carData);
		car.position = Vector3.zero;
		car.rigidbody.useGravity = false;
		
		front = car.FindChild("BodyGraphics").FindChild("Front").GetComponent<PackedSprite>();
		
		color = front.color;
		color.r = (color.r + 0.44444444444444444444444444444444f) % 1f;
		color.a = 1;
	}
	
	void OnGUI () {
		bool test = false;
		if(GUI.Button(new Rect(0, 0, 0.1f * Screen.width, 0.1f * Screen.height), "<")) {
			// Adding 7 modulo 8 steps back one and wraps, so 0 becomes 7.
			currentCar = (currentCar + 7) % 8;
			test = true;
		}
		if(GUI.Button(new Rect(0.4f * Screen.width, 0, 0.1f * Screen.width, 0.1f * Screen.height), ">")) {
			currentCar = (currentCar + 1) % 8;
			test = true;
		}
		GUI.Label(new Rect(0.1f * Screen.width, 0, 0.3f * Screen.width, 0.1f * Screen.height), "Current Car: " + instantiator.GetCar(currentCar).fullCar.name);
		
		// The colour index only chooses this label text.
		string colorString = string.Empty;
		switch(currentColorIndex) {
		case 0:
			colorString = "yellow";
			break;
		case 1:
			colorString = "blue";
			break;
		case 2:
			colorString = "black";
			break;
		case 3:
			colorString = "green";
			break;
		case 4:
			colorString = "red";
			break;
		}
		
		
		if(GUI.Button(new Rect(0, 0.1f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), "<")) {
			// The same wrap over five entries, so 0 becomes 4.
			currentColorIndex = (currentColorIndex + 4) % 5;
			test = true;
		}
		if(GUI.Button(new Rect(0.4f * Screen.width, 0.1f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), ">")) {
			currentColorIndex = (currentColorIndex + 1) % 5;
			test = true;
		}
		GUI.Label(new Rect(0.1f * Screen.width, 0.1f * Screen.height, 0.3f * Screen.width, 0.1f * Screen.height), "Current Color: " + colorString);
		
		
		color.r = GUI.HorizontalSlider(new Rect(0.03f * Screen.width, 0.23f * Screen.height, 0.3f * Screen.width, 0.03f * Screen.height), color.r, 0, 1);
		// The labels scale the 0–1 values to degrees for H and to 0–5 for S and V.
		GUI.Label(new Rect(0.33f * Screen.width, 0.23f * Screen.height, 0.3f * Screen.width, 0.1f * Screen.height), "H: " + color.r * 360);
		
		color.g = GUI.HorizontalSlider(new Rect(0.03f * Screen.width, 0.26f * Screen.height, 0.3f * Screen.width, 0.03f * Screen.height), color.g, 0, 1);
		GUI.Label(new Rect(0.33f * Screen.width, 0.26f * Screen.height, 0.3f * Screen.width, 0.1f * Screen.height), "S: " + color.g * 5);
		
		color.b = GUI.HorizontalSlider(new Rect(0.03f * Screen.width, 0.29f * Screen.height, 0.3f * Screen.width, 0.03f * Screen.height), color.b, 0, 1);
		GUI.Label(new Rect(0.33f * Screen.width, 0.29f * Screen.height, 0.3f * Screen.width, 0.1f * Screen.height), "V: " + color.b * 5);
		
		GUI.Label(new Rect(0.55f * Screen.width, 0, 0.3f * Screen.width, 0.1f * Screen.height), "Copied Color: H: " + copiedColor.r * 360 + " S: " + copiedColor.g*5 + " V: " + copiedColor.b*5);
		
		if(GUI.Button(new Rect(0.55f * Screen.width, 0.1f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), "Copy")) {
			copiedColor = color;
		}
		
		if(GUI.Button(new Rect(0.65f * Screen.width, 0.1f * Screen.height, 0.1f * Screen.width, 0.1f * Screen.height), "Paste")) {
			color = copiedColor;
			front.SetColor(color);
			instantiator.GetCar(currentCar).initialColor = color;
		}
		
		if(GUI.Button(new Rect(0.55f * Screen.width, 0.2f * Screen.height, 0.3f * Screen.width, 0.1f * Screen.height), "Clear Color")) {
			color = new Color(0f, 0.2f, 0.2f, 1);
			front.SetColor(color);
			instantiator.GetCar(currentCar).initialColor = color;
		}
		
		// The rebuild runs after every button has been checked, so one OnGUI pass rebuilds at most
		// once.
		if(test) {
			InstantiateCar();
		}
		
		// When GUI.changed is set in this pass, the colour is applied again through SetColor.
		if(GUI.changed) {
			SetColor(color);
		}
	}
	
	/// <summary>
	/// Removes the display hue shift with wraparound: r 0.2 gives -0.244, which is stored as 0.756.
	/// It then updates the sprite and the current car's initialColor.
	/// </summary>
	public void SetColor(Color hsv) {
		float tmp = hsv.r - 0.44444444444444444444444444444444f;
		hsv.r = (tmp < 0) ? (1.0f + (tmp)) : tmp;
		front.SetColor(hsv);
		instantiator.GetCar(currentCar).initialColor = hsv;
	}
}
