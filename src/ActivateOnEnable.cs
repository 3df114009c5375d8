using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateOnEnable : MonoBehaviour
{
    public EasyTween EasyTweenStart;
    // Start is called before the first frame update
  IEnumerator  Start()
    {
        // Waits for the end of the first frame, so the other objects' Start methods have run
        // before the tween starts.
        yield return new WaitForEndOfFrame();
        EasyTweenStart.OpenCloseObjectAnimation();
    }
}
