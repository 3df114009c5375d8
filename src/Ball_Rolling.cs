/*
 * Each frame, tilts this object from the device accelerometer: tilt x drives x and tilt y drives
 * z, capped at length one, then scaled by speed.
 */
using UnityEngine;

public class Ball_Rolling : MonoBehaviour
{


    float speed = 0.5f;
    private Vector3 dir = Vector3.zero;


    // Update is called once per frame
    void Update()
    {
        dir.x = Input.acceleration.x;
        dir.z = Input.acceleration.y;
        if (dir.sqrMagnitude > 1)
            dir = dir.normalized;
        print(dir * speed);
        transform.rotation = Quaternion.EulerAngles(-dir * speed);
    }
}
