/*
 * Concrete subclass that adds nothing to DataSetLoadAbstractBehaviour; all behavior is inherited.
 */
using UnityEngine;

public class DataSetLoadBehaviour : DataSetLoadAbstractBehaviour
{
}
