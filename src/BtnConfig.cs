using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds references. The empty Start and Update do nothing.
/// </summary>
public class BtnConfig : MonoBehaviour
{
    public Image progress;
    public RTLTextMeshPro bookNameTxt;
    public Button cancelBtn;
    public GameObject state;
   
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
