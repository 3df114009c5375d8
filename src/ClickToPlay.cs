using UnityEngine;
using UnityEngine.Playables;

public class ClickToPlay : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 toTarget = Camera.main.transform.position;

        // Aims at the camera position mirrored through the origin, at its own height, so it turns
        // only around the vertical axis.
        transform.LookAt(new Vector3(-toTarget.x, transform.position.y, -toTarget.z));

    }


    // ReSharper disable once UnusedMember.Local
    private void OnMouseDown()
    {
        // The first child of the parent must hold a PlayableDirector.
        transform.parent.transform.GetChild(0).gameObject.GetComponent<PlayableDirector>().Play();
    }
}
