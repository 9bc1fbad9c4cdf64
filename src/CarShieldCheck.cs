/*
 * Shows a shield by tinting the parent's HSV-atlas body sprites. Once the parent's Destructible
 * reports relative life at or below 1, it restores the original colours and deactivates itself.
 * The two lists are parallel: oldColors[i] belongs to spritesHSV[i].
 */
using UnityEngine;
using System.Collections.Generic;

public class CarShieldCheck: MonoBehaviour {
	
	Destructible life;
	List<Color> oldColors;
	List<PackedSprite> spritesHSV;
	
	// Use this for initialization
	void Start () {
		life = transform.parent.GetComponent<Destructible>();
		Transform bodyGraphics = transform.parent.FindChild("BodyGraphics");
		PackedSprite[] sprites = bodyGraphics.GetComponentsInChildren<PackedSprite>();
		
		oldColors = new List<Color>();
		spritesHSV = new List<PackedSprite>();
		
		for(int i = 0; i < sprites.Length; i++) {
			if(sprites[i].renderer.material.name.StartsWith("HSVCarAtlas")) {
				spritesHSV.Add(sprites[i]);
				oldColors.Add(sprites[i].color);
				sprites[i].SetColor(new Color32(0,0,76,255));
			}
		}
	}
	
	void Update () {
		if(life.GetRelativeLife() <= 1.0f){
			gameObject.SetActiveRecursively(false);
			for(int i = 0; i < spritesHSV.Count; i++) {
				spritesHSV[i].SetColor(oldColors[i]);
			}
		}
	}
}
