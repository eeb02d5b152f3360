// Stands in for the Unity engine's art, rendering, animation and 2D physics types (for running the
// game's scripts here). Nothing is drawn: sprites, materials, renderers, canvases, particles and
// animators hold their state; cameras project with plain perspective or orthographic math over
// Screen's size; 2D colliders are boxes that Physics2D tests points against.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Cubemap : Texture { }

    public class Mesh : Object { }

    public class Material : Object
    {
        public void SetFloat(string name, float value) { }

        public void SetTexture(string name, Texture value) { }
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color fogColor;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public sealed class CanvasRenderer : Component
    {
        Mesh mesh;
        Material[] materials = new Material[0];

        public int materialCount
        {
            get { return materials.Length; }
            set { Array.Resize(ref materials, value); }
        }

        public void SetMesh(Mesh mesh) { this.mesh = mesh; }

        public void SetMaterial(Material material, int index) { materials[index] = material; }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        /// <summary>The first active camera tagged MainCamera, else the first active camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                foreach (Camera c in cameras)
                    if (c.tag == "MainCamera") return c;
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height at the given distance in front of the camera.
        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>Screen pixels (z: distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight(position.z);
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * halfH * aspect,
                (position.y / Screen.height * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels, z being its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z);
            if (halfH == 0f) halfH = 1e-6f;
            return new Vector3((local.x / (halfH * aspect) + 1f) / 2f * Screen.width,
                (local.y / halfH + 1f) / 2f * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    /// <summary>A canvas without worldCamera is a screen overlay: its world units are screen pixels.</summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100f;

        /// <summary>The outermost canvas this one lies in (itself when it has none above).</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.gameObject.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;

        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;

        public int fullPathHash { get { return hash; } }
        public float normalizedTime { get { return time; } }

        public bool IsName(string name) { return hash != 0 && Animator.StringToHash(name) == hash; }
    }

    /// <summary>No controller asset runs here: the animator holds the parameters the scripts set
    /// (a trigger stays set) and the state they last cross-faded to.</summary>
    public sealed class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, AnimatorControllerParameter> parameterList = new Dictionary<int, AnimatorControllerParameter>();
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        AnimatorStateInfo state;

        /// <summary>CRC-32 of the name, as the engine hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = (int)~crc;
            names[hash] = name;
            return hash;
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return new List<AnimatorControllerParameter>(parameterList.Values).ToArray(); }
        }

        void Set(int id, AnimatorControllerParameterType type, object value)
        {
            if (!parameterList.ContainsKey(id))
            {
                string name;
                names.TryGetValue(id, out name);
                parameterList[id] = new AnimatorControllerParameter { name = name, type = type };
            }
            values[id] = value;
        }

        T Get<T>(string name)
        {
            object value;
            return values.TryGetValue(StringToHash(name), out value) && value is T ? (T)value : default(T);
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), AnimatorControllerParameterType.Bool, value); }
        public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
        public void SetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, true); }

        public bool GetBool(string name) { return Get<bool>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public int GetInteger(string name) { return Get<int>(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            state = new AnimatorStateInfo { hash = stateHashName, time = normalizedTimeOffset };
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        // The box in world x and y (rotation aside).
        internal bool Contains(Vector2 point)
        {
            Vector3 centre = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            return Math.Abs(point.x - centre.x) <= Math.Abs(size.x * scale.x) / 2f
                && Math.Abs(point.y - centre.y) <= Math.Abs(size.y * scale.y) / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        /// <summary>The 2D collider the ray from the point meets. When the host has put an object
        /// under the pointer (Input.objectUnderPointer), that object's or its nearest parent's
        /// enabled collider is met; otherwise the nearest box (smallest z) holding the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D { point = origin };
            GameObject over = Input.objectUnderPointer;
            if (over != null)
            {
                for (Transform t = over.activeInHierarchy ? over.transform : null; t != null && hit.collider == null; t = t.parent)
                    foreach (Collider2D c in t.gameObject.GetComponents<Collider2D>())
                        if (c.enabled) { hit.collider = c; break; }
                return hit;
            }
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
                if (box.Contains(origin) && (hit.collider == null || box.transform.position.z < hit.collider.transform.position.z))
                    hit.collider = box;
            return hit;
        }
    }
}
