// Stand-in for UnityEngine, which no registry serves: a plain in-memory scene of game objects and
// components. Nothing is rendered or simulated; shapes, masses and colours are only stored.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        private static int _lastId;
        private readonly int _id = ++_lastId;

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;

        public static T FindObjectOfType<T>() where T : Object
            => GameObject.Scene.SelectMany(go => go.Components).OfType<T>().FirstOrDefault();

        // A game object leaves the scene and its parent, with its children; a component leaves its object.
        public static void Destroy(Object obj)
        {
            // Removal happens at once here, while Unity's Destroy waits until the end of the
            // current frame.
            if (obj is Component component)
            {
                component.gameObject.Components.Remove(component);
                return;
            }
            if (obj is not GameObject go) return; // an asset such as a material
            foreach (var t in go.transform.GetComponentsInChildren<Transform>(true)) GameObject.Scene.Remove(t.gameObject);
            go.transform.SetParent(null, false);
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);
    }

    public class GameObject : Object
    {
        // Every live game object; the host empties it to load a level.
        public static readonly List<GameObject> Scene = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.Add(this);
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<CapsuleCollider>();
            go.AddComponent<Renderer>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cube }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }

        public Il2CppArrayBase<T> GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var found = new Il2CppArrayBase<T>(gameObject.Components.OfType<T>());
            foreach (var child in transform.Children) found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
            return found;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition, localScale;
        public Quaternion localRotation;
        /// <summary>
        /// Parent rotation and scale are ignored here, unlike Unity, which applies them to the
        /// world position.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;
        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        // Keeps the local values, as worldPositionStays false does.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }
    }

    public class MonoBehaviour : Component { }

    public class Rigidbody : Component { public float mass; }

    public class Renderer : Component { public Material material { get; } = new Material(); }

    public class Material : Object { public Color color; }

    public class Collider : Component { }

    public class BoxCollider : Collider { public Vector3 center, size; }

    public class SphereCollider : Collider { public Vector3 center; public float radius; }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius, height;
        public int direction;
    }

    public class MeshCollider : Collider { }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
            => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    // Only keeps the Euler angles it was made from.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);

        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Physics
    {
        // The live colliders whose object lies within radius of position.
        public static Il2CppArrayBase<Collider> OverlapSphere(Vector3 position, float radius)
            => new Il2CppArrayBase<Collider>(GameObject.Scene.SelectMany(go => go.Components).OfType<Collider>()
                .Where(col => Vector3.Distance(col.transform.position, position) <= radius));
    }

    public enum KeyCode { F6, F7, F8, F9, F10, F11 }

    public static class Input
    {
        // The keys that the host says went down this frame.
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }
}
