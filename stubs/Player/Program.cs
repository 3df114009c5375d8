// Stand-in for the Unity player on the phone: loads scene 0, runs the frames and turns typed
// commands into what a user's finger does (click, type, key escape, pull, drag, pinch, tilt, a page
// seen or lost by the camera), and prints what the screen shows. Tests drive the app through the
// same commands. INSTALLED_APPS names the packages installed beside the app (split by ',').
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using RTLTMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Playables;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

public static class Player
{
    /// <summary>Frames keep to real time when set, as on a phone; tests run them as fast as they go.</summary>
    public static bool RealTime;

    public static void Start(string dataPath)
    {
        Host.Reset();
        Application.persistentDataPath = dataPath;
        Application.quitRequested = false;
        var installed = com.unity3d.player.UnityPlayer.currentActivity.getPackageManager().installed;
        installed.Clear();
        installed.UnionWith((Environment.GetEnvironmentVariable("INSTALLED_APPS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
        Scenes.Register();
        Host.LoadScene(0);
    }

    public static void Frame()
    {
        var watch = Stopwatch.StartNew();
        Host.Step();
        if (RealTime) Thread.Sleep(Math.Max(0, (int)(Host.FrameTime * 1000 - watch.ElapsedMilliseconds)));
        else if (UnityWebRequest.Pending > 0) Thread.Sleep(1);
    }

    public static void Wait(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end - 1e-4f && !Application.quitRequested;) Frame();
    }

    /// <summary>After a command: frames until no web request is pending and a second has passed.</summary>
    public static void Settle()
    {
        var real = Stopwatch.StartNew();
        Wait(1);
        for (int idle = 0; idle < 3 && real.Elapsed.TotalSeconds < 30 && !Application.quitRequested; Frame())
            idle = UnityWebRequest.Pending > 0 ? 0 : idle + 1;
    }

    /// <summary>Frames until the condition holds, for at most the given real seconds.</summary>
    public static bool Until(Func<bool> condition, float seconds = 20)
    {
        var real = Stopwatch.StartNew();
        while (!condition() && real.Elapsed.TotalSeconds < seconds) Frame();
        return condition();
    }

    /// <summary>The first active object of that name on screen; "A/B" is a B with an A above it.</summary>
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g =>
        {
            int i = names.Length - 1;
            if (g.name != names[i] || UnderHiddenCanvas(g.transform)) return false;
            for (var t = g.transform.parent; t != null && i > 0; t = t.parent)
                if (t.name == names[i - 1]) i--;
            return i == 0;
        });
    }

    /// <summary>A disabled Canvas is neither drawn nor touched, nor is anything under it.</summary>
    static bool HiddenCanvas(Transform t) => t.GetComponent<Canvas>() is Canvas c && !c.enabled;

    static bool UnderHiddenCanvas(Transform t) => t != null && (HiddenCanvas(t) || UnderHiddenCanvas(t.parent));

    static GameObject Get(string name) => Find(name) ?? throw new ArgumentException("nothing named " + name + " on screen");

    public static void Click(string name)
    {
        var g = Get(name);
        if (g.GetComponent<Button>() is Button b) { if (b.interactable) b.onClick.Invoke(); }
        else if (g.GetComponent<Toggle>() is Toggle t) { if (t.interactable) t.isOn = !t.isOn; }
        else
        {
            Press(g);
            Frame();
            Release(g);
        }
    }

    /// <summary>A finger goes down on a 3D object: the primary button at its point on the screen, and its OnMouseDown.</summary>
    public static void Press(GameObject g)
    {
        Input.mousePosition = ScreenPoint(g);
        Input.Press(KeyCode.Mouse0);
        Host.Touch(g, true);
    }

    public static void Release(GameObject g)
    {
        Input.Release(KeyCode.Mouse0);
        Host.Touch(g, false);
    }

