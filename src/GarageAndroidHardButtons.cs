/// <summary>
/// On a fresh Android Back press outside a coin transaction, returns to the main menu; isLoading
/// stops the request from being sent again on later frames.
/// </summary>
public class GarageAndroidHardButtons : UnityEngine.MonoBehaviour {

	private bool isLoading = false;
	
	void Update ()
	{
		if(isLoading) return;
		
		if(!AddCoins.ongoingTransaction && AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed)
		{
			GameManager.Instance.GotoState(GameManager.State.MainMenu);
			isLoading = true;
		}
		
	}
	

	
}
