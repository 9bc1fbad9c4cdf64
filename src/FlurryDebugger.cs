/*
 * Debug screen with two buttons: one asks the Flurry plugin for all offers, passing this
 * GameObject's name, and the other opens the plugin's catalog. OfferListCallback parses a string
 * into the offers list, and DrawOffer builds a texture from that list's first entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryDebugger : MonoBehaviour
{
	public List<FlurryOffer> offers;
	public bool debug;
	public OfferWallController controller;
	
	void Awake()
	{	
		FlurryPlugin.Init(string.Empty, string.Empty);
	}
	
	void OnGUI()
	{
		if (GUI.Button (new Rect (3, 3, 80, 70), "GetOffers"))
		{
			FlurryPlugin.GetAllOffers(gameObject.name);
		}
		
	    if (GUI.Button (new Rect (3, 83, 80, 70), "Catalog"))
		{
			FlurryPlugin.OpenCatalog();	
		}
	}
	
	void Update()
	{
		
	}
	
	void CreateOffers()
	{
	}
	
	void ChangeMainTexture()
	{
	}
			
	void OfferListCallback(string obj)
	{
		offers = FlurryPlugin.AllOffersHandler(obj);
	}

	void DrawOffer()
	{
		// The list must hold at least one offer, or indexing the first entry throws.
		Texture2D tex = new Texture2D(offers[0].imageWidth, offers[0].imageHeight);
		
		if (tex.LoadImage(offers[0].imageData)) 
		{
			Debug.Log("IT IS FREAKING WORKING");
		} 
		else 
		{
			Debug.Log("YOU GOT SOME PROBLEMS NOW!");
		}
		
		gameObject.renderer.material.mainTexture = tex;	
	}
}
