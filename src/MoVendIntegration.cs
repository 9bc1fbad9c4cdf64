/*
 * Translates store product ids to and from vendor ids through two static maps.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoVendIntegration : MonoBehaviour
{
	static Dictionary<string, string> productIdToMoVend;
	static Dictionary<string, string> moVendToProductId;
	
	/// <summary>
	/// Runs once before first use. The reverse map is built from the forward one so the two stay
	/// consistent, but a duplicate vendor id would keep only the last product that was added.
	/// </summary>
	static MoVendIntegration()
	{
		productIdToMoVend = new Dictionary<string, string>();
		productIdToMoVend["com.valterix.roadwarrior.doublecash"] = "1040424";
		productIdToMoVend["com.valterix.roadwarrior.premiumpack"] = "1040576";
		productIdToMoVend["com.valterix.roadwarrior.mp1"] = "1040416";
		productIdToMoVend["com.valterix.roadwarrior.mp2"] = "1040419";
		productIdToMoVend["com.valterix.roadwarrior.mp3"] = "1040420";
		productIdToMoVend["com.valterix.roadwarrior.mp4"] = "1040421";
		productIdToMoVend["com.valterix.roadwarrior.mp5"] = "1040422";
		productIdToMoVend["com.valterix.roadwarrior.mp6"] = "1040423";
		moVendToProductId = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in productIdToMoVend)
		{
			moVendToProductId[pair.Value] = pair.Key;
		}
	}
	
	/// <summary>
	/// The argument is a vendor id despite its name. An unknown key throws KeyNotFoundException.
	/// </summary>
	public static string ConvertMoVendIdToProductId(string productId)
	{
		return moVendToProductId[productId];
	}
	
	public static string ConvertProductIdToMoVendId(string productId)
	{
		// An unknown product id throws KeyNotFoundException.
		return productIdToMoVend[productId];
	}
}
