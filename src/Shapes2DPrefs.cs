/*
 * Asset holding one setting, a pixels-per-unit value that defaults to 100.
 */
using UnityEngine;

public class Shapes2DPrefs : ScriptableObject
{
    public float pixelsPerUnit = 100f;
}
