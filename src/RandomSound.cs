/*
 * Sits on the explosion prefab beside its AudioSource. The AudioSource is asked for through this
 * component (CarControlNoTorque plays its clip when a car explodes); each time, one of the clips,
 * picked at random, is first put into it, so that explosions do not all sound the same.
 */
using UnityEngine;

public class RandomSound : MonoBehaviour {
    public AudioClip[] clips;

    public new AudioSource audio {
        get {
            AudioSource source = GetComponent<AudioSource>();
            source.clip = clips[Random.Range(0, clips.Length)];
            return source;
        }
    }
}
