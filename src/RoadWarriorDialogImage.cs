/*
 * Dialog image choices; Invalid is -1, None is 0 and Number is 3.
 */
using UnityEngine;

public enum RoadWarriorDialogImage
{
	Invalid = -1,
	None,
	Vanessa,
	Badge,
	Number
}
