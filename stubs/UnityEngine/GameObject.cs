// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour. A stand-in, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true, asset, kept, building;
        Transform tr;
        /// <summary>
        /// Any int is accepted here, while Unity's layer setter rejects values outside 0 to 31 with
        /// an error.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be assigned here, whereas Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false)
        {
            foreach (Type t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool building)
        {
            this.name = name;
            this.building = building;
            Component.constructing = this;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.gameObjects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => activeSelfRaw && (tr.p == null || tr.p.go.activeInHierarchy);
        internal bool IsScene
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = tr; t != null; t = t.p) if (t.go.building || t.go.asset) return false;
                return true;
            }
        }
        internal bool IsLive => activeInHierarchy && IsScene;

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            Engine.SyncTree(this);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return tr;
            Component c = AttachNew(t);
            Engine.Sync(c);
            return c;
        }
        internal Component AttachNew(Type t)
        {
            if (Engine.NeedsRect(t) && !(tr is RectTransform)) ReplaceTransform();
            Component.constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            c.go = this;
            components.Add(c);
            Engine.Register(c);
            return c;
        }
        void ReplaceTransform()
        {
            var nt = new RectTransform { go = this, lp = tr.lp, lr = tr.lr, ls = tr.ls, p = tr.p };
            if (tr.p != null) tr.p.children[tr.p.children.IndexOf(tr)] = nt;
            foreach (Transform c in tr.children) { c.p = nt; nt.children.Add(c); }
            tr.destroyed = true;
            components[0] = nt;
            tr = nt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list, bool first)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components) if (c is T t) { list.Add(t); if (first) return; }
            foreach (Transform ch in g.tr.children) { Collect(ch.go, inactive, list, first); if (first && list.Count > 0) return; }
        }
        /// <summary>
        /// This is internal in this stub, whereas Unity exposes GetComponentInParent publicly on
        /// GameObject and Component.
        /// </summary>
        internal T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.p) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        /// <summary>An active scene object of that name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.gameObjects) if (g.name == name && g.IsLive) return g;
            return null;
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        [NonSerialized] internal GameObject go;
        public Component() { go = constructing; }

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledRaw = true;
        public bool enabled
        {
            get => enabledRaw;
            set { if (enabledRaw == value) return; enabledRaw = value; Engine.Sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started, startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.Method(GetType(), methodName, null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }
    }
}
