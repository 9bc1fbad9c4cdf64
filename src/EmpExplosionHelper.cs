/*
 * Runs a timed area-damage pulse. Setup stores the settings and starts ExplosionStart, which
 * waits, scales the visual to the radius, plays the animation and particles, and then turns on a
 * trigger sphere for duration seconds. While the sphere is on, each collider that enters or stays
 * is mapped to at most one Destructible, which loses life unless it is the source car. When the
 * pulse ends, the parent's WeaponFire is told it can fire again, so this object must sit under a
 * WeaponFire.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EmpExplosionHelper : MonoBehaviour
{
	public GameObject obj;
	public float radius; //explosion radius
	public float duration; //deal some damage here
	public int damage; //max damage done in duration
	
	public int bossDamage = 1000;

	private CarControlNoTorque source;

	private SphereCollider sphere;
	
	public Animation expAnim;
	public ParticleSystem particles;
	private Rigidbody rb;
	
	public float startTime;
	public float damageProportion;
	public bool doDamageOverTime;
	public bool doInstantDamage;
	
	public GameObject explosionSizeController;
	
	public float animationDelayDmg;

	public Vector3 originalTransform;
	
	public bool isBoss;

	public AudioClip ready;
	public AudioSource ligando;

	void Awake()
	{
		// A kinematic Rigidbody is added with the trigger so Unity sends trigger callbacks even
		// for colliders that have no Rigidbody of their own.
		sphere = gameObject.AddComponent("SphereCollider") as SphereCollider;
		sphere.isTrigger = true;
		
		rb = gameObject.AddComponent("Rigidbody") as Rigidbody;
		rb.isKinematic = true;
	}
	
	void Start()
	{
		// Flattens the position to z 0 and moves the object to layer 9 before anything plays.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 0 );
		gameObject.layer = 9;
		
		if(expAnim) {
			expAnim["EMP"].speed = 1.0f;
			expAnim.Play();
		}
		
	    // The sphere stays off until ExplosionStart turns it on after its delays.
	    UnableSphere();
		
		// Zero means the scale reference has not been measured yet. ExplosionStart fills it in
		// once.
		originalTransform = Vector3.zero;
	}
	
	void EnableSphere() {
		// Plays the ready clip at the world origin at volume 0.7, in addition to the clip
		// ExplosionStart plays at the root.
		AudioSource.PlayClipAtPoint(ready, Vector3.zero, 0.7f);
		sphere.enabled = true;
	}
	
	public void UnableSphere() {
		if(sphere) {
			sphere.enabled = false;
		} else {
			Debug.LogError("I dont have a sphere to enable");
		}
	}
	
	/// <summary>
	/// Particles are stopped on each enable, so a reused object starts with no leftover emission.
	/// </summary>
	void OnEnable() {
		if(expAnim) {
			StartCoroutine(BugFixAnimation());
		}
		if(particles) {
			particles.Stop();
		}
	}
	
	/*
	 * This is a bug fix. There's some graphical problem when we replay the animation too quick.
	 */
	IEnumerator BugFixAnimation() {
		// The animation is moved far away and run at speed 10000, then reset to normal speed and
		// position once it stops playing.
		expAnim.gameObject.transform.localPosition = new Vector3(1000, 1000, 1000);
		expAnim["EMP"].speed = 10000;
		expAnim.Play();
		while(expAnim.isPlaying) {
			yield return null;
		}
		expAnim["EMP"].speed = 1.0f;
		expAnim.gameObject.transform.localPosition = Vector3.zero;
	}
	
	void OnDisable() {
		UnableSphere();
	}
	
	IEnumerator ExplosionStart() {
		ligando.Play();
		
		yield return new WaitForSeconds(startTime);

		if(originalTransform == Vector3.zero)
		{
			// Measured once as 4.5 × the first local scale and then cached, so later calls scale
			// from that reference instead of compounding. With a scale of 1 the reference is 4.5,
			// and a radius of 9 gives a scale of 2.
			originalTransform = new Vector3(explosionSizeController.transform.localScale.x*4.5f, explosionSizeController.transform.localScale.y*4.5f, explosionSizeController.transform.localScale.z*4.5f) ;
		}
		
		explosionSizeController.transform.localScale= new Vector3(radius/originalTransform.x, radius/originalTransform.y, radius/originalTransform.z);
			
		
		if(expAnim) {
			expAnim["EMP"].speed = 1.0f;
			expAnim.Play();
		}
		if(particles) {
			particles.Play();
		}
		
		// Damage starts only after animationDelayDmg more seconds.
		yield return new WaitForSeconds(animationDelayDmg);
		ligando.Stop();
		AudioSource.PlayClipAtPoint(ready, transform.root.position, 0.5f);
		
		EnableSphere();
		
		yield return new WaitForSeconds(duration) ;
		
        UnableSphere();
		
		// Needs a WeaponFire on the parent. It is signalled only after the sphere is turned off.
		transform.parent.GetComponent<WeaponFire>().SetReadyToFire();
	}
	
	public void Setup(float duration, float radius, int damage, CarControlNoTorque source, float startTime, float propotion, bool overTime, bool instant, float ddmg)
	{
		this.source=source;
		this.duration=duration;
		this.damageProportion=propotion;
		this.radius=radius;
		this.damage=damage;
		
		
		// A boss always deals bossDamage, whatever damage was passed in.
		if(isBoss)
		{
			this.damage = bossDamage;	
		}
		
		// The physics radius is set at once, but the sphere stays disabled until ExplosionStart
		// enables it.
		sphere.radius=radius;
		this.startTime=startTime;
		this.doDamageOverTime=overTime;
		this.doInstantDamage=instant;
		this.animationDelayDmg=ddmg;
		
		StartCoroutine(ExplosionStart());
	}
	
	void Update() {
		// Rotation is reset every frame so the effect stays upright whatever the parent does.
		gameObject.transform.rotation = Quaternion.identity;
	}
	
	void OnTriggerEnter(Collider c)
	{
		if(doInstantDamage)
		{
			// In instant mode, each collider is hit once, with full damage, when it enters.
			ExplodeLogically(c, damage);
		}
	}
	
	void OnTriggerStay(Collider c)
	{
		if(doDamageOverTime)
		{
			// In over-time mode, damage / damageProportion is applied on every stay callback.
			// Damage 30 with proportion 4 gives 7.5, which HandleDestructibleInsideExplosion
			// truncates to 7.
			float tmp = damage / damageProportion;
			ExplodeLogically(c, tmp);
		}
	}
	
	/// <summary>
	/// Returns at most one Destructible. A collider with no Rigidbody uses its own component;
	/// otherwise the body's component is used, unless that body is the source car.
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
		// Nothing happens when both the target and the source are non-Normal types. Damage also
		// needs a live source, whose index is passed to ChangeLife to credit the hit.
		if(destructible.type != DestructibleType.Normal && source && source.GetComponent<Destructible>().type != DestructibleType.Normal) {
			print("nothing to do here!");
			return;
		}
		if(source) {
			destructible.ChangeLife(-(int)dmg, true, source.GetComponent<CarControlNoTorque>().index);
		}
	}
}
