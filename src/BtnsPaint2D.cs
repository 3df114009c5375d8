/*
 * Runs the button panel of a tracked image target. Start takes a target number from the
 * trackable's name, and that number builds the names of the textures and audio clips fetched from
 * the AssetBundleLoader on the ManageAR object. ClickAction picks a clip into _clip, and Player
 * then plays it on the root AudioSource while pausing the manager's music. The same method also
 * switches between the story view and paint mode. The panel listens to ManageAR's static Tracker
 * and LockCamera events only while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnsPaint2D : MonoBehaviour
{
    public RawImage background;
    public GameObject[] BtnsAr;
    private ManageAR _manageAr;
    private DefaultTrackableEventHandler _handler;
    private AssetBundleLoader _assetBundleLoader;
    private string[] _imageName;
    private string _targetNumber;
    private AssetBundleLoader.NamedSounds _clip;
    /// <summary>
    /// Index of the story toggle under BtnsAr[0] that matches the current clip: 0 or 1 for the two
    /// story clips, 2 for a "k" clip that has no toggle.
    /// </summary>
    private int _storyClip;
    private AudioSource _sound;
    private bool _playSound;
    // Start is called before the first frame update
    void Start()
    {
        _manageAr = FindObjectOfType<ManageAR>();
        _handler = GetComponentInParent<DefaultTrackableEventHandler>();
        _assetBundleLoader = _manageAr.GetComponent<AssetBundleLoader>();
        _sound = transform.root.GetComponent<AudioSource>();
        // A name without "Paint" is used whole as the target number, and the button mirroring step
        // is skipped.
        if (!_handler.mTrackableBehaviour.TrackableName.Contains("Paint"))
        {
            _targetNumber = _handler.mTrackableBehaviour.TrackableName;
            print("target number:" + _targetNumber);
            return;
        }
        // A name such as "Paint-4" splits into "Paint" and "4", so the target number is "4".
        // int.Parse below throws if the second part is not an integer.
        _imageName = _handler.mTrackableBehaviour.TrackableName.Split('-');
        _targetNumber = _imageName[1];
        print("paint2d target number:" + _targetNumber);
        // With towSide set, even-numbered targets get mirrored buttons: 4 % 2 == 0 flips them,
        // while 3 keeps the default side.
        if (GetComponentInParent<initPaint2D>().towSide && int.Parse(_targetNumber) % 2 == 0)
        {
            RightSideUi();

        }

    }

    void OnEnable()
    {
        // Subscribing here and removing in OnDisable keeps a disabled panel from reacting to
        // tracking or camera-lock events.
        ManageAR.Tracker += Tracked;
        ManageAR.LockCamera += CameraLock;
    }

    private void OnDisable()
    {
        ManageAR.Tracker -= Tracked;
        ManageAR.LockCamera -= CameraLock;
    }

    void Tracked(bool track)
    {
        // Tracked can arrive before Start has cached the AudioSource, so it is fetched on demand
        // here.
        if (_sound == null)
        {
            _sound = transform.root.GetComponent<AudioSource>();
        }
        // Story toggles are cleared only when the target is lost and no clip is still playing.
        if (track || _sound.isPlaying)
        {
            return;
        }
        foreach (Toggle t in BtnsAr[0].GetComponentsInChildren<Toggle>())
        {
            t.isOn = false;
        }

    }

    void CameraLock(bool locked)
    {
        if (locked)
        {
            // The background texture name is "p" plus the target number, for example "p4".
            background.texture = _assetBundleLoader.GetTextureByName("p" + _targetNumber).texture;
        }
        background.enabled = locked;
    }

    void RightSideUi()
    {
        // Mirrors buttons 1 and 2 across the anchor by negating x. An anchored position of (120,
        // -40) becomes (-120, -40).
        Vector2 btnPos1 = BtnsAr[1].GetComponent<RectTransform>().anchoredPosition;
        BtnsAr[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(-btnPos1.x, btnPos1.y);

        Vector2 btnPos2 = BtnsAr[2].GetComponent<RectTransform>().anchoredPosition;
        BtnsAr[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(-btnPos2.x, btnPos2.y);
    }

    public void Player(bool play)
    {
        // A clip missing from the bundle leaves nothing to play.
        if (_clip == null) return;
        _manageAr.UIBtn(2, true);
        _manageAr.paintUi.SetActive(false);
        _playSound = play;
        // Playback time is reset only when the clip changes, so the new clip starts from zero.
        if (_sound.clip != _clip.clip)
        {
            _sound.time = 0;
        }
        _sound.clip = _clip.clip;
        _manageAr.StopArPlayer();
        // The slider range is the clip length in seconds.
        _manageAr.sliderAudio.maxValue = _sound.clip.length;
        _manageAr.Music.Pause();
        if (play)
        {
            _sound.Play();
            return;
        }
        _sound.Stop();
    }

    public void AudioFinish()
    {
        Toggle[] tgls = BtnsAr[0].GetComponentsInChildren<Toggle>();
        // A "k" clip (index 2) has no toggle, so there is nothing to switch off.
        if (_storyClip != 2)
        {
            tgls[_storyClip].isOn = false;
        }
    }

    public void ClickAction(string action)
    {
        GetComponent<CanvasScaler>().referencePixelsPerUnit = 6;
        string[] actionName = action.Split('-');
        // Actions starting with "k-" play at once. The clip name is the whole action plus the
        // target number, so "k-1" on target 4 loads "k-1-4". _storyClip is set to 2 after Player
        // runs.
        if (actionName[0] == "k")
        {
            foreach (Toggle t in BtnsAr[0].GetComponentsInChildren<Toggle>())
            {
                t.isOn = false;
            }
            _clip = _assetBundleLoader.GetAudioClipByName(action + "-" + _targetNumber);
            Player(true);
            _storyClip = 2;
        }

        // The story actions only choose the "f-" or "e-" clip for this target; Player has to be
        // called separately to play it.
        if (action == "Story-fa")//active فعال کردن صدای فارسی
        {
            _storyClip = 0;
            _clip = _assetBundleLoader.GetAudioClipByName("f-" + _targetNumber);
        }

        else if (action == "Story-en")// active فعال کردن صدای انگلیسی
        {
            _storyClip = 1;
            _clip = _assetBundleLoader.GetAudioClipByName("e-" + _targetNumber);

        }
        else if (action == "paint")//paint enable رنگ آمیزی کن
        {
            _manageAr.UIBtn(2, false);
            _manageAr.paintUi.SetActive(true);
            // Music is restarted, and the story audio stopped, only if the music is not already
            // playing.
            if (!_manageAr.Music.isPlaying)
            {
                _sound.Stop();
                _manageAr.Music.Play();
            }
            _handler.SetTexture2D();
            _handler.Tools.SetActive(true);
            _manageAr.sendDragToObj(false);
            background.gameObject.SetActive(false);
            // In paint mode, only the object named "back" stays visible. The back action below
            // restores the opposite visibility.
            foreach (GameObject g in BtnsAr)
            {
                g.SetActive(g.name == "back");
            }
        }
        else if (action == "back")//back to first ui
        {
            _manageAr.paintUi.SetActive(false);
            _handler.Tools.SetActive(false);
            background.gameObject.SetActive(true);
            foreach (GameObject g in BtnsAr)
            {
                g.SetActive(g.name != "back");
            }
        }
    }
}
