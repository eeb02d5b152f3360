// The host's input: the commands of standard input turned into what the engine would deliver
// (pointer clicks, typed text, a mouse drag across frames), and the "screen" listing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public class Host
    {
        readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>True while a drag is still being delivered over the coming frames.</summary>
        public bool Busy { get { return pending.Count > 0; } }

        /// <summary>One frame: the next part of a drag, if any, then the engine's frame.</summary>
        public void Step()
        {
            if (pending.Count > 0) pending.Dequeue()();
            Engine.Step();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "quit":
                    return false;
                case "screen":
                    Console.WriteLine(Screen());
                    break;
                case "click":
                    GameObject target = Find(rest);
                    if (target == null || !PointerInput.Click(target)) Console.WriteLine("nothing to click: " + rest);
                    break;
                case "type":
                    string[] nameText = rest.Split(new[] { ' ' }, 2);
                    GameObject field = Find(nameText[0]);
                    InputField input = field == null ? null : field.GetComponent<InputField>();
                    if (input == null) Console.WriteLine("no input field: " + nameText[0]);
                    else input.text = nameText.Length > 1 ? nameText[1] : "";
                    break;
                case "drag":
                    string[] ends = rest.Split(' ');
                    GameObject from = Find(ends[0]), to = ends.Length > 1 ? Find(ends[1]) : null;
                    if (from == null || to == null) Console.WriteLine("nothing to drag: " + rest);
                    else Drag(from, to);
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("commands: click NAME, type NAME TEXT, drag FROM TO, screen, quit");
                    break;
            }
            return true;
        }

        /// <summary>The active object of that name, the last one in the hierarchy when several
        /// share it (the one drawn on top).</summary>
        public static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (GameObject root in SceneRoots())
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    if (t.name == name) found = t.gameObject;
            return found;
        }

        static IEnumerable<GameObject> SceneRoots()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
        }

        /// <summary>The mouse pressed over one object, moved over frames and released over another.</summary>
        public void Drag(GameObject from, GameObject to)
        {
            Vector2 start = PointerInput.ScreenPoint(from), end = PointerInput.ScreenPoint(to);
            pending.Enqueue(() => PointerInput.Press(start, from));
            // The drag starts with a small move, as the engine starts one past a few pixels.
            Vector2 way = end - start;
            float length = way.magnitude;
            Vector2 nudge = length > 0f ? way * (Math.Min(10f, length) / length) : way;
            pending.Enqueue(() => PointerInput.Move(start + nudge, null));
            const int steps = 8;
            for (int i = 1; i <= steps; i++)
            {
                float t = i / (float)steps;
                pending.Enqueue(() => PointerInput.Move(start + nudge + (way - nudge) * t, t < 1f ? null : to));
            }
            pending.Enqueue(() => PointerInput.Release(to));
        }

        /// <summary>A faded-out group, or a UI object slid off the screen, is not seen.</summary>
        static bool Hidden(Transform t)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha == 0f) return true;
            if (!(t is RectTransform) || t.GetComponentInParent<Canvas>() == null) return false;
            // A canvas covers the screen in pixels, whatever camera draws it.
            Vector2 at = t.TransformPoint(((RectTransform)t).rect.center);
            return at.x < 0f || at.y < 0f || at.x > UnityEngine.Screen.width || at.y > UnityEngine.Screen.height;
        }

        /// <summary>The active objects and their texts, indented by depth.</summary>
        public static string Screen()
        {
            var lines = new List<string>();
            foreach (GameObject root in SceneRoots())
                List(root.transform, 0, lines);
            return string.Join(Environment.NewLine, lines);
        }

        static void List(Transform t, int depth, List<string> lines)
        {
            if (!t.gameObject.activeInHierarchy || Hidden(t)) return;
            string line = new string(' ', depth * 2) + t.name;
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) line += ": \"" + text.text.Replace("\n", "\\n") + "\"";
            InputField input = t.GetComponent<InputField>();
            if (input != null) line += " [" + input.text + "]";
            AudioSource sound = t.GetComponent<AudioSource>();
            if (sound != null && sound.clip != null) line += " (playing " + sound.clip.name + ")"; // clips are set as they play
            lines.Add(line);
            foreach (Transform child in t) List(child, depth + 1, lines);
        }
    }
}
