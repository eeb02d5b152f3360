// Stands in for the Unity engine's UI (for running the game's scripts here): UnityEngine.UI's
// components and the text, vertex and rect helpers they use. Nothing is drawn: graphics hold
// their state, buttons answer pointer clicks, a scroll rect moves its content when dragged, and
// layout groups place their children when these or their own settings change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>A font's metrics; no glyphs are drawn here.</summary>
    public class Font : Object
    {
        internal static readonly Font builtin = new Font();

        public int fontSize = 14;
        public int lineHeight = 16;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    /// <summary>Lays a Text's string out in lines. There are no glyph widths here, so lines
    /// break only where the string has a line break.</summary>
    public class TextGenerator
    {
        readonly UI.Text owner;

        internal TextGenerator(UI.Text owner) { this.owner = owner; }

        public void GetLines(List<UILineInfo> lines)
        {
            lines.Clear();
            string text = owner.text ?? "";
            lines.Add(new UILineInfo { startCharIdx = 0 });
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '\n') lines.Add(new UILineInfo { startCharIdx = i + 1 });
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point falls on the rect's plane, in the rect's local space. A
        /// null camera is a screen overlay, whose world units are screen pixels.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2();
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            if (cam != null)
            {
                if (cam.orthographic)
                {
                    origin = cam.ScreenToWorldPoint(origin);
                    direction = cam.transform.forward;
                }
                else
                {
                    origin = cam.transform.position;
                    direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
                }
            }
            Vector3 normal = rect.forward;
            float along = Vector3.Dot(direction, normal);
            if (Math.Abs(along) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / along;
            if (cam != null && t < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + direction * t);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        // Marks the graphic for a redraw; nothing is drawn here.
        public void SetAllDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font = Font.builtin;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        TextGenerator generator;

        public TextGenerator cachedTextGenerator
        {
            get { return generator ?? (generator = new TextGenerator(this)); }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>Interactable itself and not turned off by an enabled CanvasGroup above it.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>How far the content is scrolled, 0 to 1 on each axis (0: its left or bottom
        /// edge at the view's).</summary>
        public Vector2 normalizedPosition
        {
            get
            {
                Rect view = ((RectTransform)transform).rect;
                Rect inner = content.rect;
                Vector3 at = content.localPosition;
                return new Vector2(Scrolled(view.x, inner.x + at.x, view.width, inner.width),
                    Scrolled(view.y, inner.y + at.y, view.height, inner.height));
            }
        }

        static float Scrolled(float viewMin, float contentMin, float viewSize, float contentSize)
        {
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    /// <summary>Places the active RectTransform children from the upper left corner, again after
    /// a child, a size or a setting changes (the engine redoes a layout when it is marked dirty).</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        string placed;

        void LateUpdate()
        {
            var rect = (RectTransform)transform;
            var children = new List<RectTransform>();
            var state = new StringBuilder(Settings());
            state.Append(rect.sizeDelta).Append(rect.pivot);
            foreach (Transform child in transform)
            {
                var rt = child as RectTransform;
                if (rt == null || !rt.gameObject.activeSelf) continue;
                children.Add(rt);
                state.Append(rt.GetInstanceID()).Append(rt.sizeDelta).Append(rt.pivot);
            }
            if (state.ToString() == placed) return;
            Place(rect.rect, children);
            placed = state.ToString();
        }

        protected abstract string Settings();

        protected abstract void Place(Rect area, List<RectTransform> children);

        // Puts a child's upper left corner at the given point of the parent's rect.
        protected static void PutCorner(RectTransform child, float left, float top)
        {
            child.anchoredPosition = new Vector2(left + child.sizeDelta.x * child.pivot.x, top - child.sizeDelta.y * (1f - child.pivot.y));
        }

        protected string PaddingText()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} ", padding.left, padding.right, padding.top, padding.bottom);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override string Settings() { return PaddingText() + spacing.ToString(CultureInfo.InvariantCulture); }

        protected override void Place(Rect area, List<RectTransform> children)
        {
            float x = area.x + padding.left;
            foreach (RectTransform child in children)
            {
                PutCorner(child, x, area.y + area.height - padding.top);
                x += child.sizeDelta.x + spacing;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;

        protected override string Settings() { return PaddingText() + cellSize + spacing; }

        // As many columns as fit the width, at least one; every child takes the cell size.
        protected override void Place(Rect area, List<RectTransform> children)
        {
            float stepX = cellSize.x + spacing.x, stepY = cellSize.y + spacing.y;
            int columns = stepX > 0f ? (int)Math.Floor((area.width - padding.left - padding.right + spacing.x + 0.001f) / stepX) : 1;
            columns = Math.Max(1, columns);
            for (int i = 0; i < children.Count; i++)
            {
                children[i].sizeDelta = cellSize;
                PutCorner(children[i], area.x + padding.left + (i % columns) * stepX, area.y + area.height - padding.top - (i / columns) * stepY);
            }
        }
    }

    /// <summary>The vertices of a graphic's mesh, for mesh effects.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(vertices);
        }

        public void Clear() { vertices.Clear(); }

        public void AddUIVertexTriangleStream(List<UIVertex> stream) { vertices.AddRange(stream); }
    }

    /// <summary>A mesh effect; no meshes are built here, so it is not called.</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
