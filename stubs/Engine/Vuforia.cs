// Stand-in for the Vuforia Engine parts src/ uses: datasets read from their XML, image targets bound
// to those placed in the scene under the same name or made as "New Game Object"s, and page statuses
// that the host sets (there is no camera or tracking).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, LIMITED, DETECTED, TRACKED, EXTENDED_TRACKED, NOT_FOUND = NO_POSE }
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        /// <summary>Set in a scene or prefab as the inspector sets it, or by the dataset.</summary>
        public string TrackableName { get; set; }
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);
        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Remove(handler);

        /// <summary>Host: the camera sees the page (or loses it); each registered handler hears of it.</summary>
        public void SetStatus(Status status)
        {
            var previous = CurrentStatus;
            CurrentStatus = status;
            foreach (var h in handlers.ToList()) Host.Guard(() => { h.OnTrackableStateChanged(previous, status); return null; });
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        internal Vector2 size;
        public Vector2 GetSize() => size;
    }

    public class VuforiaBehaviour : MonoBehaviour { }

    public class TurnOffBehaviour : MonoBehaviour { }

    public class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        readonly ObjectTracker tracker = new ObjectTracker();
        readonly StateManager state = new StateManager();
        public T GetTracker<T>() where T : class => tracker as T;
        public StateManager GetStateManager() => state;
    }

    public class ObjectTracker
    {
        public DataSet CreateDataSet() => new DataSet();
        public void Stop() { }
        public bool Start() => true;

        public bool ActivateDataSet(DataSet dataSet)
        {
            foreach (var (name, size) in dataSet.targets)
            {
                var target = Object.FindObjectsOfType<ImageTargetBehaviour>().FirstOrDefault(t => t.TrackableName == name)
                             ?? new GameObject("New Game Object").AddComponent<ImageTargetBehaviour>();
                target.TrackableName = name;
                target.size = size;
            }
            return true;
        }
    }

    public class DataSet
    {
        internal readonly List<(string, Vector2)> targets = new List<(string, Vector2)>();

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (!File.Exists(path)) return false;
            foreach (var t in XDocument.Load(path).Descendants("ImageTarget"))
            {
                var s = ((string)t.Attribute("size") ?? "1 1").Split(' ').Select(float.Parse).ToArray();
                targets.Add(((string)t.Attribute("name"), new Vector2(s[0], s[1])));
            }
            return true;
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() => Object.FindObjectsOfType<TrackableBehaviour>();
    }
}
