// Stand-in for Unity's static services (Input, Time, Screen, Application, Debug, PlayerPrefs,
// Physics, JsonUtility, Resources) and its plain components and assets (Camera, renderers,
// colliders, Canvas, AudioClip, AudioSource, Texture2D, Sprite, AssetBundle). The host sets input,
// screen and paths; there is no renderer and no sound device: clips only advance in time.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        /// <summary>Host: a key or mouse button goes down, seen from the next frame on.</summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            touches = new Touch[0];
            acceleration = mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 360;
        public static int height { get; set; } = 640;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>What ReadPixels reads: blank (black) unless the host paints a pixel.</summary>
        public static readonly Dictionary<(int, int), Color> framebuffer = new Dictionary<(int, int), Color>();
    }

    public static class Application
    {
        static string _path;
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Fixed to Android whatever the host runs on, while Unity reports the real platform, so
        /// code that branches on platform always takes its Android path.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool quitRequested { get; set; }
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>
        /// Unity offers no setter; here the host sets it, which creates the folder and reloads
        /// PlayerPrefs from it, so it must be set before any PlayerPrefs call.
        /// </summary>
        public static string persistentDataPath
        {
            get => _path;
            set
            {
                _path = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Load();
            }
        }

        /// <summary>
        /// Only raises quitRequested and prints; unlike Unity, nothing stops, so the host has to
        /// check the flag.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("Application.Quit");
        }

        /// <summary>
        /// Records and prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine("Application.OpenURL " + url);
        }
    }

    /// <summary>Writes to stdout; a message equal to the one just before it is collapsed, as the console's Collapse does.</summary>
    public static class Debug
    {
        static string last;

        public static void Log(object message)
        {
            var text = message?.ToString();
            if (text == last) return;
            last = text;
            Console.WriteLine(text);
        }

        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load() =>
            values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Rewrites the whole JSON file at every call, whereas Unity holds changes in memory until
        /// PlayerPrefs.Save or quit; only int values exist here.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            values[key] = value;
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(values));
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Tests each enabled collider as a box aligned to the world axes, ignoring its rotation,
        /// and a ray that starts inside a box hits it at distance 0, where Unity skips colliders
        /// that contain the origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~4)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var center = c.transform.TransformPoint(c.center);
                var half = Vector3.Scale(c.transform.lossyScale, c.size) * 0.5f;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] mid = { center.x, center.y, center.z }, ext = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
                float near = 0, far = best;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float lo = mid[i] - ext[i], hi = mid[i] + ext[i];
                    if (Math.Abs(d[i]) < 1e-8f) miss = o[i] < lo || o[i] > hi;
                    else
                    {
                        float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                        miss = near > far;
                    }
                }
                if (miss || near > best) continue;
                best = near;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>
    /// Built on Newtonsoft, it accepts more than Unity's JsonUtility: dictionaries, top-level
    /// arrays and nested types without [Serializable] round-trip here, which Unity skips or
    /// rejects.
    /// </summary>
    public static class JsonUtility
    {
        sealed class PublicFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new PublicFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }

    /// <summary>Reads src/Resources, copied beside the program: PNG/JPG as Sprite or Texture2D, WAV as AudioClip.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray();
        }

        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return file == null ? null : LoadFile(file, typeof(T)) as T;
        }

        static Object LoadFile(string file, Type type)
        {
            var key = file + "|" + type.Name;
            if (cache.TryGetValue(key, out var o)) return o;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".wav" && type == typeof(AudioClip)) o = AudioClip.FromWav(File.ReadAllBytes(file), name);
            else if ((ext == ".png" || ext == ".jpg") && (type == typeof(Texture2D) || type == typeof(Sprite)))
            {
                var tex = Texture2D.Decode(File.ReadAllBytes(file), name);
                o = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            return cache[key] = o;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5, fieldOfView = 60;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Always a perspective ray from fieldOfView, starting at the camera's position;
        /// orthographicSize plays no part.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            var dir = new Vector3((2 * pos.x / Screen.width - 1) * t * aspect, (2 * pos.y / Screen.height - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public void ResetProjectionMatrix() { }
    }

    public class Renderer : Behaviour { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class SpriteMask : Renderer
    {
        public Vector3 size = Vector3.one;
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size));
    }

    public class Collider : Behaviour
    {
        public Vector3 center, size = Vector3.one;
    }

    public class Canvas : Behaviour { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };

        /// <summary>Name and length from a WAV file's header.</summary>
        internal static AudioClip FromWav(byte[] data, string name)
        {
            int channels = 1, rate = 44100, bits = 16, size = 0;
            for (int i = 12; i + 8 <= data.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(data, i, 4);
                int len = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(data, i + 10);
                    rate = BitConverter.ToInt32(data, i + 12);
                    bits = BitConverter.ToInt16(data, i + 22);
                }
                if (id == "data") size = Math.Min(len, data.Length - i - 8);
                i += 8 + len + (len & 1);
            }
            return new AudioClip { name = name, length = (float)size / (channels * Math.Max(1, bits / 8)) / rate };
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _time;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>The clips played with PlayOneShot, for the host to read.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (_clip == value) return;
                _clip = value;
                _time = 0;
                isPlaying = false;
            }
        }

        public float time
        {
            get => _time;
            set => _time = _clip == null ? 0 : Mathf.Clamp(value, 0, _clip.length);
        }

        public void Play() => isPlaying = _clip != null;

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            _time = 0;
        }

        public void PlayOneShot(AudioClip c) => oneShots.Add(c);

        internal void Tick(float dt)
        {
            if (!isPlaying || !enabled) return;
            _time += dt;
            if (_time < _clip.length) return;
            if (loop) _time %= Math.Max(_clip.length, 1e-3f);
            else Stop();
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// textureFormat and mipChain are ignored: every texture keeps full RGBA Color pixels and
        /// has no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Always clamps out-of-range coordinates, whereas Unity clamps or repeats them by the
        /// texture's wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < source.height && destY + y < height; y++)
            for (int x = 0; x < source.width && destX + x < width; x++)
                pixels[(destY + y) * width + destX + x] = Screen.framebuffer.TryGetValue(((int)source.x + x, (int)source.y + y), out var c) ? c : Color.black;
        }

        public void Apply() { }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var data = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                var c = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 3;
                data[i] = (byte)(Mathf.Clamp(c.r, 0, 1) * 255);
                data[i + 1] = (byte)(Mathf.Clamp(c.g, 0, 1) * 255);
                data[i + 2] = (byte)(Mathf.Clamp(c.b, 0, 1) * 255);
            }
            using var s = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, s, quality);
            return s.ToArray();
        }

        /// <summary>PNG or JPG bytes to a texture, rows bottom up as Unity keeps them.</summary>
        internal static Texture2D Decode(byte[] bytes, string name)
        {
            var img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var t = new Texture2D(img.Width, img.Height) { name = name };
            for (int y = 0; y < img.Height; y++)
            for (int x = 0; x < img.Width; x++)
            {
                int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                t.pixels[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
            }
            return t;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect and pivot are ignored: the sprite always covers the whole texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>A bundle file is a zip; each entry is one asset. A .prefab entry names a prefab the host registered.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Host: the GameObject a bundle's "NAME.prefab" asset stands for.</summary>
        public static void RegisterPrefab(GameObject prefab) => prefabs[Host.Prefab(prefab).name] = prefab;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            try
            {
                using var zip = ZipFile.OpenRead(path);
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                foreach (var e in zip.Entries.Where(e => e.Length > 0 || e.Name.EndsWith(".prefab")))
                {
                    using var s = new MemoryStream();
                    e.Open().CopyTo(s);
                    bundle.entries[e.FullName] = s.ToArray();
                }
                request.assetBundle = bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException) { }
            return request;
        }

        Object Asset(string entry)
        {
            if (loaded.TryGetValue(entry, out var o)) return o;
            var name = Path.GetFileNameWithoutExtension(entry);
            switch (Path.GetExtension(entry).ToLowerInvariant())
            {
                case ".png": case ".jpg": o = Texture2D.Decode(entries[entry], name); break;
                case ".wav": o = AudioClip.FromWav(entries[entry], name); break;
                case ".prefab": prefabs.TryGetValue(name, out var p); o = p; break;
            }
            return loaded[entry] = o;
        }

        public T[] LoadAllAssets<T>() where T : Object => entries.Keys.Select(Asset).OfType<T>().ToArray();
        public string[] GetAllAssetNames() => entries.Keys.Select(k => k.ToLowerInvariant()).ToArray();

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var entry = entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
                                                        || string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            return new AssetBundleRequest { asset = entry == null ? null : Asset(entry) as T };
        }

        /// <summary>
        /// Does nothing: the bundle stays readable and its loaded assets stay, while Unity frees
        /// the bundle and, given true, destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
