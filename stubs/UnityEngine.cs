// Stand-in for the Unity engine (UnityEngine), not a rebuild of it: the scene graph, the behaviours'
// messages, Invoke and coroutines, plain physics and the frame loop, only as far as src/ calls them.
// A host (the example) registers the scenes, loads one and runs the frames through Engine.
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

        public virtual string name { get; set; }

        /// <summary>Copies the object's hierarchy at the root of the scene, as Unity does for a prefab.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject original works in this stub: a component original throws an
            // invalid cast here, while Unity clones the component's whole object and returns the
            // copied component.
            var source = (GameObject)(Object)original;
            var clone = source.Clone();
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            Engine.Roots.Add(clone);
            Engine.Awaken(clone);
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj, float t = 0) => Engine.Destroys.Add((obj, Time.time + t));

        /// <summary>Every component of type T on an object that is active in the scene.</summary>
        public static T[] FindObjectsOfType<T>() => Engine.Live().SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool atRoot)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (atRoot) Engine.Roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Finds an active object by its name, or by a path of names ending in it.</summary>
        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            return Engine.Live().FirstOrDefault(g =>
            {
                var t = g.transform;
                for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                {
                    if (t == null || t.gameObject.name != path[i]) return false;
                }
                return true;
            });
        }

        /// <summary>
        /// This stub sends no OnEnable or OnDisable message, unlike Unity, which sends them when an
        /// object is activated or deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Awaken(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        /// <summary>Calls the method of that name on every behaviour of this object, as Unity's messages do.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method name that no behaviour has does nothing here, while Unity's SendMessage, by
            // default, logs an error that there is no receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray()) behaviour.Send(methodName, value);
        }

        internal GameObject Clone()
        {
            var clone = new GameObject(name, false) { activeSelf = activeSelf, tag = tag, layer = layer };
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localEulerAngles = transform.localEulerAngles;
            clone.transform.localScale = transform.localScale;
            // Component fields are copied shallowly, so a field that points into the source
            // hierarchy still points at the original object; Unity's Instantiate points such
            // fields at the matching copies.
            foreach (var component in components.Skip(1)) clone.components.Add(component.CloneFor(clone));
            foreach (var child in transform.children)
            {
                var copy = child.gameObject.Clone();
                copy.transform.parent = clone.transform;
                clone.transform.children.Add(copy.transform);
            }
            return clone;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (var child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal virtual Component CloneFor(GameObject owner)
        {
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    /// <summary>Positions add up the parents' positions and scales; Euler angles are stored only.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 offset = value - parent.position, scale = parent.lossyScale;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 eulerAngles
        {
            get => parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = parent == null ? value : value - parent.eulerAngles;
        }

        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a child by name or path, inactive ones included.</summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var name in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.gameObject.name == name);
                if (found == null) return null;
            }
            return found;
        }

        /// <summary>Moves this under a new parent, keeping its world position.</summary>
        public void SetParent(Transform newParent)
        {
            var keep = position;
            Detach();
            parent = newParent;
            if (parent == null) Engine.Roots.Add(gameObject);
            else parent.children.Add(this);
            position = keep;
        }

        public void Translate(Vector3 translation) => position += translation;

        /// <summary>Takes this out of its parent's children, or out of the scene's roots.</summary>
        internal void Detach()
        {
            if (parent == null) Engine.Roots.Remove(gameObject);
            else parent.children.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal bool awoken, started;

        internal override Component CloneFor(GameObject owner)
        {
            var clone = (MonoBehaviour)base.CloneFor(owner);
            clone.awoken = clone.started = false;
            return clone;
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Timers.Add(new Engine.Timer { Owner = this, Method = methodName, At = Time.time + time, Repeat = repeatRate });

        public void CancelInvoke(string methodName) => Engine.Timers.RemoveAll(t => t.Owner == this && t.Method == methodName);

        /// <summary>Runs the routine up to its first yield, then on from the frame loop.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Timer { Owner = this, Routine = routine });

        public static void print(object message) => Debug.Log(message);

        /// <summary>Calls a method by name, private ones included; an exception is logged, as Unity does.</summary>
        internal void Send(string method, params object[] args)
        {
            var key = (GetType(), method, args.Length);
            if (!Methods.TryGetValue(key, out var info))
            {
                Methods[key] = info = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            }
            try
            {
                info?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log($"{e.InnerException.GetType().Name} in {GetType().Name}.{method}: {e.InnerException.Message}");
            }
        }
    }

    /// <summary>The player loop. The host registers scene builders, loads a scene and runs frames.</summary>
    public static class Engine
    {
        internal class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public IEnumerator Routine;
            public float At, Repeat;
        }

        static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Timer> Timers = new List<Timer>();
        internal static readonly List<(Object, float)> Destroys = new List<(Object, float)>();
        static bool loading;
        static int pendingScene = -1;

        public static void Register(int index, Action build) => Scenes[index] = build;

        /// <summary>Replaces the scene now: the old objects go, the builder runs, then Awake on every active behaviour.</summary>
        public static void Load(int index)
        {
            foreach (var root in Roots) root.MarkDestroyed();
            Roots.Clear();
            Timers.Clear();
            Destroys.Clear();
            pendingScene = -1;
            loading = true;
            Scenes[index]();
            loading = false;
            foreach (var root in Roots.ToArray()) Awaken(root);
        }

        internal static void RequestLoad(int index) => pendingScene = index;

        /// <summary>One frame: Start, physics, Update, timers and coroutines, tweens, LateUpdate, destroys, a requested load.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            Call("Start", b => !b.started && (b.started = true));
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Step();
            Call("Update", b => b.started);
            foreach (var timer in Timers.Where(t => t.At <= Time.time + 1e-4f).OrderBy(t => t.At).ToArray())
            {
                // Only destroyed owners drop their timers here: an Invoke or coroutine of an
                // inactive object still runs, while Unity stops coroutines when their object is
                // deactivated.
                if (!Timers.Remove(timer) || timer.Owner.gameObject.destroyed) continue;
                if (timer.Routine != null)
                {
                    Resume(timer);
                    continue;
                }
                if (timer.Repeat >= 0)
                {
                    timer.At += timer.Repeat;
                    Timers.Add(timer);
                }
                timer.Owner.Send(timer.Method);
            }
            DG.Tweening.Tween.UpdateAll();
            Call("LateUpdate", b => b.started);
            foreach (var due in Destroys.Where(d => d.Item2 <= Time.time + 1e-4f).ToArray())
            {
                Destroys.Remove(due);
                // Destroying a component has no effect in this stub, unlike Unity, which removes
                // the component.
                if (due.Item1 is GameObject g)
                {
                    g.MarkDestroyed();
                    g.transform.Detach();
                }
            }
            Input.EndFrame();
            if (pendingScene >= 0) Load(pendingScene);
        }

        static void Call(string message, Func<MonoBehaviour, bool> when)
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (b.enabled && b.gameObject.activeInHierarchy && when(b)) b.Send(message);
            }
        }

        /// <summary>Awake on every active behaviour under g that has not had it; held back while a scene is built.</summary>
        internal static void Awaken(GameObject g)
        {
            if (loading || !g.activeInHierarchy) return;
            foreach (var b in Live(g).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    b.Send("Awake");
                }
            }
        }

        internal static void Resume(Timer timer)
        {
            if (!timer.Routine.MoveNext()) return;
            // In this stub, any yielded value other than WaitForSeconds waits one frame, a yielded
            // nested routine included, and that nested routine is never run.
            timer.At = Time.time + (timer.Routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime);
            Timers.Add(timer);
        }

        /// <summary>The active objects of the scene, or of one object's hierarchy.</summary>
        internal static IEnumerable<GameObject> Live(GameObject from = null)
        {
            var found = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (!g.activeSelf) return;
                found.Add(g);
                foreach (var child in g.transform.children) Walk(child.gameObject);
            }
            foreach (var root in from == null ? Roots.ToArray() : new[] { from }) Walk(root);
            return found;
        }
    }
}
