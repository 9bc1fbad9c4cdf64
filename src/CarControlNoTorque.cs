/*
 * Simulates a car that moves in the x–y plane: Start caches components, derives an engine force
 * curve and shifts graphics in depth, and FixedUpdate turns input and wheel contact into forces,
 * counts airborne flips into timed boost and caps speed. Update only places wheel graphics and
 * drives particles and sounds. Per-step flags such as hasCollided, explodedThisFrame and
 * invisibleBoostPower are set by callbacks or OnDeath and cleared at the end of each FixedUpdate.
 * Boost timing, boost forces and the position history run only on the instance responsible for the
 * car; remote copies get boost visuals through SetBoostStateRemote. OnDeath either destroys the
 * car or respawns it with boost and motion reset.
 */
using UnityEngine;
using System.Collections;

public class CarControlNoTorque : MonoBehaviour {
    /// <summary>
    /// Full forward acceleration, used while the fastest grounded drive wheel is at or below
    /// topSpeedFullTorque; above that the force tapers to zero at topSpeed.
    /// </summary>
    public float acceleration = 7f;
    public Vector3 centerOfMass = new Vector3(0f, -0.5f, 0f);
    public float rotationTorque = 10f;
    public float topSpeed = 20f;
    public float topSpeedFullTorque = 1f;
    public float boostForce = 10f;
    public float boostTimePerFlip = 1f; // value is in seconds
    private float accelerationCooldown = 1f; // short cooldown to make the acceleration feel smoother
    /// <summary>
    /// Bits 10 and 11, so the ground raycasts in OnBadLand and OnDeath only hit colliders on layers
    /// 10 and 11.
    /// </summary>
    private const int groundLayerMask = 1024 | 2048;
    public RuntimeWheel[] wheels;
    /// <summary>
    /// One array per wheel holding that wheel graphic's children tagged Rotate; an entry stays null
    /// when the wheel has none, and Update skips it.
    /// </summary>
    public Transform[][] rotatingParts;

    public float stabilityDownforce = 0f;
    private float enginePower = 0f;
    private float dragAcceleration = 0f;

    /// <summary>
    /// Set by OnCollisionStay during the physics step and cleared at the end of FixedUpdate, so
    /// FixedUpdate sees contacts from the previous step; any contact resets the flip count.
    /// </summary>
    [HideInInspector] public bool hasCollided = true;
    public bool isGrounded = true;
    public bool isFullyGrounded = true;
    /// <summary>
    /// Degrees a turn may fall short of 360 and still count as a flip; with 60, a flip is counted
    /// once accumulated rotation reaches 300.
    /// </summary>
    public float rotationTolerance = 60f;

    private CarInput input;
    private Destructible life;
    private Rigidbody carRigidbody;
    public bool isSimulating = true;
    public ParticleEmitter boostParticleSystem;
    public ParticleEmitter boostParticleSystem2;
    public ParticleEmitter smokeParticleSystem;
    private AudioSource smokeSound;
    public int percentageToShowSmoke = 30;
    /// <summary>
    /// Counts down from accelerationCooldown while driving and scales the drive force, so traction
    /// ramps in after landing or respawn.
    /// </summary>
    private float accelerationTime = 0f;
    private float lastAngle = 0f;
    private float totalRotation = 0f; // accumulates rotation during flight
    /// <summary>
    /// Seconds of boost left; each flip adds boostTimePerFlip once all wheels touch the ground.
    /// </summary>
    public float currentBoostTime = 0f;
    /// <summary>
    /// Flips counted in the air and not yet turned into boost time.
    /// </summary>
    public int boostCount = 0;
    private float zOffset = 0f;
    /// <summary>
    /// Guards OnDeath against running twice within one physics step.
    /// </summary>
    private bool explodedThisFrame;
    public Transform explosionPrefab;

    public PlayerSoundController playerSound;
    private CarStatsInRace stats;

    public CarUseOne weaponChooser;

    /// <summary>
    /// Set by OnTriggerStay while inside a boost trigger and reset at the end of each FixedUpdate,
    /// so the push lasts only while contact continues.
    /// </summary>
    private float invisibleBoostPower;
    private float invisibleBoostMinSpeedSqr;
    private float invisibleDrag;

    public bool finished;

    /// <summary>
    /// Seconds during which air rotation input is ignored; set to 0.5 after a respawn.
    /// </summary>
    private float ignoreRotationTimer;

    private bool allNitroRule;

    public float slowdownDecay = 0.01f;
    /// <summary>
    /// Current speed factor from ReduceSpeed, recovering by slowdownDecay each physics step up to
    /// 1.
    /// </summary>
    private float currentSlowdown = 1f;

