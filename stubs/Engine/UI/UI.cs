// Stand-in for the Unity engine's UI API: events, event system and UI controls (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        internal static EventSystem active;

        /// <summary>Created on first use when the scene has none (a Unity scene with UI always holds one).</summary>
        public static EventSystem current
        {
            get => active ? active : active = new GameObject("EventSystem").AddComponent<EventSystem>();
            set => active = value;
        }
        protected void OnEnable() { if (!active) active = this; }

        /// <summary>True in the frame after a UI click (see <see cref="Click"/>); a tap on the scene is never over UI.</summary>
        public bool IsPointerOverGameObject() => Input.overUI;
        public bool IsPointerOverGameObject(int pointerId) => Input.overUI;

        /// <summary>Not Unity API: whether a click on the control would reach it (active, enabled, interactable, no parent group blocking).</summary>
        public static bool CanClick(Selectable s)
        {
            if (!s || !s.IsActive() || !s.IsInteractable()) return false;
            for (var t = s.transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null) continue;
                if (!g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        /// <summary>
        /// Not Unity API: clicks the Button, Toggle or Slider (its other end) on target if it can be clicked; mouse button 0 then reads as down
        /// (over UI) in the next frame. Listener exceptions are logged, as Unity's event system does.
        /// </summary>
        public static bool Click(GameObject target)
        {
            var s = target ? target.GetComponent<Selectable>() : null;
            if (!CanClick(s)) return false;
            Input.SimulateUIPress();
            try
            {
                if (s is Button b) b.onClick.Invoke();
                else if (s is Toggle t) t.isOn = !t.isOn;
                else if (s is Slider sl) sl.value = sl.value > sl.minValue ? sl.minValue : sl.maxValue;
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly Material defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [NonSerialized] Coroutine fade;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual void SetNativeSize() { }

        /// <summary>Tweens the CanvasRenderer alpha; set at once when inactive or duration is 0.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            if (cr == null) return;
            if (fade != null) StopCoroutine(fade);
            if (duration <= 0f || !gameObject.activeInHierarchy) { cr.SetAlpha(alpha); return; }
            fade = StartCoroutine(Fade(cr, cr.GetAlpha(), alpha, duration, ignoreTimeScale));
        }
        IEnumerator Fade(CanvasRenderer cr, float from, float to, float duration, bool unscaled)
        {
            for (float t = 0f; t < duration;)
            {
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite;
        public Type type;
        public int fillOrigin;
        public bool fillClockwise = true, preserveAspect;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Uses the sprite's pixel size directly; Unity divides it by the sprite's pixels per unit
        /// over the canvas's reference pixels per unit, which gives the same size only when the two
        /// are equal, as with both at their default of 100.
        /// </summary>
        public override void SetNativeSize()
        {
            var s = sprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = s.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable and every parent CanvasGroup (up to one ignoring its parents) interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }
        /// <summary>Raises onValueChanged only on a change; in an active group that forbids all-off, switching the last one off is refused.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // Only this toggle's own activity is checked; Unity also requires the group to be
                // active and enabled before it forces the toggle on and notifies the group.
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            var old = m_Group;
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (setMember) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
                if (newGroup != old && m_IsOn) newGroup.NotifyToggleOn(this);
            }
        }
        protected void OnEnable() => SetGroup(m_Group, false);
        protected void OnDisable() => SetGroup(null, false);
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
        /// <summary>
        /// Turns off every other registered toggle without checking that the given toggle belongs
        /// to the group; Unity throws an ArgumentException when it does not.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle) { foreach (var t in toggles.ToList()) if (t != toggle) t.isOn = false; }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
    }

    /// <summary>Set minValue/maxValue before value in prefabs: value is clamped to the range.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }
        void Set(float input)
        {
            var v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>Normalized positions follow Unity's rule: (view min - content min) / (content size - view size), per axis.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content, viewport;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        RectTransform View => viewport != null ? viewport : (RectTransform)transform;
        float Axis(Vector3 v, int axis) => axis == 0 ? v.x : v.y;
        void Measure(int axis, out float viewMin, out float contentMin, out float hidden)
        {
            var view = View; var vr = view.rect; var cr = content.rect;
            viewMin = Axis(vr.min, axis);
            contentMin = Axis(view.InverseTransformPoint(content.TransformPoint(cr.min)), axis);
            var contentMax = Axis(view.InverseTransformPoint(content.TransformPoint(cr.max)), axis);
            hidden = contentMax - contentMin - Axis(vr.size, axis);
        }
        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Measure(axis, out var viewMin, out var contentMin, out var hidden);
            if (hidden <= 0f) return viewMin > contentMin + 0.001f ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }
        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Measure(axis, out var viewMin, out var contentMin, out var hidden);
            var delta = viewMin - value * hidden - contentMin;
            if (Math.Abs(delta) < 0.01f) return;
            var ap = content.anchoredPosition;
            if (axis == 0) ap.x += delta; else ap.y += delta;
            content.anchoredPosition = ap;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            // Only stores the text: no onValueChanged event is raised and no validation or
            // character limit is applied, as Unity's setter does.
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        /// <summary>
        /// Holds the mode only; no aspect ratio is kept and the RectTransform is never resized, as
        /// Unity's fitter does.
        /// </summary>
        public AspectMode aspectMode;
    }
}
