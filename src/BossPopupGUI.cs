/*
 * Builds a boss popup with three boss portraits per gang, picked by a bossIndex from 0 to 14,
 * where bossIndex%3 gives the boss within its gang. Setup chooses which gang panel is visible and
 * may rewrite the requested state. It then arranges portraits, stamps, noise effects and texts for
 * that state. A tap on the close button runs whatever NextState holds, so a null NextState makes
 * taps do nothing until Update or DelayedDefeatAnimation sets it to KillPopup. Closing either
 * destroys the popup or loads SceneNameToLoad.
 */
using UnityEngine;
using System.Collections;

public class BossPopupGUI : MonoBehaviour {

	public enum BossPopupState
	{
		Intro,
		PreRace,
		BossDefeated,
		FinalGangDefeated
	}

	[System.Serializable]
	public class Portrait
	{
		public Transform _anchor;
		public GameObject _prefab;

		private MeshRenderer _instanceRenderer;

		/// <summary>
		/// Clones the prefab under the anchor and keeps its renderer for SetShader, so Init must
		/// run first, as Awake does.
		/// </summary>
		public void Init()
		{
			GameObject instance = Instantiate(_prefab) as GameObject;
			instance.transform.SetParent(_anchor);

			_instanceRenderer = instance.GetComponent<MeshRenderer>();
		}

		public void SetShader(Shader newShader)
		{
			_instanceRenderer.material.shader = newShader;
		}
	}

	public Animation[] _hideBossAnimation;
	public GameObject[] _noiseEffects;
	public Portrait[] _currentBossPortrait;
	public Portrait[] _defeatedBossPortrait;
	public GameObject[] _stamp;
	public Shader _blackAndWhiteShader;

	public SpriteText _gangName;
	public SpriteText _bossName;
	public SpriteText _defeatedGangName;
	public SpriteText _introText;
	public SpriteText _mainText;
	public SpriteText _tapToContinue;
	public GameObject _currentGang;
	public GameObject _defeatedGang;
	public UIButton _currentGangClose;
	public UIButton _defeatedGangClose;


	private BossPopupState _state;
	private System.Action NextState;
	private int _bossIndex;

	public string SceneNameToLoad = string.Empty;
	private SpriteText maintext;
	private SpriteText textupper;
	
	public string TextUpper {
		get
		{
			if(textupper == null)
			{
				textupper = transform.FindChild("TextUpper").gameObject.GetComponent<SpriteText>();
			}
			return textupper.Text;
		}
		set
		{
			if(textupper == null)
			{
				textupper = transform.FindChild("TextUpper").gameObject.GetComponent<SpriteText>();
			}
			textupper.Text = value;
		}
	}

	private void Awake()
	{
		// KillPopup is the default, so a tap before Setup simply closes the popup.
		NextState = KillPopup;
		_tapToContinue.Text = Localization.get(Messages.TapToContinue);

		foreach(Portrait portrait in _currentBossPortrait)
		{
			portrait.Init();
		}

		foreach(Portrait portrait in _defeatedBossPortrait)
		{
			portrait.Init();
			portrait.SetShader(_blackAndWhiteShader);
		}
	}

	private void Start()
	{
		_currentGangClose.AddInputDelegate(doCloseCurrentGang);
		_defeatedGangClose.AddInputDelegate(doCloseDefeatedGang);
	}

	private void Update()
	{
		// After IntroAnimation clears NextState, the close tap works again once the second hide
		// animation stops playing.
		if(_state == BossPopupState.Intro && !_hideBossAnimation[1].isPlaying && NextState == null)
		{
			NextState = KillPopup;
		}
	}

