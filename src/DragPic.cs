using UnityEngine;

/// <summary>
/// Draggable piece. On release it snaps into place when it is within 0.3 local units of its target.
/// </summary>
public class DragPic : MonoBehaviour
{
    public AudioClip[] snd;
    public GameObject otherObject;
    public bool puzzel;
    public float posY;
    private ManageAR _manage;
    AudioSource audioS;

    //this bool variable is to know when the gameobject is held and when not
    bool holding;
    //write floats to store the distance between each object
    float dis;
    Vector3 truePos;


    // Start is called before the first frame update
    void Start()
    {
        audioS = GetComponent<AudioSource>();
        holding = false;
        _manage = GameObject.Find("Manager").GetComponent<ManageAR>();
    }

    // Update is called once per frame
    void Update()
    {
        if (holding)
        {
            Move();
        }
    }

    // ReSharper disable once UnusedMember.Local
    private void OnMouseDown()
    {
        holding = true;
    }

    // ReSharper disable once UnusedMember.Local
    private void OnMouseUp()
    {

        //If the disatnce between each object is smaller than 0.3f
        if (puzzel)
        {
            // Puzzle pieces aim for their local origin. Matching pairs aim for the other object's
            // position.
            dis = Vector3.Distance(this.transform.localPosition, Vector3.zero);
            truePos = Vector3.zero;

        }
        else
        {
            dis = Vector3.Distance(this.transform.localPosition, otherObject.transform.localPosition);
        }

        if (dis < 0.3f)

            //then locate every object in specific position and keep every one with his brothers
        {
            if (!puzzel)
            {
                // The pair is placed 0.17 apart, centred on x = 0, at height posY and just in
                // front at z = -0.001.
                this.transform.localPosition = new Vector3(-0.085f, posY, -0.001f);
                otherObject.transform.localPosition = new Vector3(0.085f, posY, -0.001f);
            }
            else
            {
                this.transform.localPosition = truePos;
            }

            // Reports success to the manager. snd must hold at least one clip.
            _manage.RunCoroutine(true);
            audioS.PlayOneShot(snd[0]);

        }
        holding = false;
    }

    // ReSharper disable once UnusedMember.Local
    private void Move()


    //move the selected gameobject by mouse

    {

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Rays are cast up to 1000 units. With no hit, the piece stays where it is for this frame.
        if (Physics.Raycast(ray, out var hit, 1000))

        {
            // Follows the hit point in x and z only and keeps its current height.
            this.transform.position = new Vector3(hit.point.x, transform.position.y, hit.point.z);
        }
    }
}
