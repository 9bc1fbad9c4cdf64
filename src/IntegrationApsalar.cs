/*
 * Holds an Apsalar reference and two inspector values; it has no behaviour.
 */
using UnityEngine;

public class IntegrationApsalar : MonoBehaviour
{
	public Apsalar apsalar;

	public float getAppIDRetrySecs;

	public int appIDGetCount;
}
