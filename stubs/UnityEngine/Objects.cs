// Stand-in for Unity's engine API: objects, components, transforms, scripts and their attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once, unlike Unity, which defers Destroy until the end of the current frame.
        /// Here the object already compares equal to null on the very next line.
        /// </summary>
        public static void Destroy(Object o) => DestroyImmediate(o);

        public static void DestroyImmediate(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyImmediate(child.gameObject);
                go.transform.SetParent(null);
                foreach (var c in go.components.ToArray()) DestroyImmediate(c);
                Engine.objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken) m.Call("OnDestroy");
                c.gameObject.components.Remove(c);
                Engine.scripts.Remove(c as MonoBehaviour);
            }
            o.destroyed = true;
        }

        /// <summary>
        /// Copies only the components of the original's own GameObject, as shallow member-wise
        /// clones, and no child objects, whereas Unity's Instantiate copies the whole hierarchy.
        /// Fields holding references stay shared between original and clone, apart from the
        /// particle list.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Component
        {
            var from = original.gameObject;
            var clone = new GameObject(from.name + "(Clone)");
            clone.transform.SetParent(parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            T result = null;
            foreach (var c in from.components.Skip(1))
            {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is ParticleSystem ps) ps.particles = new List<ParticleSystem.Particle>();
                clone.Attach(copy);
                if (c == original) result = (T)copy;
            }
            return result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Only records the flag and runs Awake on this object's scripts not yet awoken. Unity also
        /// calls OnEnable when activating and OnDisable when deactivating, which this stub never
        /// does.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) foreach (var m in components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToArray()) m.Awake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types.Where(t => !t.IsAbstract && GetComponent(t) == null)) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is RectTransform rect)
            {
                var old = transform;
                rect.localPosition = old.localPosition;
                rect.localRotation = old.localRotation;
                rect.parentTransform = old.parentTransform;
                old.parentTransform?.children.Remove(old);
                old.parentTransform?.children.Add(rect);
                foreach (var child in old.children) child.parentTransform = rect;
                rect.children.AddRange(old.children);
                components[0] = rect;
                return rect;
            }
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                Engine.scripts.Add(m);
                if (activeInHierarchy) m.Awake();
            }
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value;
        }

        public void SetParent(Transform p)
        {
            var pos = position;
            var rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle, Space relativeTo) =>
            rotation = relativeTo == Space.World ? Quaternion.AngleAxis(angle, axis) * rotation : rotation * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta, offsetMin, offsetMax;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here. In Unity, changing enabled on a script calls its OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Awake()
        {
            awoken = true;
            Call("Awake");
        }

        internal void Call(string method)
        {
            try { Find(method)?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        MethodInfo Find(string method)
        {
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float since;
        internal int sinceFrame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] types) => this.types = types;
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
