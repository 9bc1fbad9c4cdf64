/*
 * Serializable per-weapon stats and prices; PartButton reads purchaseCost and description by
 * weapon index.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WeaponData
{
    public string description;
    public WeaponFire weapon;
    public int basePerformanceIndex;
    public int baseAmmo;
    public int baseDamage;
    public int purchaseCost;
    public int upgradeCost;
    public int[] maxAmmoPerLevel;	
}
