/*
 * Makes a result-screen button that returns to the garage on tap. On release, or when the pointer
 * moves off, it re-activates the "BotFundoRelease" child. Input arrives through the EZ input
 * delegate registered in Start.
 */
using UnityEngine;

public class ResultSugestion : MonoBehaviour
{
	private GameObject botFundoReleased;
	
	private IUIObject btnControl;
	
	private void Start()
	{
		botFundoReleased = transform.FindChild("BotFundoRelease").gameObject;
		botFundoReleased.active = true;
		
		btnControl = (IUIObject) GetComponent(typeof(IUIObject));
		
		btnControl.AddInputDelegate( new EZInputDelegate(OnBtnClick) );
	}
	
	private void OnBtnClick(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			RaceControl.GoBackToGarage();
		}
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE 
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			botFundoReleased.active = true;
		}
	}
}
