// Stand-in for the Unity engine, written for this project from its callers; not the engine.
// Time, input, logging, assets, physics, animation and sound, as far as the scripts reach them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { A, D, S, W, LeftArrow, RightArrow, UpArrow, DownArrow, Escape }

    /// <summary>Keys are held by the host through FrameLoop.Hold.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>Writes to standard error, so that standard output stays the screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute
    {
    }

    /// <summary>
    /// Each frame moves its object by velocity, one axis at a time, and leaves out a move that would end
    /// inside an active BoxCollider, so the body slides along walls. The body itself is a point.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        internal void Move()
        {
            Vector3 step = velocity * Time.deltaTime, p = transform.position;
            List<BoxCollider> walls = FrameLoop.Live<BoxCollider>();
            foreach (Vector3 axis in new[] { new Vector3(step.x, 0, 0), new Vector3(0, step.y, 0), new Vector3(0, 0, step.z) })
            {
                if (!walls.Any(w => w.Contains(p + axis)))
                {
                    p += axis;
                }
            }
            transform.position = p;
        }
    }

    /// <summary>A closed box in its object's space: centre and size, turned with the object.</summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Contains(Vector3 point)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (point - transform.position) - center;
            return Mathf.Abs(d.x) <= size.x / 2 && Mathf.Abs(d.y) <= size.y / 2 && Mathf.Abs(d.z) <= size.z / 2;
        }
    }

    /// <summary>Holds the parameters it is given; there are no animations.</summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    /// <summary>Plays no sound (no clip ships); it keeps whether it is playing.</summary>
    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
