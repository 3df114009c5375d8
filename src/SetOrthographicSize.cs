/*
 * Keeps the camera's orthographic size at five times its parent's z scale, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SetOrthographicSize : MonoBehaviour
{
    void Update()
    {
        if (GetComponent<Camera>() && transform.parent)
            GetComponent<Camera>().orthographicSize = transform.parent.localScale.z * 5F;
    }
}
