/*
 * Gender values visible only inside this assembly; UNKNOWN is 2.
 */
using UnityEngine;

internal enum Gender
{
	MALE,
	FEMALE,
	UNKNOWN
}
