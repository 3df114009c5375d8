/*
 * Drives the splash scene. Start waits half a second and shows the logo animation. On the first
 * run it empties the persistent "books" folder and records that the cleanup happened. It then
 * loads build scene 1 after another 1.5 seconds. Other methods page through the splash pages with
 * prev/next buttons, check on Android whether a given package can be launched, open a download
 * page and quit, or just quit.
 */
using System;
using System.IO;
using System.Collections;
using RTLTMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashManager : MonoBehaviour
{
    #region variables
    /// <summary>
    /// One-based index of the visible page, kept between 1 and pages.Length.
    /// </summary>
    private int _currentPos = 1;

    [Serializable]
    public class SplashData
    {
        public bool otherPage;
        public string text1;
        public string pic1;
        public string text2;
        public string pic2;
    }

    public SplashData splashData;

    public RTLTextMeshPro splashTxt1;
    public RTLTextMeshPro splashTxt2;
    public RawImage pic1;
    public RawImage pic2;
    public GameObject[] pages;
    public GameObject currentPosImg;
    public Button nextBtn;
    public Button prvBtn;
    public GameObject loading;
    public EasyTween notInistallAppPnl;
    public GameObject logoAnim;
    #endregion

    #region unity_generation_fn.

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForSeconds(.5f);
        logoAnim.SetActive(true);
        // A missing "firstRunApp" key means the first run. If the key is deleted, the books folder
        // is emptied again on the next launch.
        if (!PlayerPrefs.HasKey("firstRunApp"))
        {
            string home = Path.Combine(Application.persistentDataPath, "books");
            if (Directory.Exists(home))
            {
                DirectoryInfo di = new DirectoryInfo(home);

                // Every file and subfolder is removed, but the "books" folder itself stays.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            PlayerPrefs.SetInt("firstRunApp", 1);
        }
        // Together with the first wait, the scene loads about two seconds after Start, not
        // counting the time spent deleting.
        yield return new WaitForSeconds(1.5f);
        LoadScene();
    }
    #endregion

    #region pblic_fn.

    public void ChangeSplash(bool nx)
    {
        if (nx)
        {
            _currentPos++;
        }
        else
        {
            _currentPos--;
        }
        // With 3 pages, pressing next on page 3 gives 4, which is clamped back to 3.
        _currentPos = Mathf.Clamp(_currentPos, 1, pages.Length);
        // Moves the indicator to sibling index _currentPos - 1, so its place among its siblings
        // marks the page.
        currentPosImg.transform.SetSiblingIndex(_currentPos - 1);
        // The previous button is hidden on the first page and the next button on the last.
        prvBtn.gameObject.SetActive(!(_currentPos == 1));
        nextBtn.gameObject.SetActive(!(_currentPos == pages.Length));
        foreach (GameObject page in pages)
        {
            page.SetActive(false);
        }

        pages[_currentPos - 1].SetActive(true);
    }

    public void LoadScene()
    {
        SceneManager.LoadScene(1);
    }

    bool CheckApp()
    {
        // On any platform other than Android the result is always false.
        if (Application.platform == RuntimePlatform.Android)
        {
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            // in this line, it gets the launching intent for your package - if intent result is null, it is not installed
            AndroidJavaObject launchIntent = null;
            // getLaunchIntentForPackage returns null for a package with no launch intent. A caught
            // UnityException is logged and also leaves launchIntent null, so either case reports
            // false.
            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.Magic.Art.misarix");
                //if true is returned, the app is installed. If false, it is not.
            }
            catch (UnityException e)
            {
                Debug.Log("exception" + e.Message);
            }

            if (launchIntent == null)
                return false;
            return true;//return true or false based on app installed or not.
        }

        return false;
    }

    public void DownloadApp()
    {
        // Opens the download page in the system browser and then quits the app.
        Application.OpenURL("https://downloads.example/app.apk");
        Application.Quit();

    }

    public void Quit()
    {
        Application.Quit();
    }

    #endregion



}
