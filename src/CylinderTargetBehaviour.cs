/// <summary>
/// Concrete subclass that adds nothing to CylinderTargetAbstractBehaviour; all behavior is
/// inherited.
/// </summary>
public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
{

}