    /// <summary>Where an object shows on the screen through the main camera (the last touch where there is none).</summary>
    static Vector3 ScreenPoint(GameObject g)
    {
        var cam = Camera.main;
        if (cam == null) return Input.mousePosition;
        var p = Quaternion.Inverse(cam.transform.rotation) * (g.transform.position - cam.transform.position);
        float t = (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
        return new Vector3((p.x / p.z / (t * aspect) + 1) * Screen.width / 2, (p.y / p.z / t + 1) * Screen.height / 2, 0);
    }

    /// <summary>One finger from an object, moved by (dx, dy) pixels over ten frames, then lifted.</summary>
    public static void Drag(string name, float dx, float dy)
    {
        var g = Get(name);
        Vector2 from = ScreenPoint(g);
        Press(g);
        Input.touches = new[] { new Touch { position = from, phase = TouchPhase.Began } };
        Frame();
        var step = new Vector2(dx / 10, dy / 10);
        for (int i = 1; i <= 10; i++)
        {
            Input.mousePosition = from + new Vector2(step.x * i, step.y * i);
            Input.SetAxis("Mouse X", step.x * 0.1f);
            Input.SetAxis("Mouse Y", step.y * 0.1f);
            Input.touches = new[] { new Touch { position = Input.mousePosition, deltaPosition = step, phase = TouchPhase.Moved } };
            Frame();
        }
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Mouse Y", 0);
        Input.touches = new[] { new Touch { position = Input.mousePosition, phase = TouchPhase.Ended } };
        Release(g);
        Frame();
        Input.touches = new Touch[0];
    }

    /// <summary>One finger from an object onto another.</summary>
    public static void Drag(string name, string onto)
    {
        var by = ScreenPoint(Get(onto)) - ScreenPoint(Get(name));
        Drag(name, by.x, by.y);
    }

    /// <summary>Two fingers about the screen's centre move apart by this many pixels (together when negative).</summary>
    public static void Pinch(float distance)
    {
        float start = Mathf.Max(150, 10 - distance / 2), step = distance / 20, cx = Screen.width / 2f, cy = Screen.height / 2f;
        for (int i = 1; i <= 10; i++)
        {
            float half = start + step * i;
            Input.touches = new[]
            {
                new Touch { position = new Vector2(cx - half, cy), deltaPosition = new Vector2(-step, 0), phase = TouchPhase.Moved },
                new Touch { position = new Vector2(cx + half, cy), deltaPosition = new Vector2(step, 0), phase = TouchPhase.Moved },
            };
            Frame();
        }
        Input.touches = new Touch[0];
    }

    public static void Type(string name, string text)
    {
        var g = Get(name);
        if (g.GetComponent<Slider>() is Slider s)
        {
            g.GetComponent<EventTrigger>()?.beginDrag.Invoke();
            s.value = float.Parse(text);
            g.GetComponent<EventTrigger>()?.endDrag.Invoke();
        }
        else g.GetComponent<TMP_InputField>().text = text;
    }

    public static void Key(KeyCode key)
    {
        Input.Press(key);
        Frame();
        Input.Release(key);
    }

    /// <summary>A finger drags the menu's list this far below its top and lets go; the list springs back.</summary>
    public static void Pull(float distance)
    {
        var content = Get("Scroll").GetComponent<ScrollRect>().content;
        Input.Press(KeyCode.Mouse0);
        for (int i = 1; i <= 5; i++)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, -distance * i / 5);
            Frame();
        }
        Input.Release(KeyCode.Mouse0);
        Frame();
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
    }

    /// <summary>The camera sees or loses a page; while Vuforia runs, a seen page lies 20 below the camera.</summary>
    public static void Track(string page, bool seen)
    {
        var target = Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(t => t.TrackableName == page)
                     ?? throw new ArgumentException("no page " + page);
        var camera = Object.FindObjectOfType<VuforiaBehaviour>();
        if (seen && camera != null && camera.enabled)
        {
            camera.transform.position = target.transform.position + new Vector3(0, 20, 0);
            camera.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        target.SetStatus(seen ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NO_POSE);
    }

    /// <summary>The active texts, buttons, toggles, sliders, enabled images and shown 3D objects outside a disabled Canvas, one a line, indented by depth.</summary>
    public static string Show()
    {
        var sb = new StringBuilder("-- scene " + Host.activeScene + " --\n");
        void Walk(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf || HiddenCanvas(t)) return;
            string pad = new string(' ', depth * 2), line = null;
            var g = t.gameObject;
            if (g.GetComponent<EasyTween>() != null) line = "<" + g.name + ">";
            if (g.GetComponent<Button>() != null) line = "[" + g.name + "]";
            if (g.GetComponent<Toggle>() is Toggle tg) line = (tg.isOn ? "[x] " : "[ ] ") + g.name;
            if (g.GetComponent<Slider>() is Slider s) line = g.name + ": " + s.value.ToString("0.0") + "/" + s.maxValue.ToString("0.0");
            if (g.GetComponent<TMP_InputField>() is TMP_InputField f) line = g.name + ": [" + f.text + "]";
            if (g.GetComponent<Renderer>() is Renderer rd && rd.enabled || g.GetComponent<Collider>() is Collider cl && cl.enabled)
                line = g.name + " at " + t.position + " scale " + t.localScale + " rotation " + t.eulerAngles;
            if (g.GetComponent<RTLTextMeshPro>() is RTLTextMeshPro r && r.text != "") line = (line == null ? "" : line + " ") + g.name + ": " + r.text;
            if (g.GetComponent<Image>() is Image im && im.enabled && im.fillAmount < 1) line = g.name + ": " + Mathf.RoundToInt(im.fillAmount * 100) + "%";
            if (g.GetComponent<RawImage>() is RawImage ri && ri.enabled && ri.texture != null) line = (line ?? g.name) + " (image " + ri.texture.width + "x" + ri.texture.height + ")";
            if (g.GetComponent<TrackableBehaviour>() is TrackableBehaviour tb) line = "page " + tb.TrackableName + ": " + tb.CurrentStatus;
            if (g.GetComponent<PlayableDirector>() is PlayableDirector pd) line = g.name + ": timeline played " + pd.playCount + "x";
            if (line != null) sb.Append(pad).Append(line).Append('\n');
            foreach (Transform c in t) Walk(c, line == null ? depth : depth + 1);
        }
        foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Walk(root, 0);
        return sb.ToString();
    }

    /// <summary>Runs one typed command; false once the app has quit.</summary>
    public static bool Command(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        var scene = Host.activeScene;
        try
        {
            switch (parts[0])
            {
                case "click": Click(line.Trim().Substring(6)); break;
                case "type": Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                case "key": Key(KeyCode.Escape); break;
                case "pull": Pull(float.Parse(parts[1])); break;
                case "track": Track(parts[1], true); break;
                case "lose": Track(parts[1], false); break;
                case "drag":
                    var to = parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (to.Length == 2) Drag(parts[1], float.Parse(to[0]), float.Parse(to[1]));
                    else Drag(parts[1], to[0]);
                    break;
                case "pinch": Pinch(float.Parse(parts[1])); break;
                case "tilt":
                    var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(float.Parse).Concat(new float[3]).ToArray();
                    Input.acceleration = new Vector3(a[0], a[1], a[2]);
                    break;
                case "wait": Wait(float.Parse(parts[1])); break;
                case "show": Console.Write(Show()); return true;
                case "quit": return false;
                default: Console.WriteLine("commands: click NAME, type NAME TEXT, key escape, pull DISTANCE, drag NAME DX DY, drag NAME OTHER, pinch DISTANCE, tilt X Y Z, track PAGE, lose PAGE, wait SECONDS, show, quit"); return true;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(e.Message);
        }
        Settle();
        if (Host.activeScene != scene) Console.Write(Show());
        return !Application.quitRequested;
    }

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        RealTime = true;
        Screen.width = 360;
        Screen.height = 640;
        Application.version = "1.0";
        var data = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("BOOKS_DATA")
                   ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ar-books");
        Start(data);
        Console.Write(Show());
        for (string line; (line = Console.ReadLine()) != null;)
            if (!Command(line)) break;
    }
}
