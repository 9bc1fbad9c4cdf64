/*
 * Runs the garage paint picker: a hue strip and a saturation/value square, hit by the mouse or the
 * first touch through raycasts from the HUD camera. Start reads the current car's stored color,
 * undoes the hue flip and shift applied when it was set, and places both selectors and swatches
 * from it. Each drag in Update rebuilds the hsv field, squeezes saturation and value into the
 * minS–maxS and minV–maxV bands, and pushes it to the car's Front sprite through SetColor.
 * SaveColor later writes that same hsv into inventory. Static helpers parse, serialize, randomize
 * and constrain HSV triples held in a Color's r, g and b.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
	/// <summary>
	/// Saturation and value are kept in these bands: saturation 0 to 0.5 and value 0.1 to 0.3.
	/// ConvertHSVToHSVConstrained maps a 0..1 input onto them, and Start and Update divide back out
	/// to get 0..1 selector positions.
	/// </summary>
	const float minS = 0f;
	const float maxS = 0.5f;
	const float minV = 0.1f;
	const float maxV = 0.3f;
	/// <summary>
	/// Set only in Start, by finding the object named "HUDCamera", so Update's raycasts depend on
	/// Start having run.
	/// </summary>
	Camera camera;
	public PackedSprite colorScale;
	public PackedSprite hueScale;
	public PackedSprite hueSelector;
	public PackedSprite svSelector;
	public Texture2D HueTexture;
	/// <summary>
	/// Pure-hue swatch color, taken from the hue texture on a strip hit; only its hue is read back
	/// through RGBtoHSV.
	/// </summary>
	Color HueColor;
	/// <summary>
	/// RGB of the last constrained pick; Update reads its saturation and value back through
	/// RGBtoHSV so a hue change keeps the current square position.
	/// </summary>
	Color RealColor;
	/// <summary>
	/// Working HSV triple that SetColor and SaveColor send to the car. After SetColor its hue holds
	/// the flipped and shifted value, not the picker's hue. PartButton reads this field when
	/// storing a Color part.
	/// </summary>
	public Color hsv;
	GarageGUI garage;
	void Start()
	{
		camera = GameObject.Find("HUDCamera").GetComponent<Camera>();
		garage = (GarageGUI)FindObjectOfType(typeof(GarageGUI));
		print("loaded color "+garage.inventory.GetUsedParts(garage.inventory.currentCar).color);
		Color color = garage.inventory.GetUsedParts(garage.inventory.currentCar).color;
		// Reverses what Update and SetColor do to the hue, which is flip to 1 − h and then
		// subtract the constant with wrap. For example, h = 0.2 is saved as 0.8 − 0.4444 = 0.3556.
		// Here 0.3556 + 0.4444 = 0.8, and 1 − 0.8 = 0.2 recovers the picker hue.
		float tcol = color.r + 0.44444445f;
		tcol = tcol > 1 ? tcol - 1 : tcol;
		tcol = 1 - tcol;
		color.r = tcol;
		RealColor = HSVtoRGB(color);
		print("RealColor " + RealColor);
		// Strips saturation and value, leaving full-strength hue for the strip selector and the
		// square's background.
		HueColor = HSVtoRGB(new Color(RGBtoHSV(RealColor).r, 1, 1));
		print("HueColor " + HueColor);
		hueSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HueColor);
		colorScale.SetColor(HueColor);
		// Maps hue 0..1 onto the strip's collider width: tcol 0 lands on the left edge (center −
		// width/2), and 1 lands on the right edge.
		hueSelector.transform.position = new Vector3(hueScale.transform.position.x + (tcol) * hueScale.GetComponent<BoxCollider>().size.x - hueScale.GetComponent<BoxCollider>().size.x / 2, hueScale.transform.position.y, hueSelector.transform.position.z);
		// Pure red is hue 0 and also hue 1. When the round trip gives exact red, the selector is
		// moved to the right end instead of the left.
		if (HueColor==Color.red){
			print("RED");
			hueSelector.transform.position = new Vector3(hueScale.transform.position.x  + hueScale.GetComponent<BoxCollider>().size.x / 2, hueScale.transform.position.y, hueSelector.transform.position.z);
		}
		// Undoes ConvertHSVToHSVConstrained to get 0..1 square coordinates. Saturation 0.25 / 0.5
		// gives 0.5, and value (0.2 − 0.1) / 0.2 gives 0.5, so the swatch shows the unsqueezed
		// color.
		svSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HSVtoRGB(new Color(color.r, color.g / maxS, (color.b - minV) / (maxV - minV))));
		// Places the SV selector inside its parent's collider at those same 0..1 coordinates: x
		// from saturation, y from value, each offset by half the size so 0 is an edge.
		svSelector.transform.position = new Vector3(svSelector.transform.parent.position.x + (color.g / maxS) * svSelector.transform.parent.GetComponent<BoxCollider>().size.x - svSelector.transform.parent.GetComponent<BoxCollider>().size.x / 2, svSelector.transform.parent.position.y + ((color.b - minV) / (maxV - minV)) * svSelector.transform.parent.GetComponent<BoxCollider>().size.y - svSelector.transform.parent.GetComponent<BoxCollider>().size.y / 2, svSelector.transform.position.z);

	}

	void Update()
	{
		// Mouse button 0 takes priority; otherwise the first touch drives the picker. Nothing
		// happens on frames with neither.
		if (Input.GetMouseButton(0) || Input.touchCount>0)
		{
			Ray ray;
			if (Input.GetMouseButton(0))
				ray = camera.ScreenPointToRay(Input.mousePosition);
			else
				ray = camera.ScreenPointToRay(Input.GetTouch(0).position);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100) && hit.collider != null)
			{
				// Hit position normalized to 0..1 across the hit collider, used both as a texture
				// UV and as saturation/value.
				Vector3 point = getPosition(hit);
				// Dispatch is by collider name: "H" is the hue strip and "SV" is the
				// saturation/value square. Other hits are ignored.
				if (hit.collider.name == "H")
				{
					print("H");
					// Samples the hue texture at the normalized hit point, so the strip's look
					// defines the hue. A point at exactly 1 indexes one past the last pixel, and
					// GetPixel handles that by the texture's wrap mode.
					Color hcolor = HueTexture.GetPixel((int)(HueTexture.width * point.x), (int)(HueTexture.height * point.y));
					colorScale.SetColor(hcolor);
					HueColor = hcolor;
					// Flips the new hue (1 − h) and keeps the current saturation and value from
					// RealColor. SetColor then shifts this hue before it reaches the car.
					// RealColor itself is not updated on a strip hit.
					hsv = new Color(1-RGBtoHSV(HueColor).r, RGBtoHSV(RealColor).g, RGBtoHSV(RealColor).b);
					svSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HSVtoRGB(hsv));
					SetColor();
					hueSelector.transform.position = new Vector3(hit.point.x, hueSelector.transform.position.y, hueSelector.transform.position.z);
					hueSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HueColor);
					// Recolors the SV selector with the new hue and RealColor's saturation and
					// value expanded back to 0..1, matching the arithmetic in Start.
					svSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HSVtoRGB(new Color(RGBtoHSV(HueColor).r, RGBtoHSV(RealColor).g / maxS, (RGBtoHSV(RealColor).b - minV) / (maxV - minV))));
				}
				else if (hit.collider.name == "SV")
				{
					// Raw 0..1 square coordinates become saturation and value for the selector
					// swatch before they are squeezed.
					hsv = new Color(RGBtoHSV(HueColor).r, point.x, point.y);
					svSelector.transform.GetChild(0).GetComponent<PackedSprite>().SetColor(HSVtoRGB(hsv));
					// Flips the hue and compresses saturation and value. For example, point (1,
					// 0.5) becomes saturation 0.5 and value 0.2.
					hsv = ConvertHSVToHSVConstrained(new Color(1-hsv.r, hsv.g, hsv.b));
					RealColor = HSVtoRGB(hsv);
					SetColor();
					// Follows the pointer, lowered by 0.05 and placed at the hue selector's depth.
					svSelector.transform.position = new Vector3(hit.point.x, hit.point.y - 0.05f, hueSelector.transform.position.z);
				}

			}
		}
	}
	/// <summary>
	/// Converts a world hit point to 0..1 per axis inside the box, with 0.5 at the transform
	/// position. For example, a hit 0.25 × size × scale right of center gives x = 0.75. This
	/// assumes the collider is centered on its transform.
	/// </summary>
	Vector3 getPosition(RaycastHit hit)
	{
		BoxCollider boxCollider = hit.collider.GetComponent<BoxCollider>();
		Vector3 point;
		point.x = 0.5f + (hit.point.x - boxCollider.transform.position.x) / (boxCollider.size.x * boxCollider.transform.localScale.x);
		point.y = 0.5f + (hit.point.y - boxCollider.transform.position.y) / (boxCollider.size.y * boxCollider.transform.localScale.y);
		point.z = 0.5f + (hit.point.z - boxCollider.transform.position.z) / (boxCollider.size.z * boxCollider.transform.localScale.z);
		return point;
	}
	/// <summary>
	/// Standard RGB to HSV, with all three results in 0..1. For example, (1, 0, 0) gives max 1, min
	/// 0, d 1, so s = 1 and h = 0. Green (0, 1, 0) takes the max == g branch: h = 2 / 6 = 0.333.
	/// </summary>
	Color RGBtoHSV(Color color)
	{
		float max = Mathf.Max(color.r, color.g, color.b);
		float min = Mathf.Min(color.r, color.g, color.b);
		float h, s;
		float v = max;
		float r = color.r;
		float g = color.g;
		float b = color.b;
		float d = max - min;
		// Black (max 0) gets saturation 0 instead of dividing by zero.
		s = (max == 0 ? 0 : d / max);
		if (max == min)
		{
			h = 0; // achromatic
		}
		else
		{
			if (max == r)
			{
				// Adding 6 when g < b keeps a red-dominant hue non-negative before the division by
				// 6.
				h = (g - b) / d + (g < b ? 6 : 0);
			}
			else if (max == g)
			{
				h = (b - r) / d + 2;
			}
			else
			{
				h = (r - g) / d + 4;
			}
			h /= 6;
		}
		return new Color(h, s, v);
	}
	/// <summary>
	/// Inverse of RGBtoHSV. For example, h = 0.5, s = 1, v = 1 gives i = 3 and f = 0, so p = 0, q =
	/// 1, and case 3 returns (0, 1, 1). An input of h = 1 gives i = 6, and i % 6 wraps it to case
	/// 0, which is red again.
	/// </summary>
	Color HSVtoRGB(Color color)
	{
		float h = color.r;
		float s = color.g;
		float v = color.b;
		int i = Mathf.FloorToInt(h * 6);
		float f = h * 6 - i;
		float p = v * (1 - s);
		float q = v * (1 - f * s);
		float t = v * (1 - (1 - f) * s);
		switch (i % 6)
		{
			case 0: return new Color(v, t, p);
			case 1: return new Color(q, v, p);
			case 2: return new Color(p, v, t);
			case 3: return new Color(p, q, v);
			case 4: return new Color(t, p, v);
			default: return new Color(v, p, q);
		}
	}

	/// <summary>
	/// Reads the "r,g,b" text that SerializeColor writes. An empty string or a count other than
	/// three gives black. A non-numeric part makes float.Parse throw.
	/// </summary>
	public static Color ParseColor(string s)
	{
		if (s == string.Empty)
			return Color.black;
		string[] a = s.Split(',');
		if (a.Length != 3)
		{
			Debug.LogError("ParseColor trying to parse " + s);
			return Color.black;
		}
		return new Color(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Constrains before writing, so anything saved this way parses back inside the saturation and
	/// value bands. The invariant culture keeps '.' as the decimal separator, as ParseColor
	/// expects.
	/// </summary>
	public static string SerializeColor(Color c)
	{
		c = ConstrainColorIfWrong(c);
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", c.r, c.g, c.b);
	}

	/// <summary>
	/// Mutates hsv.r in place by subtracting the constant and wrapping below 0, for example 0.2 →
	/// 0.7556. Each call shifts again, so hsv must be rebuilt before every call, as Update does.
	/// </summary>
	public void SetColor()
	{
		print("SetColor1 "+hsv);
        float th = hsv.r - 0.44444445f;
        hsv.r = th < 0 ? 1 + (th) : th;
        print("SetColor2 " + hsv);
        // The HSV triple itself is passed as the sprite's Color; no HSVtoRGB conversion happens
        // here.
        PackedSprite car = garage.carList[garage.inventory.currentCar].FindChild("BodyGraphics").FindChild("Front").GetComponent<PackedSprite>();
        Color c = ConstrainColorIfWrong(hsv);
        print("SetColorFinal " + c);
        car.SetColor(c);
	}

	/// <summary>
	/// Commits the current hsv, as already shifted by the last SetColor, to the car sprite and to
	/// the used-parts data. It also adds cost to the running "MoneySpentInPaintings" total before
	/// saving with the given cloud flag.
	/// </summary>
	public void SaveColor(int cost, bool useCloud)
	{
		print("SaveColor " + hsv);
		PackedSprite car = garage.carList[garage.inventory.currentCar].FindChild("BodyGraphics").FindChild("Front").GetComponent<PackedSprite>();
		car.SetColor(hsv);

		ValteRixPlayerPrefs.SetInt("MoneySpentInPaintings", ValteRixPlayerPrefs.GetInt("MoneySpentInPaintings") + cost);

		garage.inventory.GetUsedParts(garage.inventory.currentCar).color = hsv;
		garage.inventory.SaveUsedDataToValterixPlayerPrefs(useCloud);
	}

	/// <summary>
	/// Random hue. Saturation and value are first drawn from 0.25–0.75, then squeezed to about
	/// 0.125–0.375 and 0.15–0.25, away from the band edges.
	/// </summary>
	public static Color GetRandomColor()
	{
		return ConvertHSVToHSVConstrained(new Color(UnityEngine.Random.value,
			UnityEngine.Random.value / 2 + 0.25f,
			UnityEngine.Random.value / 2 + 0.25f));
	}

	/// <summary>
	/// Linear remap: saturation g → g × 0.5, and value b → 0.1 + b × 0.2. For example, (h, 1, 0.5)
	/// becomes (h, 0.5, 0.2). Hue passes through untouched.
	/// </summary>
	public static Color ConvertHSVToHSVConstrained(Color hsv)
	{
		return new Color(hsv.r, hsv.g * maxS + (1 - hsv.g) * minS,
			hsv.b * maxV + (1 - hsv.b) * minV);
	}

	/// <summary>
	/// Handles triples given in 0..255: any channel above 1 divides all three by 255. Anything
	/// still outside the bands is squeezed, for example (0.2, 0.8, 0.5) → (0.2, 0.4, 0.2). A triple
	/// already in band is returned unchanged.
	/// </summary>
	public static Color ConstrainColorIfWrong(Color c)
	{
		// check if color is wrong
		if (c.r > 1 || c.g > 1 || c.b > 1)
		{
			c.r /= 255;
			c.g /= 255;
			c.b /= 255;
			// c will be wrong in any case, so no need for "else" here
		}
		if (c.g > maxS || c.b < minV || c.b > maxV)
			c = ConvertHSVToHSVConstrained(c);
		return c;
	}

	/// <summary>
	/// Fixed table indexed as [car][color], five colors per car, read only by ConvertOldColorIndex.
	/// </summary>
	static readonly Color[][] oldColors = new Color[][]
	{	new Color[]{
		new Color(114/255.0f, 160/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 24/255.0f),
		new Color(75/255.0f, 72/255.0f, 33/255.0f),
		new Color(139/255.0f, 185/255.0f, 29/255.0f)},
		new Color[]{
		new Color(111/255.0f, 118/255.0f, 49/255.0f),
		new Color(0/255.0f, 66/255.0f, 47/255.0f),
		new Color(255/255.0f, 0/255.0f, 23/255.0f),
		new Color(75/255.0f, 59/255.0f, 37/255.0f),
		new Color(139/255.0f, 185/255.0f, 25/255.0f)},
		new Color[]{
		new Color(115/255.0f, 128/255.0f, 63/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 24/255.0f),
		new Color(83/255.0f, 73/255.0f, 46/255.0f),
		new Color(138/255.0f, 185/255.0f, 25/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 26/255.0f),
		new Color(75/255.0f, 46/255.0f, 37/255.0f),
		new Color(139/255.0f, 159/255.0f, 35/255.0f)},
		new Color[]{
		new Color(113/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 30/255.0f),
		new Color(75/255.0f, 48/255.0f, 42/255.0f),
		new Color(139/255.0f, 139/255.0f, 35/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 25/255.0f),
		new Color(75/255.0f, 52/255.0f, 41/255.0f),
		new Color(139/255.0f, 160/255.0f, 37/255.0f)},
		new Color[]{
		new Color(113/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 28/255.0f),
		new Color(75/255.0f, 32/255.0f, 46/255.0f),
		new Color(140/255.0f, 154/255.0f, 32/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 28/255.0f),
		new Color(75/255.0f, 59/255.0f, 43/255.0f),
		new Color(138/255.0f, 204/255.0f, 24/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 28/255.0f),
		new Color(75/255.0f, 59/255.0f, 43/255.0f),
		new Color(138/255.0f, 204/255.0f, 24/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 28/255.0f),
		new Color(75/255.0f, 59/255.0f, 43/255.0f),
		new Color(138/255.0f, 204/255.0f, 24/255.0f)},
		new Color[]{
		new Color(109/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 28/255.0f),
		new Color(75/255.0f, 59/255.0f, 43/255.0f),
		new Color(138/255.0f, 204/255.0f, 24/255.0f)},
		new Color[]{
		new Color(114/255.0f, 160/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 24/255.0f),
		new Color(75/255.0f, 72/255.0f, 33/255.0f),
		new Color(139/255.0f, 185/255.0f, 29/255.0f)},
		new Color[]{
		new Color(114/255.0f, 160/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 24/255.0f),
		new Color(75/255.0f, 72/255.0f, 33/255.0f),
		new Color(139/255.0f, 185/255.0f, 29/255.0f)},
		new Color[]{
		new Color(113/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 30/255.0f),
		new Color(75/255.0f, 48/255.0f, 42/255.0f),
		new Color(139/255.0f, 139/255.0f, 35/255.0f)},
		new Color[]{
		new Color(113/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 30/255.0f),
		new Color(75/255.0f, 48/255.0f, 42/255.0f),
		new Color(139/255.0f, 139/255.0f, 35/255.0f)},
		new Color[]{
		new Color(113/255.0f, 118/255.0f, 59/255.0f),
		new Color(0/255.0f, 51/255.0f, 51/255.0f),
		new Color(255/255.0f, 0/255.0f, 30/255.0f),
		new Color(75/255.0f, 48/255.0f, 42/255.0f),
		new Color(139/255.0f, 139/255.0f, 35/255.0f)}
	};

	public static Color ConvertOldColorIndex(int carIndex, int colorIndex)
	{
		// No range checks: an index outside the table throws IndexOutOfRangeException.
		return oldColors[carIndex][colorIndex];
	}
}
