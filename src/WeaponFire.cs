/*
 * Fires a car weapon and plays its effects, tracking ammo and a cooldown timer. FixedUpdate counts
 * the cooldown down. When the input asks to shoot and the timer is 0, it spends one round and
 * fires with a random id that is also sent to the remote-player controller; out of ammo, it plays
 * the empty clip instead. Update stops the effects once shooting ends, and ShowFire lets
 * input-less AI cars play the effects for half a second without bullets.
 */
using System.Collections;
using UnityEngine;

//ALWAYS USE COLLIDER WITH WEAPONFIRE, TO PREVENT IT COLLIDING WITH ITSELF

public class WeaponFire : MonoBehaviour {
    public int maxAmmo = 1000;
    /// <summary>
    /// Special weapons start empty and others start full. ChangeAmmo keeps the count within
    /// 0..maxAmmo, but SetCurrentAmmo does not clamp.
    /// </summary>
    private int currentAmmo;
    /// <summary>
    /// Seconds until the next shot; 0 means ready, and FixedUpdate never lets it go below 0.
    /// </summary>
    private float currentTimer;
    public float cooldown = 1f;

    public CarInput input;
    private FireSpread fireSpread;
    public Animation fireAnimation;
    public PackedSprite otherAnimation;
    public bool rewindOnShoot = false;
    public float shootingVolume = 0.25f;
    public float noAmmoVolume = 1f;
    private AudioSource shootingSound;
    public AudioClip shootingClip;
    public AudioClip noAmmoClip;
    public bool specialWeapon;
    public CarUseOne weaponChooser;
    /// <summary>
    /// True for the half second after ShowFire, during which an input-less weapon plays its
    /// effects.
    /// </summary>
    private bool showInput = false;

    private Collider[] colliders;
    public ParticleSystem particles;

    // Use this for initialization
    private void Awake() {
        if (particles)
            particles.Stop();
        fireSpread = GetComponent<FireSpread>();
        shootingSound = audio;
        if (specialWeapon) {
            currentAmmo = 0;
        }
        else {
            currentAmmo = maxAmmo;
        }

        if (fireAnimation)
            fireAnimation.Play();

        // Every collider under the car's root, gathered once here so Fire can move them out of the
        // bullet's way.
        colliders = transform.root.GetComponentsInChildren<Collider>();
    }

    public void SetCurrentAmmo(int value) {
        currentAmmo = value;
    }

    public void ChangeAmmo(int ammoChange) {
        // With maxAmmo 1000, 995 plus 10 gives 1000, and minus 2000 gives 0.
        currentAmmo = Mathf.Clamp(currentAmmo + ammoChange, 0, maxAmmo);
    }

    public int GetCurrentAmmo() {
        return currentAmmo;
    }

    public bool IsInCooldown() {
        return currentTimer > 0;
    }

    public float GetCooldownTimer() {
        return currentTimer;
    }

    public void SetInCooldown() {
        currentTimer = cooldown;
    }

    public void SetCooldown(float cooldownToSet) {
        currentTimer = cooldownToSet;
    }

    public void SetReadyToFire() {
        currentTimer = 0;
    }

    public void ShowFire() {
        StartCoroutine(SimulateFire());
    }

    private IEnumerator SimulateFire() {
        showInput = true;
        yield return new WaitForSeconds(0.5f);
        showInput = false;
    }


    /// <summary>
    /// Same cooldown, animation and sound handling as Fire, without particles, collider changes or
    /// a bullet.
    /// </summary>
    public void NoBulletFire() {
        SetInCooldown();
        if (fireAnimation) {
            // With rewindOnShoot each shot restarts the effects; otherwise they only start when
            // not already playing.
            if (rewindOnShoot) {
                fireAnimation.Rewind();
                fireAnimation.Play();
            }
            else {
                if (!fireAnimation.isPlaying) {
                    fireAnimation.Play();
                }
            }
        }
        if (otherAnimation) {
            if (rewindOnShoot) {
                otherAnimation.PlayAnim(0);
            }
            else {
                if (!otherAnimation.IsAnimating()) {
                    otherAnimation.PlayAnim(0);
                }
            }
        }
        if (shootingSound) {
            shootingSound.clip = shootingClip;
            shootingSound.volume = shootingVolume;
            if (rewindOnShoot) {
                shootingSound.Play();
            }
            else {
                if (!shootingSound.isPlaying) {
                    shootingSound.Play();
                }
            }
        }
    }

