/*
 * Runs the AR screen. ShowAr is called as targets appear and disappear, and it swaps a narration
 * clip on arPlayer, plays random background music and picks the paint or audio UI. Update keeps
 * sliderAudio and playBtn in step with arPlayer. changeCam freezes or restores the live camera,
 * and BackTOMenu uses State to undo a lock before leaving the scene. Target, State, lockCam and
 * _resetObj are shared with the other methods and read by ScaleObj. The static Tracker and
 * LockCamera events report each show or hide and each lock change.
 */
using System.Collections;
using Vuforia;

using UnityEngine;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

[RequireComponent(typeof(AudioSource))]
public class ManageAR : MonoBehaviour
{
    /// <summary>
    /// Invoked at the end of every ShowAr call with its show flag, even when a hide was ignored
    /// because the camera is locked.
    /// </summary>
    public static System.Action<bool> Tracker;
    public static System.Action<bool> SoundMute;
    /// <summary>
    /// Invoked at the end of changeCam with the new lock value.
    /// </summary>
    public static System.Action<bool> LockCamera;
    /// <summary>
    /// Set to 1 by changeCam(true) and to 0 by changeCam(false); BackTOMenu does nothing for any
    /// other value.
    /// </summary>
    public int State;
    /// <summary>
    /// Null until the first target; assigned by ShowAr and also by MyTrackableEventHandler when a
    /// trackable is detected.
    /// </summary>
    public GameObject Target;
    public GameObject Paint2D;
    public GameObject helpPnl;
    /// <summary>
    /// Indexes 0 to 3 are used, so the array needs at least four slots: 0 is hidden during a
    /// screenshot, 1 is the drag toggle, 2 is shown when the target has narration, and 3 is shown
    /// whenever Target is set.
    /// </summary>
    public GameObject[] Ui;
    public GameObject paintUi;
    public AudioSource Music;
    public AudioSource arPlayer;
    public Slider sliderAudio;
    public Toggle playBtn;
    GameObject MusicPlayer;
    /// <summary>
    /// Reset request set when a target is hidden; the next sendDragToObj consumes it once.
    /// </summary>
    private bool _resetObj;
    [Space(10), Header("Screen Shot")]
    public AudioClip ShotFx;
    /// <summary>
    /// Pose copied from the target's handler in changeCam and applied to the camera when locking.
    /// </summary>
    private Vector3 camRot, camPos;
    private bool screenRotate;
    /// <summary>
    /// True while the user drags the slider, so Update stops overwriting it.
    /// </summary>
    private bool sliderDrag;

    [Space(10)]
    public GameObject cam;
    /// <summary>
    /// While true, ShowAr ignores hides, and ScaleObj allows one-finger panning.
    /// </summary>
    public bool lockCam;
    /// <summary>
    /// False only on "Audio" pages; Update uses it to decide whether the Ui[3] toggle can be
    /// clicked.
    /// </summary>
    public bool lockAr;
    [Space(10), Header("Result")]
    public GameObject truePnl;
    public GameObject falsePnl;

    void Start()
    {
        // The help panel shows only when the key is missing; writing the key right after hides it
        // on later runs.
        helpPnl.SetActive(!PlayerPrefs.HasKey("first run"));
        PlayerPrefs.SetInt("first run", 1);
        // Replaces any inspector value with the AudioSource that RequireComponent guarantees on
        // this object.
        Music = GetComponent<AudioSource>();
        Music.volume = 0.15f;
        Music.loop = true;
        // Only the count is used: ShowAr loads clips by number, so with 3 clips it loads
        // "Sounds/Music/1" to "3", and the files must be named that way.
        _musicClips = Resources.LoadAll<AudioClip>("Sounds/Music/");
    }

    void Update()
    {
        UIBtn(3, Target != null);
        Ui[3].GetComponent<Toggle>().interactable = lockAr;
        if (arPlayer != null)
        {
            if (arPlayer.clip != null)
            {
                // Progress in percent, e.g. 59.5 s of a 60 s clip gives 99.17, which stops
                // playback; Stop rewinds time, so the check does not fire again.
                var progress = (arPlayer.time / arPlayer.clip.length) * 100;
                if (progress > 99)
                {
                    StopArPlayer();
                }
            }
            if (arPlayer.isPlaying)
            {
                playBtn.isOn = true;
                // The slider follows playback only when the user is not dragging it.
                if (!sliderDrag)
                {
                    sliderAudio.value = arPlayer.time;
                }
            }
            else
            {
                playBtn.isOn = false;
            }
        }

        // Escape goes through BackTOMenu: the first press unlocks the camera, the next one leaves
        // the scene.
        if (Input.GetKeyDown(KeyCode.Escape))
            BackTOMenu();
    }

    /// <summary>
    /// Every call seeks arPlayer to the slider position, both when a drag starts and when it ends.
    /// </summary>
    public void SliderDrag(bool drag)
    {
        sliderDrag = drag;
        arPlayer.time = sliderAudio.value;
    }

