/*
 * Opens and closes a colour panel. Opening shows it, shifts the button down by the panel height
 * plus 5, shows backTouch and turns off dragging on the AR object; closing reverses the shift. For
 * example, y −100 with a 300-high panel moves to −405 and back. The x position is always reset to
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenPanel : MonoBehaviour
{
    public ManageAR manage;
    RectTransform btn;
    public RectTransform pnl;
    public GameObject backTouch;
    public bool open;
    // Start is called before the first frame update
    void Start()
    {
        btn = GetComponent<RectTransform>();
    }

    public void OpenColor()
    {
        if (!open)
        {
            pnl.gameObject.SetActive(true);
            Vector2 pos = new Vector2(0, btn.anchoredPosition.y - (pnl.rect.height + 5));
            btn.anchoredPosition = pos;
            open = true;
            backTouch.SetActive(true);
            // Dragging is turned off so touches on the panel do not move the AR object.
            manage.sendDragToObj(false);
        }
        else
        {
            btn.anchoredPosition = new Vector2(0, btn.anchoredPosition.y + (pnl.rect.height + 5));
            open = false;
            pnl.gameObject.SetActive(false);
            backTouch.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only while open, so repeated calls, e.g. from backTouch, cannot shift the button twice.
    /// </summary>
    public void CloseColor()
    {
        if(open)
        {
            btn.anchoredPosition = new Vector2(0, btn.anchoredPosition.y + (pnl.rect.height + 5));
            open = false;
            backTouch.SetActive(false);
            pnl.gameObject.SetActive(false);
        }
    }
}
