/*
 * Each value is a distinct power of two so flags can be OR-combined; all is 255, which covers
 * every listed flag.
 */
using UnityEngine;

public enum UpdateVisualsDescriptor
{
	session = 1,
	exercise = 2,
	duration = 4,
	pie = 8,
	difficulty = 16,
	all = 255,
}
