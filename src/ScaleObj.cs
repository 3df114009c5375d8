/*
 * Lets the user pinch to zoom the object and, for Paint3D targets while the camera is locked, move
 * it with one finger. Scale and position are clamped around the values recorded at Start.
 */
using UnityEngine;

public class ScaleObj : MonoBehaviour
{
    public bool canScale;
    private float _zoom;
    private Vector3 _initPos;
    private float _scale;
    private Vector2 _startTouch, _moveTouch;
    private ManageAR _manageAr;

    void Start()
    {
        _manageAr = FindObjectOfType<ManageAR>();
        // Records the starting world position and x scale; every limit is computed from these.
        GetSize();
    }

    private void GetSize()
    {
        _initPos = transform.position;
        _scale = transform.localScale.x;
    }

    void Update()
    {
        if (canScale)
        {
            if (Input.touchCount == 1)
            {
                // Needs ManageAR.Target to be set and to carry a DefaultTrackableEventHandler.
                if (Input.GetTouch(0).phase == TouchPhase.Moved && _manageAr.lockCam)
                {
                    if (_manageAr.Target.GetComponent<DefaultTrackableEventHandler>().modelar == DefaultTrackableEventHandler.ModleAR.Paint3D)
                    {
                        Vector2 dPos = Input.GetTouch(0).deltaPosition;
                        // Moves 0.02 local units per pixel, so 50 px moves 1 unit.
                        transform.Translate(dPos.x * 0.02f, 0, dPos.y * 0.02f);
                        var localScale = transform.localScale;
                        // Limits x and z to ±5 × scale.x around the start: a start x of 0 with
                        // scale 2 allows −10 to 10.
                        transform.position = new Vector3(Mathf.Clamp(transform.position.x, _initPos.x - (5 * localScale.x), _initPos.x + (5 * localScale.x)), transform.position.y, Mathf.Clamp(transform.position.z, _initPos.z - (5 * localScale.x), _initPos.z + (5 * localScale.x)));

                    }

                }
            }
            if (Input.touchCount == 2)
            {
                Touch zoom0 = Input.GetTouch(0);
                Touch zoom1 = Input.GetTouch(1);

                Vector2 pos0 = zoom0.position - zoom0.deltaPosition;
                Vector2 pos1 = zoom1.position - zoom1.deltaPosition;

                float dist = (pos0 - pos1).magnitude;
                float dist1 = (zoom0.position - zoom1.position).magnitude;
                // Fingers moving apart make dist1 larger: 200 to 220 px over 0.016 s adds 0.0224
                // to each axis.
                float zoom = (dist - dist1) * -0.07f * Time.deltaTime;

                Vector3 localScale = transform.localScale;
                localScale = new Vector3(localScale.x + zoom, localScale.y + zoom, localScale.z + zoom);
                // Each axis stays between half and four times the starting x scale.
                localScale = new Vector3(Mathf.Clamp(localScale.x, _scale / 2, _scale * 4), Mathf.Clamp(localScale.y, _scale / 2, _scale * 4),
                    Mathf.Clamp(localScale.z, _scale / 2, _scale * 4));
                transform.localScale = localScale;
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, _initPos.x - 5 * localScale.x, _initPos.x + 5 * localScale.x)
                    , transform.position.y, Mathf.Clamp(transform.position.z, _initPos.z - 5 * localScale.x, _initPos.z + 5 * localScale.x));
            }
        }
    }

    /// <summary>
    /// Resets to unit scale and the local origin, not to the values recorded by GetSize.
    /// </summary>
    public void ResetScale()
    {
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
    }
}
