/*
 * Rotates the object by dragging, using touch on devices and the mouse in the Windows editor. The
 * axis that first passes the threshold locks the other axis until the finger stops moving or is
 * released. Horizontal drags turn the object around its local up axis, and vertical drags around
 * the world right axis.
 */
using UnityEngine;

public class RotateObj : MonoBehaviour
{
    public bool dragObj;
    public float speed;
    bool touched;
    Quaternion rot;
    bool lockX, lockY;

    void Start()
    {
        // Overwrites any inspector value.
        speed = 170;
        rot = transform.localRotation;
        // Every RotateObj object also gets a ScaleObj, so sendDragToObj can enable pinch zoom on
        // it.
        gameObject.AddComponent(typeof(ScaleObj));
    }
    public void resetRot()
    {
        transform.localRotation = rot;
    }
    void Update()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            if (dragObj && Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // An axis value of 2 gives 2 × 170 × 0.01745 ≈ 5.93, which Rotate treats as
                    // degrees; the threshold is 0.3 here and 0.5 in the editor.
                    if (!lockX && Mathf.Abs(Input.GetAxis("Mouse X")) > 0.3f)
                    {
                        float rotx = Input.GetAxis("Mouse X") * speed * Mathf.Deg2Rad;
                        transform.Rotate(Vector3.up, -rotx, Space.Self);
                        print("mov x");
                        lockY = true;
                    }
                    if (!lockY && Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.3f)
                    {
                        float roty = Input.GetAxis("Mouse Y") * speed * Mathf.Deg2Rad;
                        transform.Rotate(Vector3.right, roty, Space.World);
                        print("mov y");
                        lockX = true;
                    }
                }
                else
                {
                    // A stationary or ended touch also clears the locks, so pausing the finger
                    // lets the other axis take over.
                    lockY = false;
                    lockX = false;
                }
            }
            else
            {
                lockY = false;
                lockX = false;
            }
        }
        else
        {
            if (dragObj && Input.GetKey(KeyCode.Mouse0))
            {
                if (!lockX && Mathf.Abs(Input.GetAxis("Mouse X")) > 0.5f)
                {
                    float rotx = Input.GetAxis("Mouse X") * speed * Mathf.Deg2Rad;
                    transform.Rotate(Vector3.up, -rotx, Space.Self);
                    lockY = true;
                }
                if (!lockY && Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.5f)
                {
                    float roty = Input.GetAxis("Mouse Y") * speed * Mathf.Deg2Rad;
                    transform.Rotate(Vector3.right, roty, Space.World);
                    lockX = true;
                }
            }
            else
            {
                lockY = false;
                lockX = false;
            }
        }
    }
}
