/*
 * Serializable race rule modifiers; None is 0, so a default value has no rule.
 */
using System;
[Serializable]
public enum SpecialRule
{
	None,
	WinnerTakesAll,
	FixedCar,
	FixedWeapon,
	BossRace,
	NoWeapon,
	AllNitro,
	BonusTrack,
	AllBosses
}