	public void Setup(BossPopupState state, int bossIndex)
	{
		// Accepts 0 to 14, which is five gangs of three bosses; any other index leaves the popup
		// unconfigured.
		if(bossIndex < 0 || bossIndex > 14)
		{
			Debug.LogWarning("Wrong boss index: "+bossIndex);
			return;
		}

		_state = state;
		_bossIndex = bossIndex;
		//make sure only the relevant gang is shown
		if(_bossIndex == 0) {
			//don't show defeated gang on first game
			_defeatedGang.SetActiveRecursively(false);
		} else if(_bossIndex%3 > 0) {
			//when gang is not fully defeated yet
			if(_state == BossPopupState.Intro) {
				// Example: bossIndex 4 with Intro gives boss 1 of its gang and becomes
				// BossDefeated, so the previous boss is stamped and the current one revealed
				// instead of a gang intro.
				_state = BossPopupState.BossDefeated;
				_defeatedGang.SetActiveRecursively(false);
			} else if(_state == BossPopupState.FinalGangDefeated) {
				_defeatedGang.SetActiveRecursively(true);
				_currentGang.SetActiveRecursively(false);
			} else {
				_defeatedGang.SetActiveRecursively(false);
			}
		} else {
			//when gang is fully defeated
			if(_state == BossPopupState.Intro) {
				// At a gang boundary (bossIndex 3, 6, ...), Intro opens on the defeated-gang
				// panel; its close button then switches to the current gang and reruns SetupIntro.
				_currentGang.SetActiveRecursively(false);
				_defeatedGang.SetActiveRecursively(true);
			} else {
				_defeatedGang.SetActiveRecursively(false);
			}
		}

		switch (_state) 
		{
			case BossPopupState.Intro:
				SetupIntro();
				break;
			case BossPopupState.PreRace:
				SetupPreRace();
				break;
			case BossPopupState.BossDefeated:
				SetupBossDefeated();
				break;
			case BossPopupState.FinalGangDefeated:
				SetupFinalBossDefeat();
				break;
		}
	}

	private void SetupIntro()
	{
		foreach(GameObject noiseEffect in _noiseEffects)
		{
			noiseEffect.SetActiveRecursively(false);
		}

		foreach(GameObject stamp in _stamp)
		{
			stamp.SetActiveRecursively(false);
		}

		_mainText.gameObject.SetActiveRecursively(false);
		_bossName.gameObject.SetActiveRecursively(false);

		NextState = IntroAnimation;
	}

	private void SetupPreRace()
	{
		int boss = _bossIndex%3;

		// Assumes _stamp, _noiseEffects and _currentBossPortrait have at least as many entries as
		// _hideBossAnimation.
		for(int i = 0; i < _hideBossAnimation.Length; i++)
		{
			_stamp[i].SetActiveRecursively(false);

			if(i != boss)
			{
				// Setting every state's time to its length before Play jumps the hide animation to
				// its end, so every boss but the current one appears hidden at once.
				foreach (AnimationState state in _hideBossAnimation[i])
				{
					state.time = state.length;
				}
				_hideBossAnimation[i].Play();
			}

			if(i <= boss)
			{
				_noiseEffects[i].SetActiveRecursively(false);
			}

			if(i < boss)
			{
				_currentBossPortrait[i].SetShader(_blackAndWhiteShader);
			}
		}
		_mainText.gameObject.GetComponent<FontFade>().SkipToLastFrame();
		_introText.gameObject.SetActiveRecursively(false);

		NextState = KillPopup;
	}

	private void SetupBossDefeated()
	{
		int boss = _bossIndex%3;
		for(int i = 0; i < _hideBossAnimation.Length; i++)
		{
			_stamp[i].SetActiveRecursively(false);
			
			// The previous boss (boss-1) stays shown so DefeatAnimation can hide it, while the
			// current boss starts hidden and is later revealed in reverse. For boss 1, portrait 0
			// turns black and white and slots 1 and 2 start hidden.
			if(i != boss-1)
			{
				foreach (AnimationState state in _hideBossAnimation[i])
				{
					state.time = state.length;
				}
				_hideBossAnimation[i].Play();
			}

			if(i < boss)
			{
				_noiseEffects[i].SetActiveRecursively(false);
			}

			if(i < boss)
			{
				_currentBossPortrait[i].SetShader(_blackAndWhiteShader);
			}
		}

		_introText.gameObject.SetActiveRecursively(false);
		_mainText.gameObject.SetActiveRecursively(false);
		_bossName.gameObject.SetActiveRecursively(false);

		// Taps are ignored until DelayedDefeatAnimation finishes.
		NextState = null;

		StartCoroutine(DelayedDefeatAnimation());
	}

