// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour, the bases
// of everything attached to a GameObject, with coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        /// <summary>Copies the engine's own state from the original (used by Instantiate).</summary>
        internal virtual void CopyFrom(Component original, Dictionary<object, object> map) { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.Refresh(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || !gameObject.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void Invoke(string methodName, float time)
        {
            if (PlayerLoop.FindMethod(GetType(), methodName, 0) == null)
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            else
                PlayerLoop.invokes.Add(new PlayerLoop.Timer { owner = this, method = methodName, due = Time.time + time });
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A started coroutine; the player loop resumes it once what it waits for is over.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object wait;
        float resumeAt;
        int steppedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool ready
        {
            get
            {
                if (Time.frameCount <= steppedFrame) return false;
                if (wait is WaitForSeconds) return Time.time >= resumeAt;
                if (wait is WWW www) return www.isDone;
                if (wait is Coroutine co) return co.done;
                return true;
            }
        }

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            bool more = false;
            PlayerLoop.Call(() => more = routine.MoveNext());
            if (!more) { done = true; return; }
            wait = routine.Current;
            if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
        }
    }
}
