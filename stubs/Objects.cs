// Stand-in for the Unity engine, written for this project from its callers; not the engine.
// Objects, their hierarchy and messages, and the frame loop that a host runs them with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// For a component this is its own field, null unless set; in Unity a component's name is
        /// its GameObject's name.
        /// </summary>
        public string name;
        internal bool destroyed;

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        private static bool Alive(Object o) => (object)o != null && !o.destroyed;

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object o) => FrameLoop.doomed.Add(o);

        /// <summary>
        /// Clones the original's GameObject with its children and components; their public and
        /// [SerializeField] fields are copied, and references into the cloned hierarchy point at the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Component
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // The clone keeps the original's name unchanged, whereas Unity gives an instantiated
            // object a (Clone) suffix.
            GameObject copy = original.gameObject.Clone(map);
            foreach (var pair in map)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return (T)map[original];
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields are copied whatever their type, even when marked
                    // NonSerialized, and only arrays are copied element by element, so a List or
                    // other object is shared with the original; Unity skips such fields and copies
                    // a serialized list.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            return value != null && map.TryGetValue(value, out object clone) ? clone : value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A RectTransform among the types replaces the Transform; the others are added.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            FrameLoop.objects.Add(this);
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (activeInHierarchy && c is MonoBehaviour b)
            {
                b.Enable();
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was)
            {
                Wake();
            }
            else if (!activeInHierarchy)
            {
                // Deactivation only drops coroutines; no OnDisable is sent, unlike Unity, which
                // sends it to each enabled behaviour.
                Each(transform, b => b.StopCoroutines());
            }
        }

        private Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        /// <summary>Awake (the first time) and OnEnable for each behaviour active in the hierarchy below.</summary>
        internal void Wake()
        {
            if (activeInHierarchy)
            {
                Each(transform, b => b.Enable(), onlyActive: true);
            }
        }

        private static void Each(Transform t, Action<MonoBehaviour> act, bool onlyActive = false)
        {
            if (onlyActive && !t.gameObject.activeSelf)
            {
                return;
            }
            foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                act(b);
            }
            foreach (Transform child in t)
            {
                Each(child, act, onlyActive);
            }
        }

        internal GameObject Clone(Dictionary<object, object> map)
        {
            var copy = new GameObject(name, transform.GetType()) { activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components.Where(c => c != transform))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    /// <summary>
    /// No enabled flag, unlike Unity's Behaviour, so a behaviour is switched off only through its
    /// GameObject.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awoken;
        internal bool started;
        private readonly List<(float at, string method)> invokes = new List<(float, string)>();
        private readonly List<(float at, IEnumerator routine)> routines = new List<(float, IEnumerator)>();

        public void Invoke(string methodName, float time) => invokes.Add((Time.time + time, methodName));
        public void CancelInvoke() => invokes.Clear();

        /// <summary>Runs to the first yield now, then on from the frame the yield asks for.</summary>
        public void StartCoroutine(IEnumerator routine) => Resume(routine);

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void StopCoroutines() => routines.Clear();

        internal void RunInvokes()
        {
            for (int i = 0; i < invokes.Count; i++)
            {
                if (FrameLoop.Due(invokes[i].at))
                {
                    string method = invokes[i].method;
                    invokes.RemoveAt(i);
                    Send(method);
                    i = -1;
                }
            }
        }

        internal void RunCoroutines()
        {
            foreach (var r in routines.ToList())
            {
                if (FrameLoop.Due(r.at) && routines.Remove(r))
                {
                    Resume(r.routine);
                }
            }
        }

        private void Resume(IEnumerator routine)
        {
            bool more = FrameLoop.Guard(() => routine.MoveNext());
            // On an inactive object the routine still runs to its first yield and is then dropped;
            // Unity refuses to start it and logs an error.
            if (more && !destroyed && gameObject.activeInHierarchy)
            {
                // Any yielded value but WaitForSeconds, including another IEnumerator, waits one
                // Step, whereas Unity waits for a nested coroutine to finish.
                routines.Add((Time.time + (routine.Current is WaitForSeconds w ? w.seconds : FrameLoop.Step), routine));
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message by name, whatever its access, if this behaviour has it.</summary>
        internal void Send(string name)
        {
            if (!messages.TryGetValue((GetType(), name), out MethodInfo m))
            {
                // A message that returns IEnumerator, such as a coroutine Start, is called but its
                // enumerator is never stepped, so its body does not run; Unity runs it as a
                // coroutine.
                messages[(GetType(), name)] = m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            if (m != null)
            {
                FrameLoop.Guard(() => m.Invoke(this, null));
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        /// <summary>World values through the parents' positions and rotations (scale is not applied).</summary>
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>Centred on the pivot.</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>
    /// The stand-in's own frame loop (not an engine name): the host builds a scene, then steps it.
    /// Each frame: physics, Start, Update, due Invokes, due coroutines, then the Destroys.
    /// </summary>
    public static class FrameLoop
    {
        public const float Step = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        private static int frame;

        /// <summary>Drops every object of the last scene and sets the clock back to 0.</summary>
        public static void Clear()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            doomed.Clear();
            frame = 0;
            Time.time = 0;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>Holds the keys down together for that long (GetKeyDown on the first frame only).</summary>
        public static void Hold(IEnumerable<KeyCode> keys, float seconds)
        {
            Input.held.UnionWith(keys);
            Input.down.UnionWith(keys);
            Run(seconds);
            Input.held.Clear();
        }

        public static void Frame()
        {
            Time.time = ++frame * Step;
            Time.deltaTime = Step;
            foreach (Rigidbody body in Live<Rigidbody>())
            {
                body.Move();
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            Each(b => b.Send("Update"), onlyActive: true);
            Each(b => b.RunInvokes(), onlyActive: false);
            Each(b => b.RunCoroutines(), onlyActive: true);
            Input.down.Clear();
            foreach (Object o in doomed.ToList())
            {
                Remove(o);
            }
            doomed.Clear();
            objects.RemoveAll(o => o.destroyed);
        }

        internal static bool Due(float at) => Time.time + Step / 10 >= at;

        /// <summary>Components of the live objects active in the hierarchy.</summary>
        internal static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        private static void Each(Action<MonoBehaviour> act, bool onlyActive)
        {
            foreach (MonoBehaviour b in objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!b.destroyed && (!onlyActive || b.gameObject.activeInHierarchy))
                {
                    act(b);
                }
            }
        }

        /// <summary>An exception from a script is written to standard error and the frame goes on.</summary>
        internal static bool Guard(Func<bool> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine((e is TargetInvocationException ? e.InnerException : e).ToString());
                return false;
            }
        }

        internal static void Guard(Action call) => Guard(() => { call(); return false; });

        private static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is Component c)
            {
                // No OnDisable or OnDestroy is sent for a destroyed component or object, unlike
                // Unity.
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            foreach (Transform child in g.transform)
            {
                Remove(child.gameObject);
            }
            g.components.ForEach(comp => comp.destroyed = true);
            g.transform.SetParent(null, false);
        }
    }
}
