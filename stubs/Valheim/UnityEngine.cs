// Stand-in for the parts of Unity's UnityEngine that Husbandry calls - not Unity, a plain small model of it:
// objects carrying components, positions, the frame clock, and whether two colliders ignore each other.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name) { this.name = name; }

        public Transform transform { get; } = new Transform();

        public T GetComponent<T>()
        {
            foreach (Component one in _components)
                if (one is T found) return found;
            return default(T);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component and, as Unity does, calls its Awake by name whatever its access.</summary>
        public Component AddComponent(Type type)
        {
            Component one = (Component)Activator.CreateInstance(type, true);
            one.gameObject = this;
            one.name = name;
            _components.Add(one);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(one, null);
            return one;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>A disabled behaviour gets no Update.</summary>
        public bool enabled { get; set; } = true;
    }

    public sealed class Transform
    {
        public Vector3 position { get; set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
        }
    }

    /// <summary>The frame clock: seconds since the process started, moved on by the world loop only.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
    }

    public class Collider : Component
    {
    }

    /// <summary>Which pairs of colliders pass through each other; any pair not set here collides.</summary>
    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> Ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) { Ignored.Add((a, b)); Ignored.Add((b, a)); }
            else { Ignored.Remove((a, b)); Ignored.Remove((b, a)); }
        }

        public static bool GetIgnoreCollision(Collider a, Collider b) => Ignored.Contains((a, b));
    }
}
