using UnityEngine;
using UnityEngine.UI;

public class getColor : MonoBehaviour
{

    Color myColor;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Copies the pressed button's Image color into the P3D_ClickToPaint brush. That component must
    /// be on this object.
    /// </summary>
    public void setColor(GameObject btnColor)
    {
        myColor = btnColor.GetComponent<Image>().color;
        GetComponent<P3D_ClickToPaint>().Brush.Color = myColor;
    }
}
