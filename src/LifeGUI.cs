/*
 * Every quarter second, writes the target's remaining life as a percentage, tinted blue above full
 * health and redder below it.
 */
using UnityEngine;
using System.Collections;

public class LifeGUI : MonoBehaviour {
	Destructible target;
	SpriteText spriteText;

	void Awake() {
		UpdateLife();
	}

	IEnumerator Start() {
		spriteText = GetComponent<SpriteText>();
		
		while (true) {
			UpdateLife();
			
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	public void SetTarget(CarControlNoTorque car) {
		target = car.GetComponent<Destructible>();
	}

	void UpdateLife() {
		if (target == null) return;

		float life = target.GetRelativeLife();
		
		// Rounds up, so 0.001 shows as 1%.
		spriteText.Text = Mathf.CeilToInt(life * 100).ToString() + "%";
		
		if (life > 1) {
			// For life 2.5 the factor is (4−2.5)/3 = 0.5, squared to 0.25, which gives a strong
			// blue; at life 1 it is 1, which gives white.
			float bluenessFactor = (4 - life) / 3;
			bluenessFactor *= bluenessFactor;
			spriteText.SetColor(new Color(bluenessFactor, bluenessFactor, 1, 1));
		} else {
			// Squaring makes the text darken quickly toward red, so life 0.5 gives 0.25 green and
			// blue, and life 0 gives pure red.
			float blacknessFactor = life * life;
			spriteText.SetColor(new Color(1, blacknessFactor, blacknessFactor, 1));
		}
	}
}
