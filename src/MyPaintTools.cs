/*
 * Sets up painting tools for MobilePaint. Awake clones a colour button for each sprite in
 * Resources/UI/colors. Tool, brush and size choices are forwarded to paint2D. Tapping a colour
 * button reads the screen pixel under the tap and uses it as the paint colour and the tint of both
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using unitycoder_MobilePaint;

public class MyPaintTools : MonoBehaviour
{
    public enum ToolsSelect { brush, erase, fill };
    public P3D_ClickToPaint paint3D;
    public MobilePaint paint2D;
    public GameObject btnsColors;
    public RectTransform selectObj;
    public GameObject btns;
    public Image closeBtn;
    public Image openBtn;
    public Color getColor;
    public ToolsSelect Tools;
    public int BrushSize;
    private Texture2D tex;
    private Vector3 mpos;
    private Sprite[] pics;
    void Awake()
    {
        // Each clone is named after the template with an index suffix and shows its sprite on the
        // grandchild Image.
        pics = Resources.LoadAll<Sprite>("UI/colors");
        for(int i =0;i<pics.Length;i++)
        {
            GameObject b = Instantiate(btns, btnsColors.transform);
            b.name = btns.name + " " + i;
            b.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = pics[i];
        }

        // The template is hidden only after cloning, so the clones stay active.
        btns.SetActive(false);
        closeBtn.color = openBtn.color = getColor;
    }

    public void SelectTools(int tool)
    {
        // 0 is brush, 1 is erase and 2 is fill; any other value sets Tools but leaves the draw
        // mode unchanged.
        Tools = (ToolsSelect)tool;
        switch (Tools)
        {
            case ToolsSelect.brush:
                paint2D.SetDrawModeBrush();
                break;
            
            case ToolsSelect.erase:
                paint2D.SetDrawModeEraser();
                break;
            case ToolsSelect.fill:
                paint2D.SetDrawModeFill();
                break;
        }
    }

    public void SetCustomBrush(int index)
    {
        paint2D.SetDrawModeShapes();
        paint2D.selectedBrush = index;
        paint2D.ReadCurrentCustomBrush();
    }

    public void SetBrushSize(float size)
    {
        // Truncated, then clamped: 3.7 becomes 5, and 80 becomes 50.
        BrushSize = Mathf.Clamp((int)size, 5, 50);
        paint2D.SetBrushSize(BrushSize);
    }

    public void onClickBtn(GameObject btn)
    {
        // The tap position is stored now, because the coroutine samples the pixel only at the end
        // of the frame.
        mpos = Input.mousePosition;
        StartCoroutine(sshot(btn));
    }

    IEnumerator sshot(GameObject obj)
    {
        // The selection marker is hidden so its image is not sampled as the colour.
        selectObj.GetComponent<Image>().enabled = false;
        // The previous tap's texture is released before a new one is made.
        if (tex != null) Destroy(tex);
        tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        // Samples the pixel under the tap, then moves the marker onto the tapped button at its
        // centre.
        var color = tex.GetPixel((int)mpos.x, (int)mpos.y);
        selectObj.GetComponent<Image>().enabled = true;
        getColor = color;
        selectObj.gameObject.SetActive(true);
        selectObj.transform.SetParent(obj.transform);
        selectObj.anchoredPosition = Vector3.zero;
        paint2D.paintColor = closeBtn.color = openBtn.color = getColor;
    }
}
