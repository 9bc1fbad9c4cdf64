/*
 * On death, turns on every child ExplosionPart and destroys the whole explosion once its
 * longest-lived part is done.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    ExplosionPart[] parts;

    void Start()
    {
        parts = GetComponentsInChildren<ExplosionPart>();
    }

    void OnDeath(int aggressor)
    {
        float duration = 0;

        foreach (ExplosionPart part in parts)
        {
            // Parts lasting 1.5 s and 2 s keep the root alive for 2 s.
            duration = Mathf.Max(duration, part.duration);
            part.enabled = true;
        }

        Destroy(gameObject, duration);
    }
}