    public void ArPlayer(bool play)
    {
        if (play)
        {
            arPlayer.Play();
        }
        else
        {
            // Seeking before Pause makes a later Play resume from the slider position.
            arPlayer.time = sliderAudio.value;
            arPlayer.Pause();
        }
    }

    /// <summary>
    /// Rewinds the slider and tells any BtnsPaint2D under Target that narration ended; Target must
    /// be set.
    /// </summary>
    public void StopArPlayer()
    {
        arPlayer.Stop();
        sliderAudio.value = 0;
        if (!Target.GetComponentInChildren<BtnsPaint2D>()) return;
        Target.GetComponentInChildren<BtnsPaint2D>().AudioFinish();
    }
    public void Capture()
    {
        // PlayOneShot plays the shutter sound without replacing the narration clip.
        arPlayer.PlayOneShot(ShotFx);
        StartCoroutine(TakeScreenshot());
    }

    IEnumerator TakeScreenshot()
    {
        // Hides button 0 so it is not in the capture; the wait lets the frame finish rendering
        // before ReadPixels.
        UIBtn(0, false);
        yield return new WaitForEndOfFrame();

        Texture2D screenImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();

        UIBtn(0, true);
        AndroidNativeFunctions.ShowToast("تصویر در گالری ذخیره شد", false);
        Destroy(screenImage);
    }

    /// <summary>
    /// Show from a new target replaces the narration and starts it from zero. Show from the same
    /// target resumes its clip, or clears it if there is none. A hide, unless the camera is locked,
    /// stops the music, pauses narration and resets the object's transform.
    /// </summary>
    public void ShowAr(GameObject target, bool show, string modelAr, AudioClip sclip, bool music)
    {
        if (show)
        {
            if (Target != target)
            {
                Target = target;
                if (sclip != null)
                {
                    // Target is already replaced here, so any AudioFinish notice goes to the new
                    // target's BtnsPaint2D.
                    StopArPlayer();
                    arPlayer.clip = sclip;
                    // The slider range is in seconds, matching arPlayer.time, which Update copies
                    // into it.
                    sliderAudio.maxValue = arPlayer.clip.length;
                    arPlayer.Play();
                    arPlayer.time = 0;
                }

                // A new target starts with dragging off and also receives any pending _resetObj.
                sendDragToObj(false);
            }
            else if (arPlayer != null)
            {
                if (sclip != null)
                {
                    if (!arPlayer.isPlaying)
                    {
                        arPlayer.Play();
                    }
                }
                else
                {
                    StopArPlayer();
                    arPlayer.clip = null;
                }
            }

            if (music && !Music.isPlaying)
            {
                // Random.Range with an int upper bound excludes it, so this picks 1 to
                // _musicClips.Length.
                Music.clip = Resources.Load<AudioClip>("Sounds/Music/" + Random.Range(1, _musicClips.Length + 1));
                Music.Play();
            }
            // Paint UI is shown for Paint2D models only when the target has no BtnsPaint2D;
            // scalable or rotatable models start with drag off.
            if (modelAr == "Paint2D" && !Target.GetComponentInChildren<BtnsPaint2D>())
            {
                paintUi.SetActive(true);
                if (Target.GetComponentInChildren<ScaleObj>() || Target.GetComponentInChildren<RotateObj>())
                {
                    Ui[1].GetComponent<Toggle>().isOn = false;
                }
            }
            UIBtn(2, sclip != null);
            lockAr = modelAr != "Audio";
            if (modelAr == "Audio")
            {
                print("Audio Page");
                paintUi.SetActive(false);
            }
        }
        else
        {
            // When the camera is locked, losing the target is ignored so the frozen view stays
            // intact.
            if (lockCam == false)
            {
                UIBtn(1, false);
                if (Music != null && Music.isPlaying)
                {
                    Music.Stop();
                }

                // sendDragToObj consumes this at once, restoring the lost object's scale or
                // rotation.
                _resetObj = true;
                sendDragToObj(false);

                if (sclip != null)
                {
                    if (arPlayer != null)
                    {
                        if (arPlayer.isPlaying)
                            arPlayer.Pause();
                    }
                }
            }
        }

        Tracker?.Invoke(show);
    }

