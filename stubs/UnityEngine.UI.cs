// Stand-in for Unity's UI (UnityEngine.UI): only the members that the sample manager, its example and
// its tests call. Nothing is drawn; each control keeps its state.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class RawImage : Behaviour
    {
        public Texture texture { get; set; }
    }

    public class Button : Behaviour
    {
    }

    public class Scrollbar : Behaviour
    {
        private float current;
        public ScrollEvent onValueChanged { get; } = new ScrollEvent();

        // Stays in 0..1; a new value fires onValueChanged, as a drag does.
        public float value
        {
            get => current;
            set
            {
                var clamped = Math.Clamp(value, 0f, 1f);
                if (clamped == current)
                {
                    return;
                }

                current = clamped;
                onValueChanged.Invoke(current);
            }
        }

        public class ScrollEvent
        {
            private Action<float> listeners;

            public void AddListener(Action<float> listener)
            {
                listeners += listener;
            }

            public void Invoke(float value)
            {
                listeners?.Invoke(value);
            }
        }
    }
}
