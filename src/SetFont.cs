using TMPro;
using UnityEngine;

public class SetFont : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Makes TextMeshPro reload its font asset once, when the object starts.
        GetComponent<TextMeshPro>().UpdateFontAsset();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