    public GameObject explodedPrefab;
    private GameObject explodedPart;
    public bool useShieldConsumable;
    public bool useMissilesConsumable;
    public bool useBoostConsumable;
    public GameObject shieldPrefab;
    private float boostConsumableTime;

    private Transform extraWeapon;

    public CarControllerRemotePlayer carControllerRemotePlayer;
    public int index;

    private enum BoostState {
        Off, On, Super
    }

    private BoostState boostState;

    /// <summary>
    /// Positions from the last 60 physics steps of the responsible instance, oldest first.
    /// </summary>
    public System.Collections.Queue backTrack;

    private float debugCooldown = 0f;

    private PlayerLabelIngame playerLabelIngame;

	private void Start () {
        CarSetupNoTorque setup = GetComponent<CarSetupNoTorque>();
        if (setup) {
            setup.Setup();
        }
        rigidbody.centerOfMass = centerOfMass;

        // Drag and power are chosen so the force curve meets acceleration at topSpeedFullTorque
        // and falls to zero at topSpeed; with 7, 1 and 20, drag ≈ 0.368, power ≈ 7.37, and 7.37/1
        // − 0.368 = 7. This needs topSpeed greater than topSpeedFullTorque.
        dragAcceleration = acceleration * topSpeedFullTorque / (topSpeed - topSpeedFullTorque);
        enginePower = dragAcceleration * topSpeed;

        input = GetComponent<CarInput>();
        life = GetComponent<Destructible>();
        carRigidbody = rigidbody;
        // Starting at the full cooldown means there is no drive force on the first grounded step.
        accelerationTime = accelerationCooldown;

        // Uses zOffset, so OffsetGraphicsDepth must be called before Start for the shift to apply.
        SetupGraphicsDepth();
        CheckRotatingParts();

        smokeSound = audio;
        stats = GetComponent<CarStatsInRace>();

        weaponChooser = transform.FindChild("Weapon").GetComponent<CarUseOne>();
        extraWeapon = transform.FindChild("ExtraWeapon");


        invisibleBoostPower = 0f;
        invisibleBoostMinSpeedSqr = 0f;

        finished = false;
        boostState = BoostState.Off;

        // Read once here; FixedUpdate uses it to keep boost time topped up while the race runs.
        allNitroRule = RaceSettings.Instance.specialRule == SpecialRule.AllNitro;

        // Runs after weaponChooser is found, which the missiles branch depends on.
        InitializeConsumables();

        backTrack = new System.Collections.Queue(60);
	}

    /// <summary>
    /// Runs before Start. On performance levels 0 and 1, particle lifetime and emission are scaled
    /// down, by 0.25 and 0.5 respectively.
    /// </summary>
    void Awake() {
        int perf = GlobalVars.devicePerformanceLevel;
        if (GlobalVars.devicePerformanceLevel < 2) {
            float fraction = (perf + 1f) / (4f);

            boostParticleSystem.maxEnergy *= fraction;
            boostParticleSystem.maxEmission *= fraction;

            smokeParticleSystem.maxEnergy *= fraction;
            smokeParticleSystem.maxEmission *= fraction;

            boostParticleSystem2.maxEnergy *= fraction;
            boostParticleSystem2.maxEmission *= fraction;
        }
    }

    /// <summary>
    /// Applies the consumables flagged on this car: missile ammo, a shield with its model parented
    /// at the current depth offset, and boost time with the special nitro colours.
    /// </summary>
    public void InitializeConsumables() {
        if (useMissilesConsumable && weaponChooser != null) {
            // With more than one weapon option, option 1 is selected and given the global missile
            // amount; otherwise option 0 gets 6 rounds.
            if (weaponChooser.options.Length > 1) {
                weaponChooser.SetIndex(1);
                weaponChooser.GetOption(1).GetComponent<WeaponFire>().SetCurrentAmmo(GlobalVars.missilesConsumableAmount);
            } else {
                weaponChooser.GetOption(0).GetComponent<WeaponFire>().SetCurrentAmmo(6);
            }
        }

        if (useShieldConsumable) {
            GetComponent<Destructible>().SetShieldLife();
            if (shieldPrefab != null) {
                GameObject shield = Instantiate(shieldPrefab) as GameObject;
                shield.transform.parent = transform;
                shield.transform.localPosition = new Vector3(0f, 0f, zOffset);
                shield.transform.localRotation = Quaternion.identity;
            }
        }

        if (useBoostConsumable) {
            boostConsumableTime = GlobalVars.boostConsumableTime;
            boostParticleSystem.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.specialNitroColorMain;
            boostParticleSystem2.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.specialNitroColorSecond;
        }
    }

