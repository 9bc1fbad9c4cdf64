/*
 * An empty MonoBehaviour that can be attached but does nothing itself.
 */
using UnityEngine;

public class IntegrationAds : MonoBehaviour
{
}
