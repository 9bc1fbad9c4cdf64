/*
 * An on-screen debug panel that finds every loaded object of a typed-in type and logs their count,
 * their combined and per-object runtime memory, and the change since the previous print. Other
 * buttons clear the scene, print heap or GC totals, unload assets, collect garbage or return to
 * the garage. A single instance survives scene loads. The two static byte counters carry the
 * previous and current totals from one print to the next.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

public class DebugMemoryUse : MonoBehaviour 
{
	/// <summary>
	/// Totals from the previous and the latest print made with memory printing on. The delta log
	/// subtracts them, so with memory printing off the same delta is logged again.
	/// </summary>
	private static int lastMemoryUsedInBytes = 0;
	private static int currMemoryUsedInBytes = 0;

	string componentName = "AudioClip";
	bool listAllComponents = true;
	bool debugMemoryUsage = true;
	static DebugMemoryUse _instance = null;
	void Awake()
	{
		// The first instance becomes the persistent one. Later copies remove only this component,
		// not their GameObject.
		if (_instance == null)
		{	// if I have not yet been set, set me, and declare DontDestroyOnLoad
			DontDestroyOnLoad(gameObject);
			_instance = this;
		}
		else
		{	// I have already been set up
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		// Only the registered instance clears the slot, so a destroyed duplicate cannot unset the
		// live one.
		if (_instance == this)
		{	// when destroyed, forget all about me
			_instance = null;
		}
	}

	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0 * Screen.width, 0, 0.3f * Screen.width, Screen.height));
		GUILayout.Label("Component");
		componentName = GUILayout.TextField(componentName);
		listAllComponents = GUILayout.Toggle(listAllComponents, "List Components");
		debugMemoryUsage = GUILayout.Toggle(debugMemoryUsage, "Print Memory Usage");
		if (GUILayout.Button("Print"))
		{
			// Tries the name as given first, then as a UnityEngine type from the assembly holding
			// GameObject, so typing AudioClip resolves to UnityEngine.AudioClip.
			Type type = Type.GetType(componentName);
			if (type == null)
			{
				Assembly assembly = Assembly.GetAssembly(typeof(GameObject));
				type = assembly.GetType("UnityEngine." + componentName);
			}
			
			if (type == null)
			{
				Debug.LogError("Type not found.");
				return;
			}
			
			UnityEngine.Object[] assets = Resources.FindObjectsOfTypeAll(type);
			string memoryResults = string.Empty;
			if (debugMemoryUsage)
			{
				// Sorted largest first, so the per-object list below reads from biggest to
				// smallest.
				assets = assets.OrderByDescending(o => Profiler.GetRuntimeMemorySize(o)).ToArray();
				var combinedBytes = 0;
				foreach (var item in assets)
				{
					combinedBytes += Profiler.GetRuntimeMemorySize(item);
				}
				memoryResults = " using " + FormatMemory(combinedBytes);
				lastMemoryUsedInBytes = currMemoryUsedInBytes;
				currMemoryUsedInBytes = combinedBytes;
			}

			Debug.Log("Found " + assets.Length + " " + componentName + "(s)" + memoryResults);
			Debug.Log("Delta Memory from Last Print:" + FormatMemory(currMemoryUsedInBytes - lastMemoryUsedInBytes));
			if (listAllComponents)
			{
				StringBuilder builder = new StringBuilder();
				if (debugMemoryUsage)
				{
					foreach (var item in assets)
					{
						builder.AppendLine(item.name + " using: " + FormatMemory(Profiler.GetRuntimeMemorySize(item)));
					}
				}
				else
				{
					foreach (var item in assets)
					{
						builder.AppendLine(item.name);
					}
				}
				Debug.Log(builder.ToString());
			}
		}

		if (GUILayout.Button("Go To Empty Scene"))
		{
			UnityEngine.Object[] objectsInScene = FindObjectsOfType(typeof(GameObject));
			// Destroys every active GameObject except the one holding this panel, then loads the
			// scene named Empty.
			foreach (GameObject go in objectsInScene)
			{
				if (go != gameObject)
					Destroy(go);
			}
			Application.LoadLevel("Empty");
		}
		if (GUILayout.Button("Print Heap Memory"))
		{
			Debug.Log("Heap " + FormatMemory((int)Profiler.usedHeapSize));
		}
		if (GUILayout.Button("Print GC Memory"))
		{
			Debug.Log("GC Memory " + FormatMemory((int)GC.GetTotalMemory(true)));
		}
		if (GUILayout.Button("Unload Unused Assets"))
		{
			Resources.UnloadUnusedAssets();
		}
		if (GUILayout.Button("GC.Collect"))
		{
			GC.Collect();
		}
		if (GUILayout.Button("Back to Garage"))
		{
			GameManager.Instance.GotoState(GameManager.State.Garage);
		}
		GUILayout.EndArea();
	}

	private string FormatMemory(int bytes)
	{
		// Truncates to whole units: 1536 bytes gives 1KB and 3145728 bytes gives 3MB.
		if (bytes < 1024)
		{
			return bytes + "B";
		}
		else if (bytes < (1 << 20))
		{
			return (bytes / 1024) + "KB";
		}
		else
		{
			return (bytes / (1 << 20)) + "MB";
		}
	}
}
