/*
 * Concrete subclass that adds nothing to CloudRecoAbstractBehaviour; all behavior is inherited.
 */
using UnityEngine;

public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
{
}