    public void Fire(bool harmless, int id) {
        SetInCooldown();
        if (particles) {
            particles.Play();
        }
        if (fireAnimation) {
            if (rewindOnShoot) {
                fireAnimation.Rewind();
                fireAnimation.Play();
            }
            else {
                if (!fireAnimation.isPlaying) {
                    fireAnimation.Play();
                }
            }
        }
        if (otherAnimation) {
            if (rewindOnShoot) {
                otherAnimation.PlayAnim(0);
            }
            else {
                if (!otherAnimation.IsAnimating()) {
                    otherAnimation.PlayAnim(0);
                }
            }
        }
        if (shootingSound) {
            shootingSound.clip = shootingClip;
            shootingSound.volume = shootingVolume;
            if (rewindOnShoot) {
                shootingSound.Play();
            }
            else {
                if (!shootingSound.isPlaying) {
                    shootingSound.Play();
                }
            }
        }
        // Layer 2 is Unity's built-in Ignore Raycast layer. The car's own non-wheel colliders sit
        // there while the bullet is spawned, then every one of them is set to layer 8, whatever
        // layer it had before.
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i] != null) {
                if (!(colliders[i] is WheelCollider)) {
                    colliders[i].gameObject.layer = 2;
                }
            }
        }
        fireSpread.FireBullet(harmless, id);
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i] != null) {
                if (!(colliders[i] is WheelCollider)) {
                    colliders[i].gameObject.layer = 8;
                }
            }
        }
    }

    private void FixedUpdate() {
        currentTimer = Mathf.Max(currentTimer - Time.fixedDeltaTime, 0);

        if ((input != null) && (input.shoot > 0) && (currentTimer == 0)) {
            if (currentAmmo > 0) {
                currentAmmo--;
                // The upper bound is exclusive for integer Random.Range. The same id goes to the
                // local shot and to the remote copy.
                int id = Random.Range(System.Int32.MinValue, System.Int32.MaxValue);
                Fire(false, id);
                CarControlNoTorque control = input.GetComponent<CarControlNoTorque>();
                if (control != null) {
                    CarControllerRemotePlayer remObj = control.carControllerRemotePlayer;
                    if (remObj != null) {
                        remObj.Fire(id);
                    }
                }
            }
            else {
                // Out of ammo: the fire animation is reset to its first frame and stopped, the
                // sprite animation is paused and the empty clip is played. The cooldown then
                // spaces out repeats.
                if (fireAnimation && fireAnimation.isPlaying) {
                    fireAnimation.Rewind();
                    fireAnimation.Sample();
                    fireAnimation.Stop();
                }
                if (otherAnimation && otherAnimation.IsAnimating()) {
                    otherAnimation.PauseAnim();
                }
                if (shootingSound) {
                    shootingSound.clip = noAmmoClip;
                    shootingSound.volume = noAmmoVolume;
                    if (rewindOnShoot) {
                        shootingSound.Play(); //there is no stop for no ammo sound.
                    }
                    else {
                        if (!shootingSound.isPlaying) {
                            shootingSound.Play();
                        }
                    }
                }
                SetInCooldown();
            }
        }

        // An empty special weapon switches the chooser to option 0 and puts that newly selected
        // weapon into cooldown.
        if ((specialWeapon) && (weaponChooser != null) && (currentAmmo == 0)) {
            currentTimer = 0; //to avoid coutdown 
            weaponChooser.SetIndex(0);
            weaponChooser.GetSelected().GetComponent<WeaponFire>().SetInCooldown();
        }

        //Showing fire for AI enemies and boss.
        if ((input == null) && showInput && (currentTimer == 0)) {
            // Input-less weapons play effects only while showInput is set and the timer has run
            // out.
            NoBulletFire();
        }
    }

    public void OnDisable() {
        FlameHelper hlp = GetComponentInChildren<FlameHelper>();
        if (hlp) {
            hlp.GetComponent<BoxCollider>().enabled = false;
        }

        if (fireAnimation) {
            // Samples the clip at time 0 with its state briefly enabled, so the model shows the
            // first frame while disabled.
            AnimationState animState = fireAnimation[fireAnimation.clip.name];
            animState.time = 0;
            animState.enabled = true;
            fireAnimation.Sample();
            animState.enabled = false;
        }
        if (otherAnimation) {
            otherAnimation.PauseAnim();
        }
        if (shootingSound) {
            shootingSound.Stop();
        }
    }

    private void Update() {
        // Reads as: no input and not showing fire, or input present but not shooting, or no ammo.
        // In any of these cases the effects are stopped, but only once the cooldown has reached 0.
        if ((input == null) && !showInput || ((input != null) && (input.shoot <= 0) || (currentAmmo <= 0))) {
            if (currentTimer == 0) {
                if (fireAnimation && fireAnimation.isPlaying) {
                    fireAnimation.Rewind();
                    fireAnimation.Sample();
                    fireAnimation.Stop();
                }
                if (otherAnimation && otherAnimation.IsAnimating()) {
                    otherAnimation.PauseAnim();
                }
                if (shootingSound && shootingSound.isPlaying) {
                    shootingSound.Stop();
                }
            }
        }
    }
}
