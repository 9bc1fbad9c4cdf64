/*
 * Both overloads clear the shared flag before requesting and set it only after a non-empty reply
 * has been handed to the result, so callers should read it once the coroutine ends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class WWWParameters
{
	public static bool fetched = false;
	
	public static IEnumerator Fetch(string url, ValterixPlayerPrefsFormatParser result)
	{
		fetched = false;
		WWW www = new WWW(url);
		
		// Suspends the coroutine until the download finishes; error and text are read only after
		// this.
		yield return www;
		
		// Check for other errors.
		if(www.error != null)
		{
			Debug.Log ("Connection to server could not be estabilished.");
			fetched = false;
			yield break;
		}
		
		
		// Trimming makes a whitespace-only reply count as empty and fail below.
		string answer = www.text.Trim();
		
		if(answer.Length <= 0){
			Debug.Log ("Connection to server failed.");
			fetched = false;
			yield break;
		}
		
		result.Parse(answer);
		fetched=true;
	}
	
	public static IEnumerator Fetch(string url, Dictionary<string, int> result)
	{
		fetched = false;
		WWW www = new WWW(url);
		
		yield return www;
		
		// Check for other errors.
		if(www.error != null)
		{
			Debug.Log ("Connection to server could not be estabilished.");
			fetched = false;
			yield break;
		}
		
		
		string answer = www.text.Trim();
		
		if(answer.Length <= 0){
			Debug.Log ("Connection to server failed.");
			fetched = false;
			yield break;
		}
		
		Dictionary<string, object> values = Prime31.JsonExtensions.dictionaryFromJson(answer);
		if(values!=null){
			foreach(string s in values.Keys){
				// Existing keys are overwritten and other entries kept; a non-numeric value throws
				// here, leaving fetched false.
				result[s]=Convert.ToInt32(values[s]);
			}
		}
		fetched=true;
	}
}
