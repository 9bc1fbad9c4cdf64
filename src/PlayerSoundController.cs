/*
 * Plays a car's sounds through four child AudioSources that Awake creates, one for each clip role.
 * Callers drive it through the On and Set methods. The engine source plays its start clip once,
 * then switches to a looping engine clip whose pitch follows SetEngineLevel. The engine and the
 * nitro loop both fade out at one volume unit per second before they stop.
 */
using UnityEngine;
using System.Collections;

public class PlayerSoundController : MonoBehaviour {

	public AudioClip nitroInitSound;
	public AudioClip nitroLoopSound;
	public AudioClip engineStartSound;
	public AudioClip engineSound;
	public AudioClip flipSound;
	
	private AudioSource nitroInit;
	private AudioSource nitroLoop;
	private AudioSource engine;
	private AudioSource flip;
	
	public float minEnginePitch = 0.75f;
	public float maxEnginePitch = 1.25f;
	public float freeEnginePitch = 1.5f;
	
	void Awake() {
		nitroInit = new GameObject("nitroInit").AddComponent<AudioSource>();
		nitroInit.transform.parent = transform;
		nitroInit.clip = nitroInitSound;
		nitroInit.loop = false;
		nitroInit.playOnAwake = false;
		
		nitroLoop = new GameObject("nitroLoop").AddComponent<AudioSource>();
		nitroLoop.transform.parent = transform;
		nitroLoop.clip = nitroLoopSound;
		nitroLoop.loop = true;
		nitroLoop.playOnAwake = false;

		engine = new GameObject("engine").AddComponent<AudioSource>();
		engine.transform.parent = transform;
		engine.clip = engineStartSound;
		engine.loop = false;
		engine.playOnAwake = false;

		flip = new GameObject("flip").AddComponent<AudioSource>();
		flip.transform.parent = transform;
		flip.clip = flipSound;
		flip.loop = false;
		flip.playOnAwake = false;
	}

	public void OnFlipOnAir() {
		flip.Play();
	}

	public void OnEngineStart() {
		StartCoroutine(EngineStart());
	}
	
	IEnumerator EngineStart() {
		engine.Play();
		// Waits for the full start clip before switching to the looping clip at half volume.
		yield return new WaitForSeconds(engineStartSound.length);
		engine.clip = engineSound;
		engine.loop = true;
		engine.volume = 0.5f;
		engine.Play();
	}

	public void SetEngineLevel(float level) {
		// With the defaults, level 0 gives pitch 0.75, 0.5 gives 1.0 and 1 gives 1.25; Mathf.Lerp
		// clamps levels outside 0 to 1.
		engine.pitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, level);
	}

	public void SetEngineFree() {
		engine.pitch = freeEnginePitch;
	}

	public void OnEngineStop() {
		StartCoroutine(EngineStop());
	}

	IEnumerator EngineStop() {
		// Starting from volume 0.5, the fade takes about half a second.
		while(engine.volume > 0.0f) {
			engine.volume -= Time.deltaTime;
			yield return 0;
		}
		engine.Stop();
	}
	
	public void OnStartNitro() {
		nitroInit.volume = 1.0f;
		nitroInit.Play();
		// Resets the volume, because NitroStop leaves it at or below zero.
		nitroLoop.volume = 0.5f;
		nitroLoop.Play();
	}

	public void OnEndNitro() {
		StartCoroutine(NitroStop());
	}
	
	IEnumerator NitroStop() {
		while(nitroLoop.volume > 0.0f) {
			nitroLoop.volume -= Time.deltaTime;
			yield return 0;
		}
		nitroLoop.Stop();
	}
}
