// Stand-in for the Unity engine (UnityEngine): the object model (Object with fake null, GameObject, Component, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objName = "";

        public string name
        {
            get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objName; }
            set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objName = value ?? ""; }
        }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an && bn) return true;
            if (an) return b.destroyed;
            if (bn) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other == null ? destroyed : (other is Object && this == (Object)other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static Object Instantiate(Object original) { return Assets.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Assets.Clone(original); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target is Component ? ((Component)target).go : target as GameObject;
            if (!g) return;
            while (g.transform.parentT != null) g = g.transform.parentT.go;
            g.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in Engine.Walk(false))
            {
                if (typeof(T) == typeof(GameObject)) return g as T;
                foreach (Component c in g.components) if (c is T && !c.destroyed) return (T)(Object)c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Transform tr;
        internal bool activeFlag = true, inScene, dontDestroy;
        internal string tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (scene) Engine.EnterScene(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        internal static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components) if (c is T && !c.destroyed) found.Add((T)(object)c);
            foreach (Transform child in g.tr.children) Collect(child.go, includeInactive, found);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added");
                return null;
            }
            if (componentType == typeof(Transform)) return tr;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour && inScene) Engine.UpdateState((MonoBehaviour)c);
            return c;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (bool rootsOnly in new[] { true, false })
            {
                if (!rootsOnly && name.StartsWith("/")) break;
                foreach (GameObject g in Engine.Walk(rootsOnly && parts.Length > 1))
                {
                    if (g.name != parts[0]) continue;
                    Transform t = g.tr;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.FindStep(parts[i], true);
                    if (t != null) return t.go;
                }
                if (parts.Length == 1) break;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInChildren<T>()
        {
            T[] all = go.GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    MethodInfo m = Engine.FindMethod(c.GetType(), methodName, true);
                    if (m == null) continue;
                    received = true;
                    Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour && go != null && go.inScene) Engine.UpdateState((MonoBehaviour)this);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public Vector3 position
        {
            // World position here is just the parent's world position plus localPosition, so
            // parent rotation and scale are ignored, unlike Unity, which transforms the local
            // position by the parent's rotation and scale; the setter below is the same
            // subtraction in reverse.
            get { return parentT == null ? localPosition : Vector3.Sum(parentT.position, localPosition, 1); }
            set { localPosition = parentT == null ? value : Vector3.Sum(value, parentT.position, -1); }
        }

        public Vector3 eulerAngles
        {
            // Euler angles here are added component by component along the parent chain, unlike
            // Unity, which composes the rotations as quaternions, so any nested rotation other
            // than about a single shared axis gives different angles than in Unity.
            get { return parentT == null ? localEulerAngles : Vector3.Sum(parentT.eulerAngles, localEulerAngles, 1); }
            set { localEulerAngles = parentT == null ? value : Vector3.Sum(value, parentT.eulerAngles, -1); }
        }

        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (value == parentT) return;
                for (Transform t = value; t != null; t = t.parentT) if (t == this) return;
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null) value.children.Add(this);
                if (go.inScene) Engine.Refresh(go);
            }
        }

        internal Transform FindStep(string childName, bool activeOnly)
        {
            foreach (Transform c in children) if (c.go.name == childName && (!activeOnly || c.go.activeFlag)) return c;
            return null;
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.FindStep(part, false);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
