/*
 * Holds per-target settings; DefaultTrackableEventHandler reads TexSize from it.
 */
using UnityEngine;

public class initPaint2D : MonoBehaviour
{
    public float zoom;
    public GameObject ArBtn;
    public bool towSide;
    public Vector2 TexSize;

    void Start()
    {

    }
}
