/*
 * Runs the credits popup: on start it hooks a tap handler to the "Xbutton" child and calls play,
 * which finds the heading and name panels among the children, clears each panel's text colour to
 * transparent and starts a BringInForward transition on it. A tap on the close button runs
 * KillPopup, which plays a sound, brings the main menu back, hides this popup and slides the
 * ValteRixMenu panel in. The panel fields hold no data of their own; they only cache child lookups
 * for play.
 */
using UnityEngine;

public class CreditsGUI : MonoBehaviour {
	public GameObject MainMenu;
	public GameObject ValteRixMenu;
	IUIObject closeControl;
	/// <summary>
	/// Filled in lazily by play, so each child is looked up only the first time play runs and is
	/// reused after that.
	/// </summary>
	UIPanel	programming;
	UIPanel	art;
	UIPanel	gamedesign;
	UIPanel	leveldesign;
	UIPanel	sound;
	UIPanel	programmingname;
	UIPanel	artname;
	UIPanel	gamedesignname;
	UIPanel	leveldesignname;
	UIPanel	soundname;
	UIPanel	qa;
	UIPanel	qaname;
	public AudioClip backSound;

	// Use this for initialization
	void Start () {
		// The child must exist and carry an IUIObject; otherwise the cast gives null and the next
		// line throws.
		closeControl = (transform.FindChild("Xbutton").GetComponent(typeof(IUIObject)) as IUIObject);
		closeControl.AddInputDelegate(doClose);
		
		// Runs the reveal once when the popup first starts.
		play();
	}
	
	private void doClose(ref POINTER_INFO ptr) {
		// Press, release and drag events are ignored, so only a completed tap closes the popup.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			KillPopup();
		}
	}

	public void KillPopup(){
		// Played at the world origin at half volume.
		AudioSource.PlayClipAtPoint(backSound, new Vector3(0,0,0), 0.5f);
		// The main menu is reactivated before ReturnMenu is called on it.
		MainMenu.gameObject.SetActiveRecursively(true);
		MainMenu.GetComponent<MenuButtons>().ReturnMenu();
		// Once this object is inactive, its Start does not run again when it is later reactivated.
		gameObject.SetActiveRecursively(false);

		// Started after this popup is hidden, so the two menus swap at once.
		ValteRixMenu.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	public void play(){
		// Each null check makes play safe to call more than once, because only missing references
		// are looked up.
		if (programming == null){
			programming = transform.FindChild("Programming").GetComponent<UIPanel>();
		}
		if (art == null){
			art = transform.FindChild("Art").GetComponent<UIPanel>();
		}
		if (gamedesign == null){
			gamedesign = transform.FindChild("GameDesign").GetComponent<UIPanel>();
		}
		if (leveldesign == null){
			leveldesign = transform.FindChild("LevelDesign").GetComponent<UIPanel>();
		}
		if (sound == null){
			sound = transform.FindChild("Sound").GetComponent<UIPanel>();
		}
		if (programmingname == null){
			programmingname = transform.FindChild ("ProgrammingName").GetComponent<UIPanel>();
		}
		if (artname == null){
			artname = transform.FindChild ("ArtName").GetComponent<UIPanel>();
		}
		if (gamedesignname == null){
			gamedesignname = transform.FindChild ("GameDesignName").GetComponent<UIPanel>();
		}
		if (leveldesignname == null){
			leveldesignname = transform.FindChild ("LevelDesignName").GetComponent<UIPanel>();
		}
		if (soundname == null){
			soundname = transform.FindChild ("SoundName").GetComponent<UIPanel>();
		}
		if (qa == null){
			qa = transform.FindChild ("QA").GetComponent<UIPanel>();
		}
		if (qaname == null){
			qaname = transform.FindChild ("QAName").GetComponent<UIPanel>();
		}
		
		// Text colour is set to fully transparent black before the panel transition starts.
		programming.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		programming.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

		art.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		art.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		gamedesign.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		gamedesign.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

		leveldesign.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		leveldesign.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

		sound.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		sound.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

		programmingname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		programmingname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		artname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		artname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		gamedesignname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		gamedesignname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		leveldesignname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		leveldesignname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		soundname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		soundname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		
		// For the QA pair the transition starts before the colour is cleared, which is the
		// opposite order to the panels above.
		qa.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		qa.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
		qaname.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		qaname.GetComponent<SpriteText>().Color = new Color(0,0,0,0);
	}
}
