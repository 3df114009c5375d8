/*
 * Runs the menu scene. Start begins GetSettings, which posts a key to the site, fills settings
 * from the JSON reply, shows the top book list through LoadBooks and opens the update panel if the
 * remote version is higher. Animated panels that are opened are pushed onto openPnlAnim, which
 * Escape uses as a stack. ShowErrorPnl and Quit serve the UI, and RunToMisarixApp starts another
 * installed Android app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class Manager : MonoBehaviour
{
    /// <summary>
    /// Replaced by settings.dataPath after a successful settings request; code reading it earlier
    /// gets this default.
    /// </summary>
    public static string BookDataPath = "https://books.example/BookData/";
    /// <summary>
    /// FromJsonOverwrite keeps the inspector values of any fields missing from the reply.
    /// </summary>
    public Settings settings;
    public EasyTween exitPnl;
    public RTLTextMeshPro verText;
    /// <summary>
    /// Works as a stack: Escape closes and removes the last entry.
    /// </summary>
    public List<EasyTween> openPnlAnim;
    public EasyTween errorPnl;
    public RTLTextMeshPro titleTxt;
    public RTLTextMeshPro errorTxt;

    [Space(10), Header("Update Pnl Ui")]
    public EasyTween updatePnl;
    public RTLTextMeshPro ver;
    public RTLTextMeshPro newVer;
    LoadBooks _loadBooks;
    public string bookPath = "";
    public GameObject sorryPnl;

    [Serializable]
    public class Settings
    {
        public float version;
        public string dataPath;
        public bool topPnl;
        public bool bannerPnl;
        public string topPnlTitle;
        public string bannerTitle;
        public int moreImgCount;
    }

    private void Awake()
    {
        bookPath = System.IO.Path.Combine(Application.persistentDataPath, "data");
    }

    void Start()
    {
        verText.text = "نسخه " + Application.version;
        StartCoroutine(GetSettings());
        // GetSettings runs synchronously only up to its first yield, which comes before any use of
        // _loadBooks, so assigning it here is still in time.
        _loadBooks = GetComponent<LoadBooks>();
        _loadBooks.booksTopPnlBtn.isOn = false;
        _loadBooks.booksTopPnlBtn.gameObject.SetActive(false);
        // Shown when Run is below 1: on a first launch and after any exit through Quit, which
        // writes 0.
        if (PlayerPrefs.GetInt("Run") < 1)
        {
            PlayerPrefs.SetInt("Run", 1);
            sorryPnl.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (openPnlAnim.Count > 0)
            {
                var last = openPnlAnim[openPnlAnim.Count - 1];
                last.CloseObjectAnimation();
                // Remove drops the first equal entry, so with [error, error] one error stays for
                // the next Escape.
                openPnlAnim.Remove(last);
                return;
            }
            else exitPnl.OpenObjectAnimation();
            openPnlAnim.Add(exitPnl);
        }
    }

    public void ShowErrorPnl(string error, bool network)
    {
        errorPnl.OpenObjectAnimation();
        openPnlAnim.Add(errorPnl);
        errorTxt.text = error;
        titleTxt.text = network ? "خطا در اتصال به شبکه" : "خطا در اتصال به اینترنت";
    }

    public void Quit()
    {
        // Writing 0 makes Start show sorryPnl again on the next launch.
        PlayerPrefs.SetInt("Run", 0); 
        Application.Quit();
    }

    public IEnumerator GetSettings()
    {
        var url = LoadBooks.WebSite + "Settings.php";
        var form = new WWWForm();
        form.AddField("key", LoadBooks.SecretKey);
        var uwr = UnityWebRequest.Post(url, form);

        yield return uwr.SendWebRequest();

        // On failure the error is only printed; the top button stays hidden and the update check
        // is skipped.
        if (uwr.isHttpError || uwr.isNetworkError)
        {
            print(uwr.error);
            uwr.Dispose();
        }
        else
        {

            JsonUtility.FromJsonOverwrite(uwr.downloadHandler.text, settings);
            uwr.Dispose();
            BookDataPath = settings.dataPath;

            _loadBooks.booksTopPnlBtn.gameObject.SetActive(settings.topPnl);
            _loadBooks.booksTopPnlBtn.isOn = settings.topPnl;
            // With topPnl off, the version check below is skipped as well.
            if (!settings.topPnl) yield break;

            _loadBooks.titleTopList.text = settings.topPnlTitle;
            StartCoroutine(_loadBooks.GetBookTopDlFromWeb());

            // Only the first two parts of Application.version are compared, read with a point as
            // the decimal mark whatever the device's culture: "1.2.3" counts as 1.2.
            if (!(float.Parse(string.Join(".", Application.version.Split('.').Take(2)), CultureInfo.InvariantCulture) < settings.version)) yield break;

            // The update panel opens 2 s after the top list request starts.
            yield return new WaitForSeconds(2);

            updatePnl.OpenObjectAnimation();
            openPnlAnim.Add(updatePnl);
            ver.text = "نسخه کنونی " + Application.version;
            newVer.text = "نسخه جدید " + settings.version;
        }
    }

    public void UpdateApp()
    {
        updatePnl.CloseObjectAnimation();
        Application.OpenURL("https://store.example/product-category/app/");
    }

    public void RunToMisarixApp(bool quit)
    {
        // Uses the Android Java bridge, so this works only on an Android device.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        string packageName = "com.Magic.Art.misarix";
        AndroidJavaObject launchIntent = currentActivity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
        // No launch intent means the app is not installed, so there is nothing to start.
        if (launchIntent == null) return;
        currentActivity.Call("startActivity", launchIntent);
        // The app quits only when asked, after the other app has been started.
        if (quit)
        {
            Application.Quit();
        }
    }
}
