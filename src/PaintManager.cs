using UnityEngine;
using unitycoder_MobilePaint;

/// <summary>
/// Sits beside MobilePaint on the Paint2D object and turns painting on that object on or off.
/// </summary>
public class PaintManager : MonoBehaviour
{
    public void PaintEnable(bool enable)
    {
        GetComponent<MobilePaint>().enabled = enable;
    }
}
