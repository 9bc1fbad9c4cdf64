/*
 * Shows a localized flip message for messageDuration seconds and then hides it again, counting
 * down in Update.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class FlipGUI : MonoBehaviour
{
	private float timeLeft;
	public float messageDuration = 1.0f;
	
	void Update()
		{
			// timeLeft starts at zero, so nothing happens until OnFlip runs.
			if (timeLeft > 0.0f)
			{
				timeLeft -= Time.deltaTime;
				
				if (timeLeft <= 0.0f)
				{
					guiText.renderer.enabled = false;
				}
			}
		}
	
	public void OnFlip (int flipOrdinal) {
		switch (flipOrdinal) {
			case 1: guiText.text = Localization.get(Messages.FlipQuote); break;
			case 2: guiText.text = Localization.get(Messages.DoubleFlip); break;
			case 3:	guiText.text = Localization.get(Messages.TripleFlip); break;
			// Ordinals other than 1–3, such as 0, negatives or 4 and above, all show SuperFlip.
			default: guiText.text = Localization.get(Messages.SuperFlip); break;
		}
		
		guiText.renderer.enabled = true;
		timeLeft = messageDuration;
	}
}
