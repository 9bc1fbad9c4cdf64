/*
 * Marks a checkpoint area: a trigger on layer 20. A car that explodes inside it comes back at
 * respawnPosition.
 */
using UnityEngine;

public class CheckPointArea : MonoBehaviour {
    public Vector3 respawnPosition;
}
