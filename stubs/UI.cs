// Stand-in for the Unity engine, written for this project from its callers; not the engine.
// Events, the UI button and image, and TextMeshPro's text.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Calls its listeners in the order they were added.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The host clicks it: onClick.Invoke() while interactable and active in the hierarchy.</summary>
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
        public float fontSize = 10;
        /// <summary>Measured at a fixed width a character: six tenths of the font size.</summary>
        public float preferredWidth => text.Length * fontSize * 0.6f;
    }
}
