/*
 * On each left click or first touch, casts a ray from the main camera through the pointer, up to
 * 1000 units, against the layers in IgnoreMe, and logs the name of the collider it hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyUIHoverListener : MonoBehaviour
{
    public LayerMask IgnoreMe;
    Ray ray;
    RaycastHit hit;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            NeroFiresEverything();
        }
    }

    public void NeroFiresEverything()
    {
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, 1000, IgnoreMe))
        {
            Debug.Log("Get Rekt " + hit.collider.name);
        }
    }
}
