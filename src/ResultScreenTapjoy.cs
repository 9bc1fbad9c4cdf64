/*
 * Shows a Tapjoy display ad on the result screen, aligned horizontally with a guide sprite. After
 * half a second it finds the first camera whose name contains "HUD" and projects the guide's left
 * and right edges to the screen. It passes that x and width as the banner layout, then refreshes
 * the ad every five seconds. The ad is hidden when this component is disabled.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResultScreenTapjoy : MonoBehaviour
{
	public PackedSprite alignmentGuide;
	
	IEnumerator Start()
	{
		IntegrationTapjoy.Init();
		
		// waits 0.5 secs so the tapjoy advert appears a while after the hud
		yield return new WaitForSeconds(0.5f);
		
		Camera hudCamera = null;
		foreach(Camera cameraIter in Camera.allCameras)
		{
			if(cameraIter.name.Contains("HUD"))
			{
				hudCamera = cameraIter;
				break;
			}
		}
		
		// calculate the width of the alignment guide
		float actualAlignmentWidth = alignmentGuide.width;
		Transform trans = alignmentGuide.transform;
		// The guide's world width is its sprite width multiplied by the x scale of itself and
		// every ancestor. For example, a width of 100 with scales 0.5 and 2 gives 100.
		while(trans != null)
		{
			actualAlignmentWidth *= trans.localScale.x;
			trans = trans.parent;
		}
		
		Vector3 alignmentGuideLeft = new Vector3(alignmentGuide.transform.position.x - (actualAlignmentWidth / 2),
													alignmentGuide.transform.position.y,
													alignmentGuide.transform.position.z);
		Vector3 alignmentGuideRight = new Vector3(alignmentGuide.transform.position.x + (actualAlignmentWidth / 2),
													alignmentGuide.transform.position.y,
													alignmentGuide.transform.position.z);
		
		Vector3 alignmentGuideScreenPosLeft = hudCamera.WorldToScreenPoint(alignmentGuideLeft);
		Vector3 alignmentGuideScreenPosRight = hudCamera.WorldToScreenPoint(alignmentGuideRight);
		// The banner's y is always 0, and only the x and width come from the guide.
		IntegrationTapjoy.SetupBannerPositionAndWidth((int) alignmentGuideScreenPosLeft.x, 0, (int) (alignmentGuideScreenPosRight.x - alignmentGuideScreenPosLeft.x));
		
		while(true)
		{
			IntegrationTapjoy.RefreshDisplayAd();
			yield return new WaitForSeconds(5);
		}
	}
	
	void OnDisable()
	{
		IntegrationTapjoy.HideDisplayAd();
	}
}
