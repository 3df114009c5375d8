using UnityEngine;

//این اسکریپت جهت ترسیم خط از نقطه بر اساس ترتیب در سلسله مراتب قرار گرفته

public class pointDraw : MonoBehaviour
{
    public ManageAR _manage;
    public SpriteMask mask;
    private Vector3 localLeftEdge;
    // Start is called before the first frame update
    void Start()
    {
        _manage = GameObject.Find("Manager").GetComponent<ManageAR>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    // ReSharper disable once UnusedMember.Local
    private void OnMouseDown()
    {
        //active the next point
        if (transform.parent.childCount != transform.GetSiblingIndex() + 1)
        {
            transform.parent.GetChild(transform.GetSiblingIndex() + 1).gameObject.SetActive(true);
            //این قسمت وضعیت جدید ویژگی های ماسک رو می گیرد
            mask = transform.parent.GetChild(transform.GetSiblingIndex() + 1).GetComponent<SpriteMask>();
            mask.enabled = true;

            // Rotation is cleared so the bounds are unrotated. The offset is then taken into local
            // space, so after the rotation is restored the point can follow the mask.
            var rot = mask.gameObject.transform.rotation;
            mask.gameObject.transform.rotation = Quaternion.identity; // first remove rotation
            var bounds = mask.bounds;
            // Left edge of the mask bounds, offset by the mask's position.
            localLeftEdge = new Vector3(-bounds.extents.x, bounds.center.y, 0) + mask.gameObject.transform.position; // then get your data
            localLeftEdge = mask.gameObject.transform.InverseTransformPoint(localLeftEdge);
            mask.gameObject.transform.rotation = rot; // then replace rotation

            transform.position = mask.gameObject.transform.TransformPoint(localLeftEdge);
            // Moves this point one slot down, so the next tap opens the child after that one.
            transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
            // Reaching the last slot means the whole figure has been drawn.
            if (transform.parent.childCount == transform.GetSiblingIndex() + 1)
            {
                gameObject.SetActive(false);
                // Sibling order under the grandparent matters: child 0 is shown, children 1 and 2
                // are hidden.
                GameObject camera = transform.parent.parent.GetChild(0).gameObject;
                transform.parent.parent.GetChild(1).gameObject.SetActive(false);
                transform.parent.parent.GetChild(2).gameObject.SetActive(false);
                camera.SetActive(true);
                _manage.RunCoroutine(true);
                Transform camTransform = Camera.main.transform;
                // Moves the camera 6 down and 20 back and tilts it 30 degrees. The result is
                // stored on the target's handler.
                camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y - 6, camTransform.position.z - 20);
                camTransform.eulerAngles = new Vector3(30, 0, 0);
                _manage.Target.GetComponent<DefaultTrackableEventHandler>().CamPos = camTransform.position;
                _manage.Target.GetComponent<DefaultTrackableEventHandler>().CamRot = camTransform.eulerAngles;
            }
        }
    }

}
