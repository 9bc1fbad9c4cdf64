/*
 * Turns a weapon about z (the game is seen from the side) toward currentTarget, within maxAngle
 * of the car's forward direction; with no target the weapon points straight ahead. The car that
 * runs itself here (the local player, a computer driver, one's own networked car) picks the target
 * every frame: the closest other car within range and inside the weapon's arc. On a remote
 * player's car the target comes from the network. The car turns this off while it is not
 * simulated. Outside a race (garage, car icons) the weapon is left alone.
 */
using UnityEngine;

public class AutoAim : MonoBehaviour {
    public float range = 40f;
    public float maxAngle = 60f;

    public Transform currentTarget { get; set; }

    private CarControlNoTorque car;

    private void Start() {
        car = transform.root.GetComponent<CarControlNoTorque>();
    }

    private void Update() {
        if (car == null || RaceControl.instance == null) {
            return;
        }

        if (car.IsResponsibleForThisCar()) {
            currentTarget = FindTarget();
        }

        float angle = 0f;
        if (currentTarget != null) {
            angle = Mathf.Clamp(AngleTo(currentTarget), -maxAngle, maxAngle);
        }
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    private Transform FindTarget() {
        Transform closest = null;
        float closestDistanceSqr = range * range;
        foreach (GameObject other in RaceControl.instance.cars) {
            if (other == null || !other.active || other == car.gameObject) {
                continue;
            }
            Vector3 offset = other.transform.position - transform.position;
            offset.z = 0f;
            float distanceSqr = offset.sqrMagnitude;
            if (distanceSqr < closestDistanceSqr && Mathf.Abs(AngleTo(other.transform)) <= maxAngle) {
                closest = other.transform;
                closestDistanceSqr = distanceSqr;
            }
        }
        return closest;
    }

    // Angle of the target seen from the weapon, in the frame of the weapon's parent (0 is ahead).
    private float AngleTo(Transform target) {
        Vector3 direction = transform.parent.InverseTransformPoint(target.position) - transform.localPosition;
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }
}
