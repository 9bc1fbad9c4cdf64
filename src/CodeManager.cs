/*
 * The friend-code screen of the main menu. Start runs on every visit (the menu calls it): it
 * shows the player's own code, asking the rewards server for one the first time, and then asks
 * the server whether friends have entered that code since the last visit, paying their cash.
 * The redeem button starts a RedeemCodePopup, which asks for a friend's code and redeems it.
 * doBackToMainMenu (the back button and the phone's back key) returns to the main menu.
 */
using System.Collections;
using UnityEngine;

public class CodeManager : MonoBehaviour
{
	public GameObject MainMenu;
	public GameObject ValteRixMenu;
	public AudioClip backSound;
	public SpriteText myCode;
	public Popup popupPrefab;
	public RedeemCodePopup redeemCodePopupPrefab;
	public UIButton redeemButton;

	// The menu calls Start itself and the engine calls it again on the first visit, so a visit
	// sets the screen up once.
	private bool settingUp = false;
	private Popup checkPopup;
	private RedeemCodePopup redeemCodePopup;

	public void Start()
	{
		if (settingUp)
			return;

		settingUp = true;
		StartCoroutine(SetUp());
	}

	void OnDisable()
	{
		// Leaving the screen stops the set-up, so the next visit runs it again.
		settingUp = false;
	}

	IEnumerator SetUp()
	{
		myCode.Text = Localization.get(Messages.Loading);
		yield return StartCoroutine(RedeemCodePopup.GetMyCode());
		string code = RedeemCodePopup.outGetMyCode;
		if (code.Length == 0)
		{
			myCode.Text = Localization.get(Messages.ConnectionFailed);
			settingUp = false;
			yield break;
		}
		myCode.Text = code;

		checkPopup = (Popup)Instantiate(popupPrefab);
		checkPopup.Display(Localization.get(Messages.Checking));
		yield return StartCoroutine(RedeemCodePopup.RequestCoinsToServer(checkPopup, code, false));
		if (checkPopup != null)
			Destroy(checkPopup.gameObject);
		settingUp = false;
	}

	// Redeem button.
	void doRedeemCode()
	{
		if (redeemCodePopup != null)
			return;

		redeemCodePopup = (RedeemCodePopup)Instantiate(redeemCodePopupPrefab);
		redeemCodePopup.popup = (Popup)Instantiate(popupPrefab);
		redeemCodePopup.btn0 = redeemButton;
	}

	public void doBackToMainMenu()
	{
		AudioSource.PlayClipAtPoint(backSound, Vector3.zero, 0.5f);
		if (checkPopup != null)
			Destroy(checkPopup.gameObject);

		MainMenu.SetActiveRecursively(true);
		MainMenu.GetComponent<MenuButtons>().ReturnMenu();
		transform.parent.gameObject.SetActiveRecursively(false);

		ValteRixMenu.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
}
