/*
 * Serializable pair linking a RoadWarriorDialogImage value to a GameObject for the inspector.
 */
using System;

[Serializable]
public class RoadWarriorDialogImageMapping
{
	public RoadWarriorDialogImage	image;

	public UnityEngine.GameObject	go;
}
