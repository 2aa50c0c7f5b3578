// Level 1's menu: the menu bar and panel, and its pages (placeholder until written).
using UnityEngine;

public static partial class Levels
{
    internal static void BuildLevel1Menu(GameObject target, ApplicationController app)
    {
    }
}
