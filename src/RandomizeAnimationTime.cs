using UnityEngine;

/// <summary>
/// Starts the animation at a random point so copies do not move in step.
/// </summary>
public class RandomizeAnimationTime : MonoBehaviour
{
	public RandomizeAnimationTime ()
	{
	}

	void Start ()
	{
		Animation anim = animation;
		
		if (anim != null)
		{
			// Needs a default clip. Random.value gives a normalized time between 0 and 1.
			anim [anim.clip.name].normalizedTime = UnityEngine.Random.value;
		}
	}
}
