// Stand-in for the engine (Unity), which is not rebuilt here: only the members that the plug-in,
// the example and the tests call, doing just enough for the plug-in's code to run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only null counts as false in this stub; in Unity, an object that has been destroyed also
        /// converts to false.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        // Every object made so far: the scene that the children lookups and Physics search.
        internal static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        // Attaches a new T and calls its Awake, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class =>
            GetComponent<T>() ?? all.Where(child => child.transform.parent == transform)
                .Select(child => child.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(found => found != null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent;
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Collider : Component { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b) =>
            MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public FilterMode filterMode;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            mainTexture = mat.mainTexture;
            color = mat.color;
        }
    }

    public class Font : Object
    {
        // The font's atlas.
        public Material material = new Material(new Shader()) { mainTexture = new Texture() };
    }

    public static class Resources
    {
        /// <summary>
        /// Each call makes a new object that carries only the path as its name, unlike Unity, which
        /// loads the built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public static class LayerMask
    {
        // The layers of the project, numbered in the order that they are first named.
        private static readonly List<string> layers = new List<string> { "Default" };

        /// <summary>
        /// A layer name that is not defined is added and numbered here, unlike Unity, where
        /// NameToLayer returns -1 for it.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, layerName) => mask | 1 << NameToLayer(layerName));
    }

    public static class Physics
    {
        /// <summary>
        /// Here an object is found when its transform position lies within the radius, whatever its
        /// collider's shape, unlike Unity, which tests the collider's bounds against the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            GameObject.all.Where(o => (layerMask & 1 << o.layer) != 0 && Vector3.Distance(o.transform.position, position) <= radius)
                .Select(o => o.GetComponent<Collider>()).Where(collider => collider != null).ToArray();
    }

    public enum TextAnchor { MiddleCenter }

    public enum VerticalWrapMode { Truncate, Overflow }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum FontStyle { Normal, Bold }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public Font font;
        public Material material;
        public Color color;
        public string text;
        public int resizeTextMaxSize;
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public bool alignByGeometry;
    }

    public class Image : MonoBehaviour
    {
        public static readonly Material defaultGraphicMaterial = new Material(new Shader());
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
