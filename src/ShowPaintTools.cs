using UnityEngine;

/// <summary>
/// Empty component; it holds no state and has no behaviour.
/// </summary>
public class ShowPaintTools : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
