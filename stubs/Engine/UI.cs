// Stand-in for UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Rendering,
// UnityEngine.Playables, TMPro, RTLTMPro and the asset-store parts src/ uses (EasyTween,
// unitycoder_MobilePaint.MobilePaint, P3D_ClickToPaint, AndroidNativeFunctions, ScrollRectNested):
// plain components that keep what is set on them; nothing is drawn or animated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners set as a scene's inspector sets them: copied by Instantiate, pointing into the copy.</summary>
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
        List<Delegate> runtime = new List<Delegate>();

        /// <summary>Host: wires a listener as the inspector does; with no args the event's own value is passed.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

        protected void Add(Delegate d) => runtime.Add(d);

        protected void Fire(object[] value)
        {
            foreach (var (target, method, args) in persistent.ToList())
            {
                if (!target) continue;
                var ms = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == method).ToList();
                var a = args.Length > 0 || !ms.Any(x => x.GetParameters().Length == value.Length) ? args : value;
                var m = ms.First(x => x.GetParameters().Length == a.Length);
                Host.Guard(() => m.Invoke(target, a));
            }
            foreach (var d in runtime.ToList()) Host.Guard(() => d.DynamicInvoke(value));
        }

        internal UnityEventBase CopyFor(Func<object, object> remap)
        {
            var c = (UnityEventBase)MemberwiseClone();
            c.persistent = persistent.Select(p => ((Object)remap(p.target), p.method, p.args.Select(remap).ToArray())).ToList();
            c.runtime = new List<Delegate>();
            return c;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Fire(new object[0]);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Fire(new object[] { arg0 });
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain field with no clamp, so values outside 0 to 1 are kept as set, unlike Unity's
        /// Image, which clamps fillAmount to that range.
        /// </summary>
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// A plain field: changing it does not re-clamp the current value or fire onValueChanged,
        /// unlike Unity's Slider, whose minValue setter re-applies the value within the new range.
        /// </summary>
        public float minValue;
        float m_Value, m_Max = 1;

        public float maxValue
        {
            get => m_Max;
            set
            {
                m_Max = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, minValue, m_Max);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// Setting this moves no content in this stub, while in Unity it scrolls the content to
        /// that position.
        /// </summary>
        public float verticalNormalizedPosition = 1;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public TextAnchor childAlignment;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float referencePixelsPerUnit = 100;
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio = 1;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Drag start and end on a UI element, fired by the host.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public UnityEvent beginDrag = new UnityEvent(), endDrag = new UnityEvent();
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only two members here, while Unity's ShadowCastingMode also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public int playCount { get; private set; }
        /// <summary>
        /// Only counts calls and plays no timeline, unlike Unity's PlayableDirector.Play.
        /// </summary>
        public void Play() => playCount++;
    }
}

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public void UpdateFontAsset() { }
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == (value ?? "")) return;
                m_Text = value ?? "";
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}

namespace RTLTMPro
{
    public class RTLTextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace unitycoder_MobilePaint
{
    /// <summary>Keeps what src/ sets: mask, a canvas cleared to white, draw mode, brush and colour.</summary>
    public class MobilePaint : MonoBehaviour
    {
        public enum DrawMode { Default, CustomBrush, FloodFill, Eraser, Pattern }
        public DrawMode drawMode;
        public Texture2D maskTex;
        public Texture2D canvas;
        public int brushSize = 24, selectedBrush, customBrushIndex = -1;
        public Color paintColor = Color.black;

        public void Started(Texture2D mask)
        {
            maskTex = mask;
            canvas = new Texture2D(mask.width, mask.height);
            ClearImage();
        }

        public void ClearImage()
        {
            if (canvas != null) Array.Fill(canvas.pixels, Color.white);
        }

        public void setMask(Texture2D mask) => maskTex = mask;
        public void SetDrawModeBrush() => drawMode = DrawMode.Default;
        public void SetDrawModeEraser() => drawMode = DrawMode.Eraser;
        public void SetDrawModeFill() => drawMode = DrawMode.FloodFill;
        public void SetDrawModeShapes() => drawMode = DrawMode.CustomBrush;
        public void ReadCurrentCustomBrush() => customBrushIndex = selectedBrush;
        public void SetBrushSize(int size) => brushSize = size;
    }
}

/// <summary>Opens and closes its panel (its own object unless one is set); no tween is drawn.</summary>
public class EasyTween : MonoBehaviour
{
    public GameObject panel;
    GameObject Panel => panel ? panel : gameObject;
    public void OpenObjectAnimation() => Panel.SetActive(true);
    public void CloseObjectAnimation() => Panel.SetActive(false);
    public void OpenCloseObjectAnimation() => Panel.SetActive(!Panel.activeSelf);
    public bool IsObjectOpened() => Panel.activeSelf;
}

public class P3D_Brush
{
    public Color Color;
}

public class P3D_ClickToPaint : MonoBehaviour
{
    public P3D_Brush Brush = new P3D_Brush();
}

public static class AndroidNativeFunctions
{
    /// <summary>The toasts shown, for the host to read.</summary>
    public static readonly List<string> toasts = new List<string>();

    public static void ShowToast(string message, bool longDuration)
    {
        toasts.Add(message);
        Console.WriteLine("Toast: " + message);
    }
}

public class ScrollRectNested : UnityEngine.UI.ScrollRect
{
    public UnityEngine.UI.ScrollRect parentScrollRect;
}
