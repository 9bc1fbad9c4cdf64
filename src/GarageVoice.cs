/*
 * The garage announcer: "choose your car" when the garage opens and the name of each car the
 * player turns to. The clips are loaded by name from Resources (Voice/ChooseCar, Voice/Car<index>)
 * and played one at a time from a single source, so a new line cuts off the one before it.
 */
using UnityEngine;

public static class GarageVoice
{
	private static AudioSource source;

	public static void PlayChooseCar()
	{
		Play("Voice/ChooseCar");
	}

	public static void PlayCarName(int carIndex)
	{
		Play("Voice/Car" + carIndex);
	}

	private static void Play(string clipName)
	{
		// The source lives in the garage scene and goes with it, so it is made again on the next
		// visit.
		if (source == null)
		{
			source = new GameObject("GarageVoice").AddComponent<AudioSource>();
		}
		source.Stop();
		source.clip = (AudioClip)Resources.Load(clipName, typeof(AudioClip));
		source.Play();
	}
}
