/*
 * Quits the application on the Escape key or when the button calls exit_btn.
 */
using UnityEngine;

public class exit : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    public void exit_btn()
    {
        Application.Quit();
    }
    
}