    /// <summary>
    /// Two passes per wheel: the first counts children tagged Rotate to size the array, the second
    /// fills it in child order.
    /// </summary>
    public void CheckRotatingParts() {
        rotatingParts = new Transform[wheels.Length][];
        for (int i = 0; i < wheels.Length; ++i) {
            int n = 0;
            Transform wheelGraphic = wheels[i].wheelGraphic;
            for (int c = 0; c < wheelGraphic.childCount; ++c) {
                Transform child = wheelGraphic.GetChild(c);
                if (child.CompareTag("Rotate")) {
                    ++n;
                }
            }

            if (n > 0) {
                rotatingParts[i] = new Transform[n];
                n = 0;
                for (int c = 0; c < wheelGraphic.childCount; ++c) {
                    Transform child = wheelGraphic.GetChild(c);
                    if (child.CompareTag("Rotate")) {
                        rotatingParts[i][n++] = child;
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Only stores the offset; SetupGraphicsDepth and InitializeConsumables apply it later.
    /// </summary>
    public void OffsetGraphicsDepth(float zOffset) {
        this.zOffset = zOffset;
    }

    /// <summary>
    /// Adds zOffset to the local z of each graphics child. BodyGraphics, Wheels and Weapon are
    /// dereferenced without a check; the other children are optional.
    /// </summary>
    private void SetupGraphicsDepth() {
        Transform transform;
        Vector3 position;

        transform = this.transform.FindChild("BodyGraphics");
        position = transform.localPosition;
        position.z += zOffset;
        transform.localPosition = position;

        transform = this.transform.FindChild("Accessories");
        if (transform != null) {
            position = transform.localPosition;
            position.z += zOffset;
            transform.localPosition = position;
        }

        transform = this.transform.FindChild("Particles");
        if (transform != null) {
            position = transform.localPosition;
            position.z += zOffset;
            transform.localPosition = position;
        }

        transform = this.transform.FindChild("Decals");
        if (transform != null) {
            position = transform.localPosition;
            position.z += zOffset;
            transform.localPosition = position;
        }

        transform = this.transform.FindChild("Strips");
        if (transform != null) {
            position = transform.localPosition;
            position.z += zOffset;
            transform.localPosition = position;
        }

        transform = this.transform.FindChild("ExtraWeapon");
        if (transform != null) {
            position = transform.localPosition;
            position.z += zOffset;
            transform.localPosition = position;
        }

        transform = this.transform.FindChild("Wheels");
        position = transform.localPosition;
        position.z += zOffset;
        transform.localPosition = position;

        transform = this.transform.FindChild("Weapon");
        position = transform.localPosition;
        position.z += zOffset;
        transform.localPosition = position;
    }

    /// <summary>
    /// A copy that is not responsible for the car is only snapped onto the ground below, while the
    /// responsible copy dies if it is simulating.
    /// </summary>
    public void OnBadLand(){
        if (!IsResponsibleForThisCar()) {
            RaycastHit hit;
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, float.PositiveInfinity, groundLayerMask)) {
				transform.position = hit.point + hit.normal;
				// Rotates the car so its up vector matches the ground normal; a normal of (−0.707,
				// 0.707) gives Atan2(0.707, 0.707) = 45°.
				transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(-hit.normal.x, hit.normal.y));
            } 
        } else if (isSimulating) {
            OnDeath(-1);
        }
    }

    /// <summary>
    /// Invoked 5 seconds after an explosion to hide the reused debris object.
    /// </summary>
    private void HideExploded() {
        if (explodedPart != null) {
            explodedPart.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// A final death always destroys the car instead of respawning it.
    /// </summary>
    public void FinalDeath() {
        OnDeath(-1, true);
    }

    public void OnDeath(int aggressor) {
        OnDeath(aggressor, false);
    }

    /// <summary>
    /// Notifies the remote controller, credits the aggressor, plays the explosion and throws
    /// debris, then either destroys the car or respawns it.
    /// </summary>
    public void OnDeath(int aggressor, bool final) {
        if (explodedThisFrame) {
            return;
        }
        explodedThisFrame = true;

        if (carControllerRemotePlayer != null) {
            carControllerRemotePlayer.Explode(aggressor, transform.position);
        }

        // For statistic purpose, get the one who destroyed this
        if (aggressor >= 0) {
            // The aggressor indexes RaceControl.instance.cars; callers pass −1 when no car caused
            // the death, which skips the kill credit.
            CarStatsInRace aggStats = RaceControl.instance.cars[aggressor].GetComponent<CarStatsInRace>();
            if (aggStats) {
                aggStats.AddKill(GetComponent<Destructible>().type);
                aggStats.SendMessage("OnKill", SendMessageOptions.DontRequireReceiver);
            }
        }
        if (stats != null) {
            stats.deathCount++;	
        }

        Vector3 currentPosition = transform.position;
		Vector3 explosionPosition = currentPosition;
		// The explosion effect is placed at a fixed z of −40 instead of the car's depth.
		explosionPosition.z = -40f;

		if (explosionPrefab != null) {
			AudioSource.PlayClipAtPoint (explosionPrefab.GetComponent<RandomSound> ().audio.clip, transform.root.position);
			ObjectPool.Create (explosionPrefab.gameObject, explosionPosition);
		}

        // The debris object is created on first death and reactivated afterwards, so one instance
        // serves every explosion of this car.
        if (explodedPrefab != null) {
            if (explodedPart == null) {
                explodedPart = Instantiate(explodedPrefab) as GameObject;
            } else {
                explodedPart.SetActiveRecursively(true);
            }
            Rigidbody explodedPartRigidbody = explodedPart.rigidbody;
            explodedPartRigidbody.position = currentPosition;
            // Random horizontal and vertical speed up to 10, plus 20 upward, so debris always
            // flies up; spin is up to 20 either way around z.
            Vector2 velocity = Random.insideUnitCircle * 10;
            velocity.y += 20;
            explodedPartRigidbody.velocity = velocity;
            explodedPartRigidbody.angularVelocity = new Vector3(0f, 0f, Random.Range(-20f, 20f));
            // Cancelling first restarts the 5-second hide timer when the car dies again before
            // debris is hidden.
            this.CancelInvoke("HideExploded");
            this.Invoke("HideExploded", 5.0f);
        }

        // && binds tighter than ||, so the car is destroyed when final is true, or on a bonus
        // track when it is not the player's car and its life is zero.
        if (RaceSettings.Instance.specialRule == SpecialRule.BonusTrack && transform.root.gameObject != RaceControl.instance.GetPlayerCar() && life.currentLife == 0 || final) {
            transform.root.gameObject.SetActiveRecursively(false);
            Destroy(transform.root.gameObject);

        } else {
            // A checkpoint area within 1 unit on layer 20 takes priority as the respawn point.
            Collider[] colliders = Physics.OverlapSphere(currentPosition, 1f, 1 << 20);

            if (colliders.Length > 0) {
                transform.position = colliders[0].GetComponent<CheckPointArea>().respawnPosition;
                transform.rotation = Quaternion.identity;

            } else {
                RaycastHit hit;
                if (Physics.Raycast(currentPosition + Vector3.up * 0.5f, Vector3.down, out hit, float.PositiveInfinity, groundLayerMask)) {
                    if (hit.collider.gameObject.name.Equals("TunnelAvoidance")) { // Original name, keep it like this to support old trails
                        transform.position = RaceControl.instance.ClosestCheckPoint(currentPosition);
                        transform.rotation = Quaternion.identity;
                    } else {
                        transform.position = hit.point + hit.normal;
                        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(-hit.normal.x, hit.normal.y));
                    }
                
                } else if (RaceControl.instance != null) {
                    transform.position = RaceControl.instance.ClosestCheckPoint(currentPosition);
                    transform.rotation = Quaternion.identity;
                }
            }
            // Kinematic bodies keep their velocity untouched.
            if (!carRigidbody.isKinematic) {
                carRigidbody.velocity = Vector3.zero;
                carRigidbody.angularVelocity = Vector3.zero;
            }
            boostCount = 0;
            currentBoostTime = 0f;
            // A death ends the consumable boost early and restores the normal nitro colours.
            if (boostConsumableTime > 0f) {
                boostConsumableTime = 0f;
                boostParticleSystem.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorMain;
                boostParticleSystem2.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorSecond;
            }
            totalRotation = 0f;

            // The camera lag starts only when the camera follows this car and the race is not
            // finished for it.
            CameraControl cc = Camera.main.GetComponent<CameraControl>();
            if (cc.target == transform && !finished)
                cc.StartLag();

            accelerationTime = accelerationCooldown;
            // Briefly blocks air rotation input so the respawned car is not spun at once.
            ignoreRotationTimer = 0.5f;
            // A new Respawner object is created for this car on every respawn.
            GameObject respawnGuardianGO = new GameObject("Respawner");
            Respawner respawner = respawnGuardianGO.AddComponent<Respawner>();
            respawner.target = gameObject;

        }
    }

    public void SetFinished() {
        finished = true;
        life.invincible = true;
    }

    /// <summary>
    /// Returns early if already simulating. Inactive renderers must be included in the search
    /// because disabling deactivated their objects.
    /// </summary>
    public void SetSimulationEnabled() {
        if (isSimulating)
            return;
        isSimulating = true;
        carRigidbody.isKinematic = false;
        enabled = true;
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>(true)) {
            mr.gameObject.active = true;
        }
        if (weaponChooser != null) {
            AutoAim autoAim = weaponChooser.GetSelected().GetComponent<AutoAim>();
            if (autoAim != null)
                autoAim.enabled = true;
        }
        if (extraWeapon != null) {
            AutoAim autoAim = extraWeapon.GetComponent<AutoAim>();
            if (autoAim != null) {
                autoAim.enabled = true;
            }
        }

        // Finished cars stay invincible.
        if (!finished)
            life.invincible = false;
    }

    /// <summary>
    /// Freezes the car as kinematic, stops effects and sound, hides renderers, stops auto-aim and
    /// makes the car invincible until re-enabled.
    /// </summary>
    public void SetSimulationDisabled() {
        if (!isSimulating)
            return;
        isSimulating = false;
        carRigidbody.isKinematic = true;
        if (smokeParticleSystem != null) {
            smokeParticleSystem.emit = false;
            if (smokeSound != null) {
                smokeSound.Stop();
            }
        }
        if (boostParticleSystem != null) {
            boostParticleSystem.emit = false;
        }
        if (boostParticleSystem2 != null) {
            boostParticleSystem2.emit = false;
        }
        enabled = false;
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>()) {
            mr.gameObject.active = false;
        }
        if (weaponChooser != null) {
            AutoAim autoAim = weaponChooser.GetSelected().GetComponent<AutoAim>();
            if (autoAim != null)
                autoAim.enabled = false;
        }
        if (extraWeapon != null) {
            AutoAim autoAim = extraWeapon.GetComponent<AutoAim>();
            if (autoAim != null) {
                autoAim.enabled = false;
            }
            // CarInput.Reset sets accelerate to −1, so the extra weapon's input reads as braking.
            CarInput carInput = extraWeapon.GetComponent<CarInput>();
            if (carInput != null) {
                carInput.Reset();
            }
        }
        life.invincible = true;
    }

    /// <summary>
    /// Runs per frame for visuals only; skipped when paused or not simulating.
    /// </summary>
    private void Update() {
        if (!isSimulating || Time.timeScale == 0f) {
            return;
        }
        // update wheel graphic	
        for (int i = 0; i < wheels.Length; ++i) {
            Transform wheelGraphic = wheels[i].wheelGraphic;
            WheelCollider wheelCollider = wheels[i].wheelCollider;
            // update suspension position
            WheelHit wheelHit;
            if (wheelCollider.GetGroundHit(out wheelHit)) {
                Debug.DrawRay(wheelHit.point, Vector3.up);
                Vector3 localPosition = wheelGraphic.localPosition;
                // The contact point's y in the collider's local space is added to radius, putting
                // the graphic's centre one radius above the contact.
                localPosition.y = wheelCollider.transform.localPosition.y + wheelCollider.radius + wheelCollider.transform.InverseTransformPoint(wheelHit.point).y;
                wheelGraphic.localPosition = localPosition;
            } else {
                // With no contact, the wheel hangs at full suspension travel below its collider,
                // keeping the graphic's own depth.
                Vector3 position = wheelCollider.transform.position + -wheelCollider.transform.up * wheelCollider.suspensionDistance;
                position.z = wheelGraphic.position.z;
                wheelGraphic.position = position;
            }

            if (rotatingParts[i] != null) {
                // rpm × 360 / 60 gives 6 degrees per second per rpm; negative so forward rotation
                // turns clockwise about z.
                Quaternion rotation = Quaternion.Euler(0, 0, -Time.deltaTime * wheelCollider.rpm * 6);
                for (int j = 0; j < rotatingParts[i].Length; ++j) {
                    rotatingParts[i][j].localRotation *= rotation;
                }
            }
        }

        // Only the responsible copy drives emission from boost time here; remote copies use
        // SetBoostStateRemote.
        if (IsResponsibleForThisCar()) {
            if (currentBoostTime > 0f || boostConsumableTime > 0f) {
                if (boostParticleSystem != null) {
                    boostParticleSystem.emit = true;
                }
                if (boostParticleSystem2 != null) {
                    boostParticleSystem2.emit = true;
                }
            } else {
                if (boostParticleSystem != null) {
                    boostParticleSystem.emit = false;
                }
                if (boostParticleSystem2 != null) {
                    boostParticleSystem2.emit = false;
                }
            }
        }

        if (smokeParticleSystem != null) {
            // Smoke starts below percentageToShowSmoke; at 15% health with the default 30,
            // intensity is 0.5, and at speed 10 emission is (40 + 200) × 0.5 = 120 with lifetime
            // 3.5.
            float healthPercentage = 100 * life.currentLife / life.maxLife;
            if (healthPercentage < percentageToShowSmoke) {
                float percentage = (percentageToShowSmoke - healthPercentage) / percentageToShowSmoke;
                smokeParticleSystem.emit = true;
                float t = carRigidbody.velocity.magnitude;
                smokeParticleSystem.maxEmission = (40f + 20f * t) * percentage;
                smokeParticleSystem.maxEnergy = Mathf.Max(4f - t* 0.05f, 0.2f);
                if (smokeSound != null) {
                    if (!smokeSound.isPlaying) {
                        smokeSound.Play();
                    }
                    smokeSound.audio.volume = 0.5f * percentage;
                }
            } else {
                smokeParticleSystem.emit = false;
                if (smokeSound != null) {
                    smokeSound.Stop();
                }
            }
        }

        // Only in the macOS editor and on the player's car: selects weapon option 1, adds one
        // round and disables option 0 if there are several.
        if (Input.GetButtonDown("DebugSelfDestruct") && Application.platform == RuntimePlatform.OSXEditor && gameObject == RaceControl.instance.GetPlayerCar()) {
            if (debugCooldown <= 0f) {
                weaponChooser.SetIndex(1);
                weaponChooser.GetSelected().GetComponent<WeaponFire>().ChangeAmmo(1);
                if (weaponChooser.options.Length > 1) {
                    weaponChooser.GetOption(0).GetComponent<WeaponFire>().OnDisable();
                }
            }
        }
        if (debugCooldown > 0f) {
            debugCooldown -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Per physics step: drive, brakes, downforce or air rotation, flip counting, boost, invisible
    /// boost, a velocity cap, then clearing of the per-step flags.
    /// </summary>
    private void FixedUpdate() {
        if (!isSimulating) {
            return;
        }

        bool driving = false;
        isGrounded = false;
        isFullyGrounded = true;
        float wheelLinearVelocity = 0.0f;
        for (int i = 0; i < wheels.Length; ++i) {
            if (wheels[i].driveWheel && wheels[i].wheelCollider.isGrounded) {
                // Surface speed is rpm × 2π / 60 × radius; the fastest grounded drive wheel
                // decides.
                wheelLinearVelocity = Mathf.Max(wheelLinearVelocity, Mathf.PI * wheels[i].wheelCollider.rpm / 30 * wheels[i].wheelCollider.radius);
                driving = true;
            }
            isGrounded |= wheels[i].wheelCollider.isGrounded;
			// isGrounded means any wheel touches the ground, isFullyGrounded means all do.
			isFullyGrounded &= wheels[i].wheelCollider.isGrounded;
        }

        if (playerSound != null) {
            if (isFullyGrounded) {
                // Engine sound follows wheel speed as a fraction of topSpeed, clamped to 0..1; in
                // the air it switches to free revving.
                playerSound.SetEngineLevel(Mathf.Clamp01(wheelLinearVelocity / topSpeed));
            } else {
                playerSound.SetEngineFree();
            }
        }

        float accelerationForce = 0f;
        float accelerateInput = input.accelerate;
        if (driving) {
            // The cooldown only runs down while a drive wheel is grounded; leaving the ground
            // restarts it.
            accelerationTime = Mathf.Max(accelerationTime - Time.deltaTime, 0f);
            if (accelerateInput > 0f) {
                if (wheelLinearVelocity > topSpeedFullTorque) {
                    // Example: with power ≈ 7.37 and drag ≈ 0.368, a wheel speed of 10 gives ≈
                    // 0.37, and 20 or more gives 0.
                    accelerationForce = Mathf.Max(0f, (enginePower / wheelLinearVelocity) - dragAcceleration);
                } else {
                    accelerationForce = acceleration;
                }
                // Half a second into a 1-second cooldown halves the force.
                accelerationForce *= 1f - accelerationTime / accelerationCooldown;
            }
            carRigidbody.AddRelativeForce(accelerationForce, 0f, 0f, ForceMode.Acceleration);
        } else {
            accelerationTime = accelerationCooldown;
        }
        // Apply brakes
        for (int i = 0; i < wheels.Length; i++) {
            WheelCollider wheelCollider = wheels[i].wheelCollider;
            // Any negative accelerate input brakes with each wheel's configured torque; there is
            // no reverse drive.
            if (accelerateInput < 0f) {
                wheelCollider.brakeTorque = wheels[i].brakeTorque;
            } else {
                wheelCollider.brakeTorque = 0f;
            }
        }
        // Counts down every step, grounded or not.
        ignoreRotationTimer = Mathf.Max(0f, ignoreRotationTimer - Time.deltaTime);
        if (isGrounded) {
            // apply stability downforce
            carRigidbody.AddForce(0, -stabilityDownforce, 0f);
        } else if (ignoreRotationTimer <= 0f) {
            // Air rotation torque is proportional to input.rotate and rotationTorque.
            carRigidbody.AddRelativeTorque(0f, 0f, input.rotate * 0.0166666f * rotationTorque);
        }

        // Touching anything other than layer 9 discards the rotation accumulated so far.
        if (hasCollided) {
            totalRotation = 0f;
        } else {
            float oldTotalRotation = totalRotation;
            float localAngle = Mathf.DeltaAngle(lastAngle, transform.eulerAngles.z);

            // Turning opposite to the accumulated direction restarts the total from this step's
            // delta, so back-and-forth wobble never adds up to a flip.
            if (Mathf.Sign(localAngle) * Mathf.Sign(totalRotation) == -1f) {
                totalRotation = localAngle;
            } else {
                totalRotation += localAngle;
            }
            // With tolerance 60, a total of 300 gives count 1; a flip is added only when the
            // previous total was below count × 360 − 60, so each threshold (300, 660, ...) counts
            // once.
            int count = Mathf.FloorToInt((Mathf.Abs(totalRotation) + rotationTolerance) / 360);
            if (count > 0) {
                if (Mathf.Abs(oldTotalRotation) < count * 360 - rotationTolerance) {
                    boostCount++;
                    if (playerSound) {
                        playerSound.OnFlipOnAir();
                    }
                }
            }
        }

        // Stored after flip counting so the next step measures the delta from this pose.
        lastAngle = transform.eulerAngles.z;

        if (IsResponsibleForThisCar()) {
            // Capped at 60 entries by dropping the oldest.
            backTrack.Enqueue(transform.position);
            if (backTrack.Count > 60) {
                backTrack.Dequeue();
            }
            // Flips turn into boost only on a full landing; two flips with boostTimePerFlip 1 add
            // 2 seconds.
            if (isFullyGrounded) {
                if (boostCount > 0) {
                    currentBoostTime += boostCount * boostTimePerFlip;
                    if (stats != null) {
                        stats.flipCount += boostCount;
                    }
                    SendMessage("OnFlip", boostCount, SendMessageOptions.DontRequireReceiver);
                    if (playerSound != null) {
                        playerSound.OnStartNitro();
                    }
                    boostCount = 0;
                }
            }
            boostState = BoostState.Off;
            bool incrementBoostConsumer = allNitroRule && RaceControl.instance && RaceControl.instance.IsRunning();
            // Under the all-nitro rule, boost time is refilled by 500 whenever it drops below 100
            // while the race runs, keeping boost always on.
            if (currentBoostTime < 100f && incrementBoostConsumer) {
                currentBoostTime += 500f;
            }
            if (currentBoostTime > 0f) {
                // Boost time keeps running down in the air, but the push is applied only with all
                // wheels grounded.
                currentBoostTime = Mathf.Max(currentBoostTime - Time.deltaTime, 0f);
                if (currentBoostTime == 0f && playerSound != null) {
                    playerSound.OnEndNitro();
                }
                boostState = BoostState.On;
                if (isFullyGrounded) {
                    carRigidbody.AddRelativeForce(boostForce, 0f, 0f, ForceMode.Acceleration);
                }
            }
            // The consumable boost runs down only while the race is running, and it takes priority
            // in the reported boost state.
            if (boostConsumableTime > 0f) {
                if (RaceControl.instance && RaceControl.instance.IsRunning()) {
                    boostConsumableTime = Mathf.Max(boostConsumableTime - Time.deltaTime, 0f);
                }
                if (boostConsumableTime == 0f) {
                    boostParticleSystem.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorMain;
                    boostParticleSystem2.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorSecond;
                }
                boostState = BoostState.Super;
                if (isFullyGrounded) {
                    carRigidbody.AddRelativeForce(GlobalVars.boostConsumableForce, 0f, 0f, ForceMode.Acceleration);
                }
            }
            // invisibleDrag is reset to 1 each step, so the multiply leaves velocity unchanged
            // unless it is set lower.
            if (!carRigidbody.isKinematic) {
                if (invisibleBoostPower > 0f) {
                    if (carRigidbody.velocity.sqrMagnitude < invisibleBoostMinSpeedSqr) {
                        carRigidbody.AddRelativeForce(invisibleBoostPower, 0f, 0f, ForceMode.Acceleration);
                    }
                }
                carRigidbody.velocity *= invisibleDrag;
            }
        }
        // Clamps speed to maxGlobalVelocity while keeping direction, and logs the overshoot.
        if (carRigidbody.velocity.sqrMagnitude > GlobalVars.maxGlobalVelocity * GlobalVars.maxGlobalVelocity) {
            Debug.LogError("Velocity passed maxGlobalVelocity: " + carRigidbody.velocity.magnitude);
            carRigidbody.velocity = carRigidbody.velocity.normalized * GlobalVars.maxGlobalVelocity;
        }
        // These flags are per step; callbacks and OnDeath set them again during the next step.
        hasCollided = false;
        explodedThisFrame = false;
        invisibleBoostPower = 0f;
        invisibleDrag = 1f;
        currentSlowdown = Mathf.Clamp01(currentSlowdown + slowdownDecay);
    }

    /// <summary>
    /// The boost state as an int for network sync.
    /// </summary>
    public int GetBoostStateRemote() {
        return (int) boostState;
    }

    /// <summary>
    /// Applies a received boost state to emission and colours; values outside the enum match no
    /// case and change nothing visible.
    /// </summary>
    public void SetBoostStateRemote(int state) {
        boostState = (BoostState) state;
        switch (boostState) {
            case BoostState.Off:
                boostParticleSystem.emit = false;
                boostParticleSystem2.emit = false;
                break;
            case BoostState.On:
                boostParticleSystem.emit = true;
                boostParticleSystem2.emit = true;
                boostParticleSystem.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorMain;
                boostParticleSystem2.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.nitroColorSecond;
                break;
            case BoostState.Super:
                boostParticleSystem.emit = true;
                boostParticleSystem2.emit = true;
                boostParticleSystem.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.specialNitroColorMain;
                boostParticleSystem2.GetComponent<ParticleAnimator>().colorAnimation = GlobalVars.specialNitroColorSecond;
                break;
        }
    }

    /// <summary>
    /// Layer 9 contacts do not count as collisions for flip counting.
    /// </summary>
    private void OnCollisionStay(Collision collision) {
        if (collision.gameObject.layer != 9) {
            hasCollided = true;
        }
    }

    /// <summary>
    /// Layer 21 triggers are expected to carry an InvisibleBoost component.
    /// </summary>
    private void OnTriggerStay(Collider collider) {
        if (collider.gameObject.layer == 21) {
            InvisibleBoost boost = collider.GetComponent<InvisibleBoost>();
            invisibleBoostPower = boost.boostPower;
            invisibleBoostMinSpeedSqr = boost.minSpeed * boost.minSpeed;
        }
    }

    /// <summary>
    /// A name label is created only for cars whose network view belongs to another player.
    /// </summary>
    public void SetRemoteController(CarControllerRemotePlayer ccrp, GameObject labelPrefab) {
        carControllerRemotePlayer = ccrp;
        if (!ccrp.photonView.isMine) {
            GameObject go = (GameObject) Instantiate(labelPrefab);
            go.transform.parent = transform;
            playerLabelIngame = go.GetComponent<PlayerLabelIngame>();
            playerLabelIngame.Setup(this);
        }
    }

    /// <summary>
    /// Only a stronger slowdown than the current one applies, scaled relative to it: from 0.5 a
    /// factor of 0.4 multiplies velocity by 0.8, for 0.4 overall.
    /// </summary>
    public void ReduceSpeed(float factor, bool broadcast) {
        if (!rigidbody.isKinematic && (factor < currentSlowdown)) {
            rigidbody.velocity *= factor / currentSlowdown;
            currentSlowdown = factor;
            if (broadcast && carControllerRemotePlayer != null) {
                carControllerRemotePlayer.ReduceSpeed(factor);
            }
        }
    }

    /// <summary>
    /// True for cars without a network controller and for the car whose network view is owned
    /// locally.
    /// </summary>
    public bool IsResponsibleForThisCar() {
        return carControllerRemotePlayer == null || carControllerRemotePlayer.photonView.isMine;
    }

    /// <summary>
    /// Leaving a car behind destroys it permanently.
    /// </summary>
    public void LeaveBehind() {
        FinalDeath();
    }
}
