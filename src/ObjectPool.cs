/*
 * Spawns one-shot effects (explosions, hits). A copy of the prefab that has been switched off is
 * moved and switched on again instead of instantiating a new one. Effects end on their own and
 * are usually destroyed then (as Explosion and ExplosionPart do), so destroyed copies are dropped
 * from the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> copies = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Create(GameObject prefab, Vector3 pos)
    {
        List<GameObject> list;
        if (!copies.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            copies[prefab] = list;
        }

        list.RemoveAll(copy => !copy);

        foreach (GameObject copy in list)
        {
            if (!copy.active)
            {
                copy.transform.position = pos;
                copy.transform.rotation = prefab.transform.rotation;
                copy.SetActiveRecursively(true);
                return copy;
            }
        }

        GameObject created = Object.Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
        list.Add(created);
        return created;
    }
}
