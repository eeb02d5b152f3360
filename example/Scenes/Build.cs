// What a scene file would hold, made in code: helpers for the scene builders.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        /// <summary>A plain object under a parent (null: a root of the scene being loaded).</summary>
        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI object (with a RectTransform) under a parent.</summary>
        public static GameObject UI(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI object holding a component whose fields are set before it wakes, as a
        /// scene's serialized values are.</summary>
        public static T UI<T>(string name, Transform parent, Action<T> set = null) where T : Component
        {
            return Add(UI(name, parent), set);
        }

        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (set != null) set(c);
            return c;
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            return UI<Text>(name, parent, t => t.text = text);
        }

        /// <summary>A button with a text child.</summary>
        public static Button Button(string name, Transform parent, string label = null)
        {
            Button b = UI<Button>(name, parent);
            Add<Image>(b.gameObject);
            if (label != null) Label(name + " Label", b.transform, label);
            return b;
        }

        public static InputField Input(string name, Transform parent)
        {
            InputField field = UI<InputField>(name, parent);
            Label(name + " Text", field.transform);
            return field;
        }

        /// <summary>A panel that fades in and out (DisappearingUIElement with its CanvasGroup),
        /// hidden at the start unless shown.</summary>
        public static DisappearingUIElement Panel(string name, Transform parent, bool shown = false)
        {
            GameObject go = UI(name, parent);
            CanvasGroup group = Add<CanvasGroup>(go);
            group.alpha = shown ? 1f : 0f;
            DisappearingUIElement panel = Add<DisappearingUIElement>(go);
            go.SetActive(shown);
            return panel;
        }

        /// <summary>A screen-space canvas covering the screen.</summary>
        public static Canvas Canvas(string name, Transform parent = null)
        {
            GameObject go = UI(name, parent);
            var rect = (RectTransform)go.transform;
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            return Add<Canvas>(go);
        }
    }
}
