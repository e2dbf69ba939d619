// Stand-in for the engine's UI (UnityEngine.UI) and events (UnityEngine.Events): the UI components hold their
// state and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the events, which a copied component gets afresh.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
    }

    /// <summary>An event with listeners added at run time.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A line of text.</summary>
    public class Text : Component
    {
        public string text = "";
        public Font font;
    }

    /// <summary>An image.</summary>
    public class Image : Component
    {
        public Sprite sprite;
    }

    /// <summary>A slider's value.</summary>
    public class Slider : Component
    {
        public float value;
    }

    /// <summary>A control that a click reaches only while it is interactable.</summary>
    public class Selectable : Component
    {
        public bool interactable = true;
    }

    /// <summary>A button; a click invokes onClick.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>Keeps at most one of its toggles on.</summary>
    public class ToggleGroup : Component
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
    }

    /// <summary>An on/off control; turning it on turns the rest of its group off.</summary>
    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private ToggleGroup m_group;
        private bool m_isOn;

        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                if (m_group != null)
                {
                    m_group.m_toggles.Remove(this);
                }
                m_group = value;
                if (value != null)
                {
                    value.m_toggles.Add(this);
                }
            }
        }

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value)
                {
                    return;
                }
                m_isOn = value;
                if (value && m_group != null)
                {
                    foreach (Toggle t in m_group.m_toggles.ToArray())
                    {
                        if (t != this)
                        {
                            t.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scene loading; GameObjectPoolManager imports this namespace and calls nothing in it.</summary>
    public static class SceneManager
    {
    }
}
