// Stand-in for the Unity engine: only the UnityEngine members that the game's scripts call, so
// that they build and run outside Unity. It renders nothing; the console player in Player.cs
// drives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the keys the game and the console player use, numbered in order from zero, unlike
    /// Unity's KeyCode, whose members carry fixed codes such as 97 for A.
    /// </summary>
    public enum KeyCode
    {
        None, A, C, D, L, M, O, P, R, S, U, V, Y, Z,
        Space, Return, Tab, Backspace, Home, End,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        LeftAlt, RightAlt, AltGr, LeftControl, RightControl,
    }

    public class Component
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject
    {
        private static Dictionary<string, GameObject> s_objects = new Dictionary<string, GameObject>();
        public string name;
        public List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            s_objects[name] = this;
        }

        public static GameObject Find(string name)
        {
            GameObject found;
            return s_objects.TryGetValue(name, out found) ? found : null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
            {
                if (c is T)
                {
                    return (T)c;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Keys of the current frame; the player (or a test) sets them with setFrame before Update.
    /// A key given to setFrame is both held and pressed down in that frame.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        public static string inputString = string.Empty;

        public static bool anyKeyDown
        {
            get { return s_keys.Count != 0 || inputString.Length != 0; }
        }

        public static void setFrame(string text, params KeyCode[] keys)
        {
            inputString = text;
            s_keys = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        /// <summary>
        /// Gives the same as GetKey, so a key kept in the set over two frames reads as pressed in
        /// both, while Unity reports it only in the frame it went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Contains(key);
        }
    }

    public static class Time
    {
        /// <summary>
        /// A writable field set by the player and the tests, unlike Unity, where deltaTime is a
        /// read-only property the engine updates.
        /// </summary>
        public static float deltaTime = 0.0f;
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static int Range(int min, int max)
        {
            return s_random.Next(min, max);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// Has no alpha, unlike Unity's Color, whose three-argument constructor sets alpha to 1.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float height;
    }

    public class RectTransform
    {
        public Rect rect;
    }

    public class Mesh
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Shader
    {
        private static List<string> s_properties = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!s_properties.Contains(name))
            {
                s_properties.Add(name);
            }
            return s_properties.IndexOf(name);
        }
    }

    public class Material
    {
        public Shader shader;
        public Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

        public void SetColor(int id, Color color)
        {
            m_colors[id] = color;
        }
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }
}
