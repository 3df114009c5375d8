/*
 * Handles tracking changes for one Vuforia image target: when the target is found it shows its AR
 * content through ManageAR.ShowAr and enables the child renderers, colliders and canvases, and
 * when it is lost it hides them again. Start finds the shared ManageAR and its AssetBundleLoader,
 * registers with the TrackableBehaviour on the same object, and sets a camera pose for the mode.
 * If no mask texture was assigned, GetMask looks one up by the trackable's name; a target with no
 * such texture is switched to Audio mode. In Paint2D mode, each detection moves the shared paint
 * tool onto this target, scales it to the target's aspect ratio and loads the target's mask.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
///
/// Changes made to this file could be overwritten when upgrading the Vuforia version. 
/// When implementing custom event handler behavior, consider inheriting from this class instead.
/// </summary>
public class DefaultTrackableEventHandler : MonoBehaviour,
                                            ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    public GameObject Tools;
    public ManageAR Manage;
    /// <summary>
    /// Defaults to Paint2D, the first enum value, unless set in the inspector.
    /// </summary>
    public ModleAR modelar = new ModleAR();
    public AudioClip Sound;
    public bool Music;
    /// <summary>
    /// CamPos and CamRot are computed in Start only for Paint2D and Paint3D; the other modes keep
    /// their inspector values.
    /// </summary>
    public Vector3 CamPos;
    public Vector3 CamRot;
    public float zoom;
    public Vector2 TexSize;
    public Texture2D GetTexture;
    /// <summary>
    /// Mode name passed to ManageAR.ShowAr; it must be kept in step with modelar.
    /// </summary>
    string modelarName;
    public enum ModleAR { Paint2D, Paint3D , PaintUV, Audio , Simple, DrawLine };
    #endregion // PRIVATE_MEMBER_VARIABLES



    #region PUBLIC_MEMBER_VARIABLES
    public TrackableBehaviour mTrackableBehaviour;
    #endregion // PUBLIC_MEMBER_VARIABLES



    #region PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Both statuses are stored on every callback but are not read elsewhere in this class.
    /// </summary>
    protected TrackableBehaviour.Status m_PreviousStatus;
    protected TrackableBehaviour.Status m_NewStatus;

    private AssetBundleLoader assetBundleLoader;
    private AssetBundleLoader.NamedTexture tex;
    private AssetBundleLoader.NamedTexture texEmpty;
    private Texture2D maskTexture;
    #endregion // PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Trackable name of ManageAR's current target, taken before this target may replace it.
    /// </summary>
    string targetPrev = "";
    #region UNTIY_MONOBEHAVIOUR_METHODS

    protected virtual void Start()
    {
        Manage = FindObjectOfType<ManageAR>();
        assetBundleLoader = Manage.GetComponent<AssetBundleLoader>();
        // Only Paint2D targets take the shared paint tool from ManageAR; other modes keep whatever
        // Tools holds.
        if (modelar == ModleAR.Paint2D)
        {
            Tools = Manage.Paint2D;
        }
        modelarName = modelar.ToString();
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
        // A texture assigned in the inspector skips the asset-bundle lookup and the possible
        // switch to Audio mode.
        if (GetTexture == null)
        {
            StartCoroutine(GetMask());
        }
        
        // With the target at (0,0,0), Paint2D gives a camera at (0,20,0) looking straight down,
        // and Paint3D gives one at (0,20,-20) pitched 30 degrees.
        var pos = transform.position;
        switch (modelar)
        {
            case ModleAR.Paint2D:
                CamPos = new Vector3(pos.x, pos.y + 20, pos.z);
                CamRot = new Vector3(90, 0, 0);
                break;
            case ModleAR.Paint3D:
                CamPos = new Vector3(transform.position.x, pos.y + 20,pos.z - 20);
                CamRot = new Vector3(30, 0, 0);
                break;
           
        }
    }

    protected virtual void OnDestroy()
    {
        if (mTrackableBehaviour)
            mTrackableBehaviour.UnregisterTrackableEventHandler(this);
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS
    IEnumerator GetMask()
    {
        // The lookup runs at the end of the frame in which Start ran, not inside Start, and it
        // depends on mTrackableBehaviour having been found there.
        yield return new WaitForEndOfFrame();

        string name = mTrackableBehaviour.TrackableName;
        
        if (assetBundleLoader.GetTextureByName(name) == null)
        {
            modelar = ModleAR.Audio;
            // modelarName has to be refreshed together with modelar, because ShowAr receives
            // modelarName, not modelar.
            modelarName = modelar.ToString();
        }
        else
        {
            tex = assetBundleLoader.GetTextureByName(name);
            maskTexture = tex.texture;
            GetTexture = maskTexture;
        }
    }
    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        m_PreviousStatus = previousStatus;
        m_NewStatus = newStatus;
        // Each of these three statuses counts as found; every other status leads to one of the
        // hiding branches below.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName +
                      " Found for GameObject: " + this.name, this.gameObject);
            if (modelar == ModleAR.Paint2D)
            {
                // The tool is detached and moved to the world origin first. Its scale is set while
                // it has no parent, and SetParent keeps world transforms, so that scale holds in
                // world terms when it is attached under the target's first child and centred
                // there.
                Tools.transform.SetParent(null);
                Tools.transform.localPosition = Vector3.zero;
                // Read before Manage.Target may be replaced below, so the check further down can
                // tell whether the found target differs from the last one.
                targetPrev = (Manage.Target == null) ? "" : Manage.Target.GetComponent<DefaultTrackableEventHandler>().mTrackableBehaviour.TrackableName;
                // A parent with initPaint2D supplies the texture size; otherwise the image
                // target's own size is used.
                if (!transform.parent.GetComponent<initPaint2D>())
                {
                    TexSize = GetComponent<ImageTargetBehaviour>().GetSize();
                }
                else
                {
                    TexSize = transform.parent.GetComponent<initPaint2D>().TexSize;
                }
                // For a size of (10, 15), sizeR is 1.5 and the tool's y scale becomes 1.4.
                float sizeR = TexSize.y / TexSize.x;
                Vector3 scale = new Vector3(1, sizeR - 0.1f, 1);
                Tools.transform.localScale = scale;
                Tools.transform.SetParent(transform.GetChild(0));
                Tools.transform.localPosition = Vector3.zero;
            

                // Switching to a different target that has painting buttons makes it the current
                // target and sends those buttons a "back" action.
                if (targetPrev != mTrackableBehaviour.TrackableName && GetComponentInChildren<BtnsPaint2D>())
                {
                    Manage.Target =  this.gameObject;
                    GetComponentInChildren<BtnsPaint2D>().ClickAction("back");
                }
                // The mask is loaded only when the target has at most one child and no painting
                // buttons.
                if (transform.childCount <= 1 && GetComponentInChildren<BtnsPaint2D>() == null)
                {
                    SetTexture2D();
                }
            }
            // Runs for every mode, not only Paint2D.
            Manage.ShowAr(this.gameObject, true,modelarName, Sound, Music);
            OnTrackingFound();
        }
        else if (previousStatus == TrackableBehaviour.Status.TRACKED &&
                 newStatus == TrackableBehaviour.Status.NOT_FOUND)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            // Only a change from TRACKED to NOT_FOUND tells ManageAR to hide; for example
            // EXTENDED_TRACKED to NOT_FOUND only disables the components.
            Manage.ShowAr(this.gameObject, false, modelarName, Sound, Music);
            OnTrackingLost();
        }
        else
        {
            OnTrackingLost();
        }
    }

    public void SetTexture2D()
    {
        
            // The first time the tool is needed it is activated and started with this target's
            // mask.
            if (!Tools.activeSelf)
            {
                Tools.SetActive(true);
                Tools.GetComponent<unitycoder_MobilePaint.MobilePaint>().Started(GetTexture);
            }
            
            // The check expects the current mask's name to equal the trackable name; when they
            // differ, the painting is cleared and this target's mask is installed.
            if (mTrackableBehaviour.TrackableName!=Tools.GetComponent<unitycoder_MobilePaint.MobilePaint>().maskTex.name)
            {
                Tools.GetComponent<unitycoder_MobilePaint.MobilePaint>().ClearImage();
                Tools.GetComponent<unitycoder_MobilePaint.MobilePaint>().setMask(GetTexture);
            }
    }
    #endregion // PUBLIC_METHODS
    #region PROTECTED_METHODS

    public void OnTrackingFound()
    {
        // Passing true also gathers components on inactive children, so content under disabled
        // objects is enabled too.
        var rendererComponents = GetComponentsInChildren<Renderer>(true);
        var colliderComponents = GetComponentsInChildren<Collider>(true);
        var canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var component in rendererComponents)
            component.enabled = true;

        foreach (var component in colliderComponents)
            component.enabled = true;

        foreach (var component in canvasComponents)
            component.enabled = true;

    }


    public void OnTrackingLost()
    {
        // Mirror of OnTrackingFound, also reaching inactive children.
        var rendererComponents = GetComponentsInChildren<Renderer>(true);
        var colliderComponents = GetComponentsInChildren<Collider>(true);
        var canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var component in rendererComponents)
            component.enabled = false;

        foreach (var component in colliderComponents)
            component.enabled = false;

        foreach (var component in canvasComponents)
            component.enabled = false;
    }
    #endregion // PROTECTED_METHODS
}
