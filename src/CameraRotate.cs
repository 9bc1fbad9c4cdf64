/*
 * Component holding a private camera field, with empty Start and Update methods.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour 
{
	private Camera cam;

	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
