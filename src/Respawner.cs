/*
 * Added to a new "Respawner" object when a car comes back after exploding. For duration seconds
 * the car is bullet-proof and its renderers flicker; then the renderers are restored, the car can
 * be hurt again (unless it has finished or is not simulated, which keep it invincible) and the
 * Respawner removes itself. A newer Respawner for the same car takes over from an older one.
 */
using System.Collections;
using UnityEngine;

public class Respawner : MonoBehaviour {
    public GameObject target;
    public float duration = 3f;
    public float flickerInterval = 0.1f;

    private MeshRenderer[] renderers;
    private bool[] rendererEnabled;

    private IEnumerator Start() {
        foreach (Respawner other in FindObjectsOfType(typeof(Respawner))) {
            if (other != this && other.target == target) {
                other.Stop();
            }
        }

        Destructible life = target.GetComponent<Destructible>();
        life.invincible = true;
        // The car comes back whole.
        life.ResetLife();

        renderers = target.GetComponentsInChildren<MeshRenderer>(true);
        rendererEnabled = new bool[renderers.Length];
        for (int i = 0; i < renderers.Length; i++) {
            rendererEnabled[i] = renderers[i].enabled;
        }

        float endTime = Time.time + duration;
        bool visible = true;
        while (Time.time < endTime) {
            if (target == null) {
                // The car left the race meanwhile.
                Destroy(gameObject);
                yield break;
            }
            visible = !visible;
            ShowRenderers(visible);
            yield return new WaitForSeconds(flickerInterval);
        }

        ShowRenderers(true);
        CarControlNoTorque car = target.GetComponent<CarControlNoTorque>();
        if (!car.finished && car.isSimulating) {
            life.invincible = false;
        }
        Destroy(gameObject);
    }

    private void ShowRenderers(bool visible) {
        for (int i = 0; i < renderers.Length; i++) {
            if (renderers[i] != null) {
                renderers[i].enabled = visible && rendererEnabled[i];
            }
        }
    }

    // Ends this Respawner without touching the car's invincibility, which a newer one now holds.
    private void Stop() {
        StopAllCoroutines();
        ShowRenderers(true);
        Destroy(gameObject);
    }
}
