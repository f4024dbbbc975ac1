// Stand-in for the Unity engine (UnityEngine): GameObject, a named object in the scene holding
// a Transform and other components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;          // set on a root kept outside the scene
        bool _activeSelf = true;
        readonly Transform _transform;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.owner = this;
            components.Add(_transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        internal bool inScene { get { return !_transform.root.gameObject.prefab; } }

        internal void SetActiveRaw(bool value) { _activeSelf = value; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            PlayerLoop.RefreshTree(this);
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in PlayerLoop.objects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy && go.inScene) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentRaw(type);
            if (c is MonoBehaviour mb) PlayerLoop.Refresh(mb);
            return c;
        }

        /// <summary>Creates and attaches a component without any lifecycle call.</summary>
        internal Component AddComponentRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
            if (c is Animation anim) PlayerLoop.animations.Add(anim);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>This object whatever its state, then its active descendants, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in _transform.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Components on the active objects of this subtree; an inactive object hides its subtree.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            if (activeInHierarchy) Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            foreach (Component c in go.components) if (c is T t) list.Add(t);
            foreach (Transform child in go._transform.children)
                if (child.gameObject._activeSelf) Collect(child.gameObject, list);
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }

        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        void Send(string methodName, object value, bool hasValue)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                MethodInfo one = PlayerLoop.FindMethod(c.GetType(), methodName, 1);
                MethodInfo none = PlayerLoop.FindMethod(c.GetType(), methodName, 0);
                MethodInfo m = hasValue ? one ?? none : none ?? one;
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new object[] { hasValue ? value : null } : null;
                PlayerLoop.Call(mb, m, args);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
