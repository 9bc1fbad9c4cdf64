/*
 * Runs one harpoon shot from launch to retraction. Setup stores both ends in each transform's
 * local space. After each fixed step the coroutine in Start recomputes the world ends. The head
 * flies out, waits, then drags the hooked car toward the shooter and damages it up close, or reels
 * back empty. Update draws the head and stretches the chain between the ends.
 */
using UnityEngine;
using System.Collections;

public class HarpoonHelper : MonoBehaviour {
	
	
	public float velocityApplied = 30;
	/// <summary>
	/// Squared, so 4 means damage lands within 2 units.
	/// </summary>
	public float explosionRadiusSqr = 4;
	public float harpoonSpeed = 200;
	public float timeToWaitAfterHittingCar = 0.2f;
	public float timeToWaitAfterNotHittingCar = 0.2f;
	/// <summary>
	/// Extra length per second that the line may gain while pulling before it snaps.
	/// </summary>
	public float relativeSpeedToBreak = 10;
	
	
	Transform source;
	Vector3 sourceLocalPosition;
	Vector3 sourcePosition;
	
	Transform target;
	Vector3 targetLocalPosition;
	Vector3 targetPosition;
	
	public int damage;
	
	Vector3 diffVector;
	
	public Transform chain;
	public Material straightChainMaterial;
	public Renderer harpoonFull;
	public Renderer harpoonPart;
	
	/// <summary>
	/// Current length from source to head, starting at the chain's built-in offset.
	/// </summary>
	float distance;
	
	bool launching = true;
	float timer;
	
	WeaponFire weaponFire;
	
	float zPosition;
	
	bool hitSomething;
	
	CarControlNoTorque sourceCarControl;
	
	public void Setup(WeaponFire weaponFire, 
		Transform source, Vector3 sourcePosition, 
		Transform target, Vector3 targetPosition,
		float zPosition, int damage, bool hitSomething) {
		this.source = source;
		
		if (source != null) {
			this.sourceLocalPosition = source.InverseTransformPoint(sourcePosition);
			this.sourceCarControl = source.GetComponent<CarControlNoTorque>();
		} else {
			this.sourceLocalPosition = sourcePosition;
		}
		
		this.target = target;
		if (target != null) {
			this.targetLocalPosition = target.InverseTransformPoint(targetPosition);
		}
		this.targetPosition = targetPosition;
		
		// chain.localPosition.x is negative, so the starting length is the positive offset already
		// covered by the chain bone.
		this.distance = -chain.localPosition.x; // This size is already comprised in chain bone length.
		this.zPosition = zPosition;
		
		Vector3 position = sourcePosition;
		position.z = zPosition;
		
		var direction = targetPosition - sourcePosition;
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		transform.position = position + direction.normalized * this.distance;
		
		this.weaponFire = weaponFire;
		// The weapon keeps a cooldown of 10000 while the harpoon is out; SelfDestruct calls
		// SetInCooldown when the harpoon ends.
		weaponFire.SetCooldown(10000);
		
		this.damage = damage;
		
		this.hitSomething = hitSomething;
		
		weaponFire.GetComponent<HarpoonEffects>().OnHarpoonStart();
		harpoonFull.enabled = true;
		harpoonPart.enabled = false;
	}
	
	IEnumerator Start()
    {
        while (true)
        {
            // Waiting for each fixed update runs the logic after that physics step.
            yield return new WaitForFixedUpdate();
            LateFixedUpdate();
        }
    }
	
	void SelfDestruct()
	{
		weaponFire.SetInCooldown();
		Destroy(gameObject);
		weaponFire.GetComponent<HarpoonEffects>().OnHarpoonStop();
	}
	
	void StartToPull()
	{
		launching = false;
		chain.renderer.material = straightChainMaterial;
	
		if (target != null) {
			timer = timeToWaitAfterHittingCar;
		} else {
			timer = timeToWaitAfterNotHittingCar;
		}
			
		distance = diffVector.magnitude;
		
		if (hitSomething) {
			harpoonFull.enabled = false;
			harpoonPart.enabled = true;
		}
	}
	
	void LateFixedUpdate()
	{
		// The harpoon ends when the shooter is gone, inactive or no longer simulating.
		if (source == null || !source.gameObject.active || !sourceCarControl.isSimulating) {
			SelfDestruct();
			return;
		}
		if (target != null) {
			var targetDestructible = target.GetComponent<Destructible>();
			// An invincible or inactive target is dropped, and the harpoon then reels back empty.
			if((targetDestructible != null && targetDestructible.invincible) || !target.gameObject.active) {
				target = null; // Target may have died
				hitSomething = false;
				harpoonFull.enabled = true;
				harpoonPart.enabled = false;
			}
		}
		
		sourcePosition = source.TransformPoint(sourceLocalPosition);
		if (target != null) {
			targetPosition = target.TransformPoint(targetLocalPosition);
		}
		
		diffVector = targetPosition - sourcePosition;
		
		if (launching) {
			distance += harpoonSpeed * Time.fixedDeltaTime;
			
			// Compares squares to avoid a square root. At a speed of 200 and a step of 0.02 s, the
			// head grows 4 units per step.
			if (distance * distance >= diffVector.sqrMagnitude) {
				StartToPull();
			}
		} else {
			if (timer > 0) {
				timer -= Time.fixedDeltaTime;
				distance = diffVector.magnitude;
			} else {
				if (target != null) {
					// Moves the target toward the source by velocityApplied times the frame time
					// each step.
					target.rigidbody.MovePosition(target.rigidbody.position - diffVector.normalized * Time.deltaTime * velocityApplied);
					
					// Apply damage if very close. Do this before changing diffVector.
					var gapSqr = (targetPosition - sourcePosition).sqrMagnitude;
					if (gapSqr < explosionRadiusSqr) {
						var targetDestructible = target.GetComponent<Destructible>();
						if (targetDestructible != null) {
							targetDestructible.ChangeLife(-damage, false, 
								source.GetComponent<CarControlNoTorque>().index);
						}
						weaponFire.GetComponent<HarpoonEffects>().OnHarpoonHit();
						SelfDestruct();
						return;
					}
					
					// If the gap grew by more than relativeSpeedToBreak times the step (0.2 at 10
					// and 0.02 s), the line snaps.
					var breakingGap = distance + Time.fixedDeltaTime * relativeSpeedToBreak;
					if (gapSqr > breakingGap * breakingGap) {
						SelfDestruct();
						return;
					}
					distance = Mathf.Sqrt(gapSqr);
				} else {
					harpoonFull.enabled = true;
					harpoonPart.enabled = false;
					distance -= harpoonSpeed * Time.fixedDeltaTime;
					// The empty harpoon ends once it is back to the chain's starting offset.
					if (distance <= -chain.localPosition.x) { // Because distance is inverted ;)
						SelfDestruct();
					}
				}
			}
		}
	}
	
	void Update()
	{
		Vector3 position = sourcePosition + diffVector.normalized * distance;
		position.z = zPosition;
		
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(diffVector.y, diffVector.x) * Mathf.Rad2Deg);
		transform.position = position;
		
		// Subtracts the offset so only the visible chain is scaled; the x scale is negated along
		// with the chain offset, and the texture tiles every 2 units.
		var chainSize = distance + chain.localPosition.x;
		
		if (launching) {
			chain.localScale = new Vector3(-chainSize, 0.5f, 1);
		} else {
			chain.localScale = new Vector3(-chainSize, 0.125f, 1);
		}
		chain.renderer.material.mainTextureScale = new Vector2(chainSize * 0.5f, 1);
	}
}
