/*
 * Aarki, one of the video suppliers (VideoSupplier.Aarki). The game makes no call into its SDK:
 * Init reports the supplier as started.
 */
using UnityEngine;

public static class IntegrationAarki
{
    public static void Init()
    {
        Debug.Log("[AARKI] Initialized video supplier " + VideoSupplier.Aarki);
    }
}
