// Stand-in for UnityEngine.UI: the widgets keep their state; a graphic marked dirty is rebuilt at
// the end of the frame as a quad over its rect, passed through its object's mesh effects.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> vertices)
        {
            vertices.Clear();
            vertices.AddRange(stream);
        }

        public void Clear() => stream.Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> vertices) => stream.AddRange(vertices);
    }

    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        bool dirty = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; SetVerticesDirty(); }
        }

        /// <summary>The stand-in's own: the triangles of the last rebuild.</summary>
        public List<UIVertex> vertices { get; } = new List<UIVertex>();

        public void SetVerticesDirty() => dirty = true;

        internal void Rebuild()
        {
            if (!dirty) return;
            dirty = false;
            Rect r = transform is RectTransform rt ? rt.rect : new Rect();
            var corners = new[] { new Vector3(r.x, r.y), new Vector3(r.x, r.y + r.height), new Vector3(r.x + r.width, r.y + r.height), new Vector3(r.x + r.width, r.y) };
            var helper = new VertexHelper();
            var quad = new List<UIVertex>();
            foreach (int i in new[] { 0, 1, 2, 2, 3, 0 })
                quad.Add(new UIVertex { position = corners[i], color = color });
            helper.AddUIVertexTriangleStream(quad);
            foreach (BaseMeshEffect effect in gameObject.components.FindAll(c => c is BaseMeshEffect))
                effect.ModifyMesh(helper);
            helper.GetUIVertexStream(vertices);
        }
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public bool IsActive() => enabled && gameObject.activeInHierarchy;
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class TextGenerator
    {
        /// <summary>The stand-in's own setter: no font is laid out here, so the size is given.</summary>
        public int fontSizeUsedForBestFit { get; set; }
    }

    public class Text : Graphic
    {
        public string text;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] private bool m_IsOn = true;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A changed value calls onValueChanged; an unchanged one does not.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] private float m_Value;
        public float minValue;
        public float maxValue = 1f;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
