/*
 * Drives a flame or acid jet from a car. Setup stores the damage settings and starts
 * ExplosionStart, which turns on a box trigger for just under duration seconds. Meanwhile
 * ExplosionCheck emits particles every frame along the car's facing, plus its velocity. Update
 * keeps a looping sound playing while isShooting is set and stops it 0.1 s after shooting ends.
 * Damage follows the same trigger rules as EmpExplosionHelper: full hits on entry, scaled hits on
 * every stay, and never the source car.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FlameHelper : MonoBehaviour
{
	public AudioClip AcidLoop;
	public AudioSource AcidSource;

	public int damage;
	public float duration = 1.0f;
	public float velocity = 20.0f;
	
	public bool emitInverted;

	private float direction = 1.0f;

	private CarControlNoTorque source;
	
	private BoxCollider collider;
	public ParticleEmitter particles;
	private Rigidbody rb;
	
	public float damageProportion;
	public bool doDamageOverTime;
	public bool doInstantDamage;

	public bool isShooting;

	void Awake()
	{
		// A value of −1 makes the particles emit along the car's negative x axis.
		direction = emitInverted ? -1.0f : 1.0f;
	}

	IEnumerator Start()
	{
		// Screens narrower than 640 px shrink the particles. At 320 px the factor is 0.5, which
		// halves the sizes and quarters the random velocity and the forces. Wider screens are left
		// unchanged.
		float factor = Screen.width/640.0f;
		if(factor < 1.0) {
			particles.maxSize *= factor;
			particles.minSize *= factor;
			particles.rndVelocity *= factor * factor;
			particles.GetComponent<ParticleAnimator>().rndForce *= factor * factor;
			particles.GetComponent<ParticleAnimator>().force *= factor * factor;
		}

		AcidSource.clip = AcidLoop;
		AcidSource.loop = true;
		AcidSource.playOnAwake = false;
		AcidSource.volume = 0.4f;

		gameObject.layer = 9;
		
		if(!collider) {
			collider = gameObject.GetComponent<BoxCollider>();
		}
		
		collider.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 0 );
		collider.gameObject.layer = 9;
		
	    // Emits a single 0.5 s burst at start with the box disabled, so the burst raises no
	    // trigger callbacks.
	    UnableBox();
		particles.emit = true;
		particles.worldVelocity = transform.root.rotation * Vector3.right * velocity * direction;
		yield return new WaitForSeconds(0.5f) ;
		particles.emit = false;
		UnableBox();
	}
	
	void EnableBox() {
		gameObject.layer = 9;
	    if(collider) 
		{
			collider.enabled = true;
		}
	}
	
	public void UnableBox() {
		if(collider) 
		{
			collider.enabled = false;
		}
	}
	
	void OnEnable() {
		if(!collider) {
			collider = gameObject.GetComponent<BoxCollider>();
		}
		
		collider.transform.position = new Vector3(transform.position.x, transform.position.y, 0 );
	}
	
 	void Update() {
		gameObject.layer = 9;
		if(isShooting) {
			// While shooting, any pending stop is cancelled so the loop keeps playing.
			CancelInvoke("StopAudio");
		}
		if(isShooting && !AcidSource.isPlaying) {
			AcidSource.Play();
		}
		// The stop is delayed by 0.1 s and scheduled only once, so short gaps in isShooting do not
		// cut the sound.
		if(!isShooting && AcidSource.isPlaying && !IsInvoking("StopAudio")) {
			Invoke("StopAudio", 0.1f);
		}
	}
	
	void StopAudio() {
		AcidSource.Stop();
	}
	
	void OnDisable() {
		UnableBox();
	}
	
	//Emit the flame particles while shooting
	IEnumerator ExplosionCheck() {
		
		while(true) {
			// Reads the root's rigidbody, so the root must have one. The car's velocity is added
			// so the flames keep up with the moving car.
			particles.gameObject.SetActiveRecursively(true);
			particles.emit = true;
			particles.worldVelocity = transform.root.rigidbody.velocity + transform.root.rotation * Vector3.right * velocity * direction;
			if(!isShooting) {
				particles.emit = false;
				yield break;
			}
			yield return null;
		}
	}
	
	IEnumerator ExplosionStart() {
		// A call during an active burst is ignored, although Setup has already stored the new
		// settings.
		if(isShooting) {
			yield break;
		}
		isShooting = true;
		
		EnableBox();
		
		StartCoroutine(ExplosionCheck());
		
		// Stops 0.05 s early, so a duration of 1.0 keeps the box on for 0.95 s.
		yield return new WaitForSeconds(duration - 0.05f) ;
		
        UnableBox();
		
		// Clearing the flag ends ExplosionCheck on its next frame and lets Update schedule the
		// audio stop.
		isShooting = false;
	}
	
	public void Setup(float duration, int damage, CarControlNoTorque source, float propotion, bool overTime, bool instant)
	{
		this.source=source;
		this.duration=duration;
		this.damageProportion=propotion;
		this.damage=damage;
		this.doDamageOverTime=overTime;
		this.doInstantDamage=instant;
		
		StartCoroutine(ExplosionStart());
	}
	
	void OnTriggerEnter(Collider c)
	{
		if(doInstantDamage)
		{
			ExplodeLogically(c, damage);
		}
	}
	
	void OnTriggerStay(Collider c)
	{
		if(doDamageOverTime)
		{
			// Damage 20 with proportion 8 gives 2.5 per stay callback, which is truncated to 2
			// when applied.
			float tmp = damage / damageProportion;
			ExplodeLogically(c, tmp);
		}
	}
	
	/// <summary>
	/// Returns at most one Destructible per collider. It comes from the collider itself when there
	/// is no Rigidbody, or else from its body, skipping the source car.
	/// </summary>
	HashSet<Destructible> GetDestructiblesInsideExplosion (Collider collider) {
		HashSet<Destructible> hits = new HashSet<Destructible>();
		if(collider.attachedRigidbody == null) {
			Destructible tmp = collider.GetComponent<Destructible>();
			if(tmp != null) {
				hits.Add(tmp);
			}
		} else if(collider.attachedRigidbody.GetComponent<CarControlNoTorque>() != source) {
			Destructible tmp = collider.attachedRigidbody.GetComponent<Destructible>();
			if(tmp != null) {
				hits.Add(tmp);
			}
		}
		return hits;
	}
	
	void ExplodeLogically(Collider hit, float damage) {
		HashSet<Destructible> hits = GetDestructiblesInsideExplosion(hit);
		foreach(var destructible in hits)
			HandleDestructibleInsideExplosion(destructible, damage);
	}
	
	void HandleDestructibleInsideExplosion(Destructible destructible, float dmg) {
		// Pairs where both sides are non-Normal are skipped. Otherwise the hit is credited to the
		// source's index.
		if(destructible.type != DestructibleType.Normal && source.GetComponent<Destructible>().type != DestructibleType.Normal) {
			return;
		}
		if(source) {
			destructible.ChangeLife(-(int)dmg, true, source.GetComponent<CarControlNoTorque>().index);
		}
	}
}
