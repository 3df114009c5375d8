using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class MyTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PROTECTED_MEMBER_VARIABLES

    protected TrackableBehaviour mTrackableBehaviour;
    protected TrackableBehaviour.Status m_PreviousStatus;
    protected TrackableBehaviour.Status m_NewStatus;

    private ManageAR _manager;
    private AssetBundleLoader _assetBundleLoader;
    public Vector3 camPos, camRot;
    private GameObject _audioPrefab, _videoPrefab;
    #endregion // PROTECTED_MEMBER_VARIABLES



    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        _manager =FindObjectOfType<ManageAR>();
        _assetBundleLoader = FindObjectOfType<AssetBundleLoader>();
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    protected virtual void OnDestroy()
    {
        if (mTrackableBehaviour)
            mTrackableBehaviour.UnregisterTrackableEventHandler(this);
    }
        
    #endregion // UNTIY_MONOBEHAVIOUR_METHODS



    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        m_PreviousStatus = previousStatus;
        m_NewStatus = newStatus;

        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName +
                      " Found for GameObject: " + name,
                gameObject);
            // Any found state, including extended tracking, makes this object the current target.
            _manager.Target = gameObject;
            OnTrackingFound();
           
        }
        else if (previousStatus == TrackableBehaviour.Status.TRACKED &&
                 newStatus == TrackableBehaviour.Status.NO_POSE)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            OnTrackingLost();
        }
        else
        {
            // Every state that is not found hides the content, so the branch above only adds a log
            // entry.
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS

    #region PUBLIC_METHODS

    /// <summary>
    /// This method is called when the trackable state is set to
    /// tracked, this can be used to enable rendering components and
    /// physics colliders
    /// </summary>
    public void OnTrackingFound()
    {
        // With true, inactive children are included too, so content inside a disabled child is
        // also switched.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = GetComponentsInChildren<Canvas>(true);

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
            component.enabled = true;

        // Enable colliders:
        foreach (Collider component in colliderComponents)
            component.enabled = true;

        // Enable canvas':
        foreach (Canvas component in canvasComponents)
            component.enabled = true;
    }

    /// <summary>
    /// This method is called when the trackable state is set to not found,
    /// this can be used to disable rendering components and physics colliders
    /// </summary>
    public void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = GetComponentsInChildren<Canvas>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
            component.enabled = false;

        // Disable colliders:
        foreach (Collider component in colliderComponents)
            component.enabled = false;

        // Disable canvas':
        foreach (Canvas component in canvasComponents)
            component.enabled = false;
    }
    #endregion // PUBLIC_METHODS

}
