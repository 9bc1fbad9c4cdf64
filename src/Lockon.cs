/*
 * Draws the lock-on marker from a progress value. A negative value hides every renderer. A value
 * in [0,1) shows the marker green and samples the "mira" animation at that time; 1 or more shows
 * it red. A separate call plays the lock-on sound.
 */
using UnityEngine;

public class Lockon : MonoBehaviour
{
    public Animation lockonAnimation;
    private AnimationState animationState;
    private Renderer[] renderers;
    private PackedSprite[] sprites;
    private AudioSource lockonSound;

    // Use this for initialization
    void Start()
    {
        animationState = lockonAnimation["mira"];
        renderers = gameObject.GetComponentsInChildren<Renderer>();
        sprites = gameObject.GetComponentsInChildren<PackedSprite>();
        lockonSound = audio;
    }

    public void UpdateGraphics(float percentage)
    {
        // Returns early until Start has collected the renderers.
        if (renderers == null) return;
        if (percentage < 0)
        {
            foreach (Renderer renderer in this.renderers)
            {
                if (renderer != null) renderer.enabled = false;
            }
        }
        else if (percentage < 1)
        {
            foreach (Renderer renderer in this.renderers)
            {
                renderer.enabled = true;
            }
            Color green = Color.green;
            foreach (PackedSprite sprite in this.sprites)
            {
                sprite.SetColor(green);
            }
            // The state is turned on only long enough for Sample to pose the marker at the given
            // time, then turned off, so the animation never plays by itself. A value of 0.5 poses
            // the frame at half a second.
            animationState.enabled = true;
            animationState.time = percentage;
            lockonAnimation.Sample();
            animationState.enabled = false;
        }
        else
        {
            foreach (Renderer renderer in this.renderers)
            {
                renderer.enabled = true;
            }
            // Reached at 1 or more: the same pose step, but red to show a full lock.
            Color red = Color.red;
            foreach (PackedSprite sprite in this.sprites)
            {
                sprite.SetColor(red);
            }
            animationState.enabled = true;
            animationState.time = percentage;
            lockonAnimation.Sample();
            animationState.enabled = false;
        }
    }

    public void PlaySound()
    {
        if( lockonSound != null ){
            lockonSound.Play();
        }
    }
}
