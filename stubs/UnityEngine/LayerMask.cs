// Stand-in for the Unity engine: LayerMask.NameToLayer over the engine's built-in layers and the layers the game's code uses by number.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Built-in layers, and the game's own: its cars' colliders sit on 8 (WeaponFire moves them
        // back there), ground and AI ground on 10 and 11 (CarShadow's mask).
        private static readonly string[] layerNames = new string[]
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
            "Car", null, "Ground", "GroundAI"
        };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] != null && layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
