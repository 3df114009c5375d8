using UnityEngine;

// This script automatically expands the content area of a vertical scrollbox such that it fits all the content.
public class ScrollExpander : MonoBehaviour
{
    void Update()
    {
        // Runs every frame, so the height follows children as they move.
        RectTransform rectTransform = (RectTransform)transform;
        // Both bounds start at 0, so the parent's origin is always included. With no children the
        // height is 0. Children spanning -300 to 50 give 350.
        var minY = 0f;
        var maxY = 0f;

        // Every child must be a RectTransform, or the cast throws.
        foreach (RectTransform child in transform)
        {
            minY = Mathf.Min(minY, child.offsetMin.y);
            maxY = Mathf.Max(maxY, child.offsetMax.y);
        }

        float height = maxY - minY;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
