// Stands in for the Unity engine's Resources, TextAsset and ScriptableObject so that the game's
// scripts run here without Unity. Assets are what the host registers (prefabs built in code) and
// the text files that the game's assembly embeds under "Resources/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host's part: makes an object an asset under a Resources path. A GameObject
        /// leaves the scenes and becomes a prefab: never awoken, found or destroyed by a load.</summary>
        public static void Register(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go != null) GameObject.MakeAsset(go);
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                var go = asset as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string name = "Resources/" + path;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                string found = a.GetManifestResourceNames().FirstOrDefault(n => n == name || Path.ChangeExtension(n, null) == name);
                if (found == null) continue;
                using (var reader = new StreamReader(a.GetManifestResourceStream(found)))
                    return new TextAsset(reader.ReadToEnd()) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
