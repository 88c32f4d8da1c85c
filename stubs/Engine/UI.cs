// Stand-ins for Unity's UI components (UnityEngine.UI): Text, Image and Button; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        // A clone keeps the original's listeners and gets listeners of its own.
        internal override void Cloned() => onClick = new ButtonClickedEvent(onClick);

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public ButtonClickedEvent()
            {
            }

            internal ButtonClickedEvent(ButtonClickedEvent original) => listeners.AddRange(original.listeners);

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray()) call();
            }
        }
    }
}
