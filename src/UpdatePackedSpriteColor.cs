/*
 * Each frame re-applies the current color of this object's PackedSprite, or of its UIButton when
 * no PackedSprite is attached.
 */
using UnityEngine;

public class UpdatePackedSpriteColor : MonoBehaviour {
    private AutoSpriteBase sprite;

    private void Start() {
        sprite = GetComponent<PackedSprite>();
        if (sprite == null) {
            sprite = GetComponent<UIButton>();
        }
    }

    private void Update() {
        sprite.SetColor(sprite.color);
    }
}
