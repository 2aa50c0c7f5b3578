/*
 * Lists the app's feature tiers, numbered from 1 in order free, lite, full.
 */
using UnityEngine;

public enum AppFeatureMode
{
	free = 1,
	lite = 2,
	full = 3
}
