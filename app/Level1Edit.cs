// Level 1's session editor and its pattern pie (placeholder until written).
using UnityEngine;

public static partial class Levels
{
    internal static void BuildLevel1SessionEdit(GameObject target, ApplicationController app)
    {
    }
}
