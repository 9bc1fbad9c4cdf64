/*
 * Keeps one looping music AudioSource alive across scene loads in a static field, so every
 * BGMControl drives the same source. Check runs at start and then every second, restarting the
 * source whenever its clip is not this instance's music or it has stopped, while Update fades the
 * volume toward targetVolume.
 */
using UnityEngine;

public class BGMControl : MonoBehaviour {

    public AudioClip music;
    public AudioClip racingEnd;
    public bool finished = false;
	public static BGMControl instance;
    public float targetVolume = 1.0f;

    public static AudioSource sharedAudioSource = null;

    void Start()
    {
        
		instance = this;
		
        if (sharedAudioSource == null)
        {
            GameObject g = new GameObject("BGM");
            DontDestroyOnLoad(g);
            sharedAudioSource = g.AddComponent<AudioSource>();
            sharedAudioSource.loop = true;
            sharedAudioSource.volume = targetVolume;
        }

        Check();
        // VideoDialog cancels and re-registers this repeat by the "Check" name.
        InvokeRepeating("Check", 1, 1);
    }

    public void Check()
    {
        if (sharedAudioSource.clip != music || !sharedAudioSource.isPlaying)
        {
            sharedAudioSource.Stop();

            sharedAudioSource.clip = music;
            sharedAudioSource.Play();
        }
    }

    void Update()
    {
        if (sharedAudioSource != null)
        {
            // MoveTowards changes volume by at most deltaTime per frame, so going from 0 to 1
            // takes about a second.
            if (sharedAudioSource.volume != targetVolume)
                sharedAudioSource.volume = Mathf.MoveTowards(sharedAudioSource.volume, targetVolume, Time.deltaTime);
        }
    }

    public void Stop()
    {
        targetVolume = 0f;
        sharedAudioSource.volume = 0f;
    }

    public void RaceFinish()
    {
        if (racingEnd != null)
        {
            // The changed music makes the Check below restart playback with the race-end clip.
            music = racingEnd;
            targetVolume = 0.65f;
            sharedAudioSource.volume = 0.65f;
            Check();
        }
    }
}
