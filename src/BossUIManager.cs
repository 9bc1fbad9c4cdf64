/*
 * Shows the current boss's portrait and localized name, and starts the boss race when its button
 * is tapped. Start registers the input handler and gathers the fifteen boss sprites into images.
 * UpdateBossImages then reads the boss name and race count once and activates only the matching
 * sprite through EnableBoss. A count of -1 or an empty name destroys the button's parent object
 * instead. Update reapplies each sprite's colour every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossUIManager : StageButton 
{
	
	public PackedSprite subVindicator1;
	public PackedSprite subVindicator2;
	public PackedSprite vindicator;
	
	public PackedSprite subButcher1;
	public PackedSprite subButcher2;
	public PackedSprite butcher;
	
	public PackedSprite subWraith1;
	public PackedSprite subWraith2;
	public PackedSprite wraith;
	
	public PackedSprite subJacker1;
	public PackedSprite subJacker2;
	public PackedSprite jacker;
	
	public PackedSprite subTesla1;
	public PackedSprite subTesla2;
	public PackedSprite tesla;
	
	private List<PackedSprite> images;
	
	public GameObject allBoss;
	public GameObject botao;
	public SpriteText bossNameText;
	
	
	// Use this for initialization
	void Start ()
	{
		// Every input event from the button reaches OnBossBtnClick, which both starts the race and
		// animates the press.
		IUIObject obj = (IUIObject)botao.GetComponent(typeof(IUIObject));
		obj.AddInputDelegate (OnBossBtnClick);
		
		// EnableBoss hides every sprite in this list except one, so a sprite left out of it would
		// keep its current visibility.
		images = new List<PackedSprite>();
		images.Add(subVindicator1);
		images.Add(subVindicator2);
		images.Add(vindicator);
		
		images.Add(subButcher1);
		images.Add(subButcher2);
		images.Add(butcher);
		
		images.Add(subWraith1);
		images.Add(subWraith2);
		images.Add(wraith);
		
		images.Add(subJacker1);
		images.Add(subJacker2);
		images.Add(jacker);
		
		images.Add(subTesla1);
		images.Add(subTesla2);
		images.Add(tesla);
		
		UpdateBossImages();
	}
	
	private void UpdateBossImages ()
	{
		string bossName;
		int racesToWin;
		
		gameProgression.GetCurrentBossInfo(out bossName, out racesToWin);
		
		// A count of 0 stops every sprite's animation but does not return, so the else branch
		// below still shows the boss.
		if (racesToWin == 0) 
		{
			foreach (PackedSprite a in images) 
			{
				a.animation.Stop();
			}
		}
		// A count of -1 hides the boss group and removes this button's parent object, so no boss
		// is offered.
		if (racesToWin == -1) 
		{
			allBoss.gameObject.SetActiveRecursively(false);
			Destroy(transform.parent.gameObject);
		}
		else 
		{
			allBoss.gameObject.SetActiveRecursively(true);
			switch (bossName) 
			{
				// An empty name also destroys the parent, even though the boss group was activated
				// just above.
				case "": 
					Destroy(transform.parent.gameObject); 
					break;
				case "SubJacker1":
					EnableBoss(subJacker1);
					bossNameText.Text = Localization.get(Messages.BossNameSubJacker1);
					break;
				case "SubJacker2":
					EnableBoss(subJacker2);
					bossNameText.Text = Localization.get(Messages.BossNameSubJacker2);
					break;
				case "Jacker":
					EnableBoss(jacker);
					bossNameText.Text = Localization.get(Messages.BossNameJacker);
					break;
				
				case "SubButcher1":
					EnableBoss(subButcher1);
					bossNameText.Text = Localization.get(Messages.BossNameSubButcher1);
					break;
				case "SubButcher2":
					EnableBoss(subButcher2);
					bossNameText.Text = Localization.get(Messages.BossNameSubButcher2);
					break;
				// Some matched names differ from the sprite fields, for example "Escalade" selects
				// butcher and "Cobra" selects vindicator.
				case "Escalade":
					EnableBoss(butcher);
					bossNameText.Text = Localization.get(Messages.BossNameButcher);
					break;
				
				case "SubWraith1":
					EnableBoss(subWraith1);
					bossNameText.Text = Localization.get(Messages.BossNameSubWraith1);
					break;
				case "SubWraith2":
					EnableBoss(subWraith2);
					bossNameText.Text = Localization.get(Messages.BossNameSubWraith2);
					break;
				case "Wraith":
					EnableBoss(wraith);
					bossNameText.Text = Localization.get(Messages.BossNameWraith);
					break;
				
				case "SubVindicator1":
					EnableBoss(subVindicator1);
					bossNameText.Text = Localization.get(Messages.BossNameSubVindicator1);
					break;
				case "SubVindicator2":
					EnableBoss(subVindicator2);
					bossNameText.Text = Localization.get(Messages.BossNameSubVindicator2);
					break;
				case "Cobra":
					EnableBoss(vindicator);
					bossNameText.Text = Localization.get(Messages.BossNameVindicator);
					break;
				case "SubThunder1":
					EnableBoss(subTesla1);
					bossNameText.Text = Localization.get(Messages.BossNameSubTesla1);
					break;
				case "SubThunder2":
					EnableBoss(subTesla2);
					bossNameText.Text = Localization.get(Messages.BossNameSubTesla2);
					break;
				case "Tesla":
					EnableBoss(tesla);
					bossNameText.Text = Localization.get(Messages.BossNameTesla);
					break;
				// An unrecognized name logs an error and falls back to the butcher sprite with a
				// blank name.
				default: 
					Debug.LogError("Not subpared for boss " + bossName);
					EnableBoss(butcher);
					bossNameText.Text = "";
					break;
			}
		}
	}
	
	void Update () 
	{
		foreach (PackedSprite ui in images)
		{
			// The bool test skips entries that were never assigned or whose objects have been
			// destroyed.
			if (ui)
				ui.SetColor(ui.color);
		}		
	}
	
	void OnBossBtnClick (ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// raceDefinition is set to the current boss level before the base class's onClick
			// runs.
			raceDefinition = gameProgression.GetCurrentBossLevel();
			this.onClick();
			botao.transform.GetChild(0).rotation = Quaternion.identity;			
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			// A quaternion of (0,0,1,0) is a 180-degree turn about Z, flipping the button's first
			// child while pressed; tap, release or moving off restores it.
			botao.transform.GetChild(0).rotation = new Quaternion(0,0,1,0);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			botao.transform.GetChild(0).rotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Activates only the given sprite and deactivates every other non-null entry of images; a
	/// sprite not in the list is left unchanged.
	/// </summary>
	void EnableBoss (PackedSprite spriteToEnable) 
	{
		foreach (PackedSprite ui in images)
		{
			if (ui != null) 
			{
				if (ui == spriteToEnable) 
				{
					ui.gameObject.SetActiveRecursively(true);
				}
				else 
				{
					ui.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
}
