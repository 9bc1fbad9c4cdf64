/*
 * An invisible speed pad: a trigger on layer 21. While a car is inside it and slower than
 * minSpeed, the car is pushed forward with boostPower (an acceleration).
 */
using UnityEngine;

public class InvisibleBoost : MonoBehaviour {
    public float boostPower;
    public float minSpeed;
}
