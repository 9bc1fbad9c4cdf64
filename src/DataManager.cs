/*
 * Keeps one persistent DataManager: Instance lazily finds any IDataManager object in the scene,
 * and Awake claims the slot, removes duplicates, survives scene loads, then prints its type and
 * starts Init.
 */
using System;
using P31RestKit;
using UnityEngine;
using Random = UnityEngine.Random;
/// <summary>
/// Creator of the system, that synchronizes user data.
/// </summary>
public class DataManager : DataManagerVoid
{
	private static IDataManager _instance = null;
	
	public static IDataManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (IDataManager)FindObjectOfType(typeof(IDataManager));
			}
			return _instance;
		}
	}
	
	private void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else if(_instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		PrintType();
		StartCoroutine(Init());
	}
}
