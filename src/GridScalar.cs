/*
 * Sizes the cells of the GridLayoutGroup on the same object from the parent's width divided into
 * cols columns, either once at start or every frame when dynamicScale is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridScalar : MonoBehaviour {

    public int cols = 7;
    public float spacing = 10f;
    public bool dynamicScale = false;

    public bool setCols = false;

    GridLayoutGroup grid;
	// Use this for initialization
	void Start () {
        grid = GetComponent<GridLayoutGroup>();
        ScaleBtns();
    }
	
	// Update is called once per frame
	void Update () {
        if (!dynamicScale) return;
        ScaleBtns();
        // With more than two children the grid is centred; otherwise it aligns to the upper right.
        if (grid.transform.childCount > 2) grid.childAlignment = TextAnchor.UpperCenter;
        else grid.childAlignment = TextAnchor.UpperRight;
    }

    void ScaleBtns()
    {
        if (transform == null) return;

        // Runs once, since the flag is cleared. A landscape 1920x1080 screen with cols 7 gives
        // floor(7 * 1.78) = 12 columns; any screen that is not wider than it is tall gives 3.
        if (setCols)
        {
            float ratio = (float)Screen.width / Screen.height;
            cols = ratio > 1 ? Mathf.FloorToInt(cols * ratio) :3;
            
            setCols = false;
        }
      
        var rectWidth = transform.parent.GetComponent<RectTransform>().rect.width;
    

        // Overwrites the public spacing field with the grid's horizontal spacing plus 15.
        spacing = GetComponent<GridLayoutGroup>().spacing.x +15;
        // A parent width of 700, 7 columns and a grid spacing of 10 give spacing 25 and cells of
        // 75 by 125.
        grid.cellSize = new Vector2((rectWidth / cols) - spacing, (rectWidth / cols) + spacing);
    }
}