	private void SetupFinalBossDefeat()
	{
		NextState = null;
	}

	private IEnumerator DelayedDefeatAnimation()
	{
		// After 1.5 s the defeated boss gets its stamp, 0.5 s later DefeatAnimation runs, and for
		// boss 1 or 2 the close tap waits until the reveal ends.
		yield return new WaitForSeconds(1.5f);
		int index = _bossIndex%3;
		if(index > 0) {
			_stamp[index-1].gameObject.SetActiveRecursively(true);
		}
		yield return new WaitForSeconds(0.5f);
		this.DefeatAnimation();
		if(index > 0) {
			while(_hideBossAnimation[index].isPlaying)
			{
				yield return null;
			}
		}
		NextState = KillPopup;
	}

	public void SetDefeatedGangName(string gangName)
	{
		if(_defeatedGangName != null)
			_defeatedGangName.Text = gangName;
	}

	public void SetGangName(string gangName)
	{
		if(_gangName != null)
			_gangName.Text = gangName;
	}

	public void SetBossName(string bossName)
	{
		if(_bossName != null)
			_bossName.Text = bossName;
	}

	public void SetIntroText(string introText)
	{
		if(_introText != null)
			_introText.Text = introText;
	}

	public void SetMainText(string mainText)
	{
		if(_mainText != null)
			_mainText.Text = mainText;
	}

	private void doCloseCurrentGang(ref POINTER_INFO ptr) {
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UnityEngine.Debug.Log("Close");
			if(NextState != null) {
				NextState();
			}
		}
	}

	private void doCloseDefeatedGang(ref POINTER_INFO ptr) {
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if(_state == BossPopupState.FinalGangDefeated) {
				KillPopup();
			} else {
				//just switch to the current gang list instead
				_defeatedGang.SetActiveRecursively(false);
				_currentGang.SetActiveRecursively(true);
				SetupIntro();
			}
		}
	}

	bool isExiting = false;
	public void KillPopup()
	{
		if (isExiting)
			return;
		// An empty SceneNameToLoad only removes the popup; otherwise GameManager loads that race
		// scene.
		if(SceneNameToLoad == string.Empty) {
			Destroy(this.gameObject);
		} else {
			if (!isExiting) {
				GameManager.Instance.GotoRace(SceneNameToLoad);
			}
		}
	}

	public void IntroAnimation()
	{
		// Turns on noise for the second and third bosses and plays their hide animations, leaving
		// the first boss shown.
		_noiseEffects[1].SetActiveRecursively(true);
		_noiseEffects[2].SetActiveRecursively(true);
		_hideBossAnimation[1].Play();
		_hideBossAnimation[2].Play();
		_mainText.gameObject.SetActiveRecursively(true);
		_introText.gameObject.SetActiveRecursively(false);
		_bossName.gameObject.SetActiveRecursively(true);

		NextState = null;
	}

	public void DefeatAnimation()
	{

		int boss = _bossIndex%3;
		if(boss > 0) {
			_hideBossAnimation[boss-1].Play();
		}
		// Starting at the end with speed -1 plays the hide animation backwards, which reveals the
		// current boss.
		foreach(AnimationState state in _hideBossAnimation[boss])
		{
			state.time = state.length;
			state.speed = -1;

		}
		_hideBossAnimation[boss].Play();
		_noiseEffects[boss].SetActiveRecursively(false);
		_mainText.gameObject.SetActiveRecursively(true);
		_bossName.gameObject.SetActiveRecursively(true);
	}

}