    /// <summary>
    /// Resets the projection and reads the saved camera pose from the target's handler.
    /// MyTrackableEventHandler wins if both handlers are present, because it is read second.
    /// Locking disables VuforiaBehaviour, shows the target's content and puts the camera at that
    /// pose. Unlocking hides the content and clears the narration.
    /// </summary>
    public void changeCam(bool locked)
    {
        print("AR : " + locked);
        lockCam = locked;
        cam.GetComponent<Camera>().ResetProjectionMatrix();
        if (Target != null)
        {
            if (Target.GetComponent<DefaultTrackableEventHandler>())
            {
                camPos = Target.GetComponent<DefaultTrackableEventHandler>().CamPos;
                camRot = Target.GetComponent<DefaultTrackableEventHandler>().CamRot;
            }
            if (Target.GetComponent<MyTrackableEventHandler>())
            {
                camPos = Target.GetComponent<MyTrackableEventHandler>().camPos;
                camRot = Target.GetComponent<MyTrackableEventHandler>().camRot;
            }
        }

        // With VuforiaBehaviour disabled, Vuforia no longer drives the camera, so the pose set
        // below holds.
        cam.GetComponent<VuforiaBehaviour>().enabled = !locked;
        if (locked)
        {
            UIBtn(1, true);
            State = 1;
            if (Target != null)
            {
                if (Target.GetComponent<DefaultTrackableEventHandler>())
                {
                    // Turns on the target's renderers, colliders and canvases directly, without a
                    // tracking event.
                    Target.GetComponent<DefaultTrackableEventHandler>().OnTrackingFound();
                }
                if (Target.GetComponent<MyTrackableEventHandler>())
                {
                    Target.GetComponent<MyTrackableEventHandler>().OnTrackingFound();
                }
                cam.transform.position = camPos;
                cam.transform.eulerAngles = camRot;
            }
        }
        else
        {
            State = 0;
            if (Target != null)
            {
                if (Target.GetComponent<DefaultTrackableEventHandler>())
                {
                    Target.GetComponent<DefaultTrackableEventHandler>().OnTrackingLost();
                }
                if (Target.GetComponent<MyTrackableEventHandler>())
                {
                    Target.GetComponent<MyTrackableEventHandler>().OnTrackingLost();
                }
                // Clearing the clip first stops Update's progress check from running on it.
                arPlayer.clip = null;
                StopArPlayer();
            }
            UIBtn(1, false);
            Ui[3].GetComponent<Toggle>().isOn = false;
        }

        LockCamera?.Invoke(locked);
    }

    #region scale & Rotate
    /// <summary>
    /// Turns user manipulation on or off. It sets the Ui[1] toggle, painting on Paint2D, canScale
    /// on the active ScaleObjs under Target, and dragObj on a RotateObj on Target's first child.
    /// Target needs at least one child, because GetChild(0) is called.
    /// </summary>
    public void sendDragToObj(bool draged)
    {
        if (Target == null) return;
        Ui[1].GetComponent<Toggle>().isOn = draged;
        if (Paint2D != null && Paint2D.activeSelf)
        {
            Paint2D.GetComponent<PaintManager>().PaintEnable(draged);
        }
        // Null when no ScaleObj exists under Target.
        ScaleObj[] scaleObj = Target.transform.GetComponentsInChildren<ScaleObj>().Length > 0 ? Target.transform.GetComponentsInChildren<ScaleObj>() : null;
        if (scaleObj != null)
        {
            foreach (var scale in scaleObj)
            {
                if (scale.isActiveAndEnabled)
                {
                    scale.canScale = draged;
                    // Only the first active ScaleObj consumes the flag; later ones, and the
                    // RotateObj, then see it cleared.
                    if (_resetObj)
                    {
                        scale.ResetScale();
                        _resetObj = false;
                    }
                }
            }
        }

        // Only the first child is checked, while ScaleObj is searched in all descendants.
        if (Target.transform.GetChild(0).GetComponent<RotateObj>())
        {
            RotateObj rotateObj = Target.transform.GetChild(0).GetComponent<RotateObj>();
            rotateObj.dragObj = draged;
            if (_resetObj)
            {
                rotateObj.resetRot();
                _resetObj = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Null slots are skipped, but an index beyond the array still throws.
    /// </summary>
    public void UIBtn(int num, bool show)
    {
        if (Ui[num] != null)
        {
            Ui[num].SetActive(show);
        }
    }

    public void RunCoroutine(bool result)
    {
        // Started by name, so StopCoroutine("soundResult") can stop it; overlapping calls each
        // hide their panel after 2 s.
        StartCoroutine("soundResult", result);
    }

    private AudioClip[] _musicClips;

    /// <summary>
    /// Shows the right-answer or wrong-answer panel for a mini-game's result, then hides it.
    /// </summary>
    IEnumerator soundResult(bool result)
    {
        GameObject pnl = result ? truePnl : falsePnl;
        pnl.SetActive(true);
        // The 2 s wait uses scaled time.
        yield return new WaitForSeconds(2);
        pnl.SetActive(false);
    }

    /// <summary>
    /// Back is handled in two steps: a locked camera (State 1) is unlocked first; from State 0 the
    /// Menu scene loads.
    /// </summary>
    public void BackTOMenu()
    {
        if (State == 1)
        {
            changeCam(false);
            State = 0;
        }
        else if (State == 0)
        {
            SceneManager.LoadScene("Menu");
            // LoadScene finishes on the next frame, so these orientation settings still take
            // effect during the switch.
            Screen.autorotateToLandscapeLeft = false;
            Screen.orientation = ScreenOrientation.Portrait;

        }
    }
}
