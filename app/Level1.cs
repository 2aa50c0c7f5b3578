// Level 1: the app itself, reached after a paid login.
using UnityEngine;

public static partial class Levels
{
    private static void BuildLevel1()
    {
    }
}
