/*
 * Draws one toggle per GUI pass, bound to the global opponent-name flag.
 */
using UnityEngine;

public class DebugOptionsGUI : MonoBehaviour
{
	void OnGUI () {
		GlobalVars.displayOpponentNames = GUI.Toggle(new Rect(0, 0, 600, 50), GlobalVars.displayOpponentNames, "Display opponent Names");
	}
}
