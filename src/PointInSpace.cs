/*
 * Stores public position, rotation and scale vectors, each zero by default, with no behaviour of
 * its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PointInSpace : MonoBehaviour
{
	public Vector3 position = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
	public Vector3 scale = Vector3.zero;
}
