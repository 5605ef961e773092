/*
 * Holds one static integer, starting at 1, that any code can read or overwrite.
 */
using UnityEngine;

public class VersionCode
{
    public static int Value = 1;
}
