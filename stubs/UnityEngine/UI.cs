// Stand-in for Unity's events, UI, TextMeshPro and Input System packages (not Unity): the elements
// hold their values and call their listeners; a host plays the user and the devices.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine
{
    public class Canvas : Component { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool state;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float position;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => position;
            set
            {
                value = Mathf.Clamp01(value);
                if (position == value) return;
                position = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public Graphic placeholder { get; set; }
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int selected;
        public List<OptionData> options { get; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get => selected;
            set
            {
                value = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (selected == value) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }

        public void AddOptions(List<string> options) => this.options.AddRange(options.Select(o => new OptionData(o)));
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            public bool performed { get; internal set; }
            /// <summary>
            /// A value of another type gives default in this stub. The Input System throws instead.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null) { this.name = name; }
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>Stand-in only: what a device does to an enabled action.</summary>
        public void Perform(object value)
        {
            if (enabled) performed?.Invoke(new CallbackContext { value = value, performed = true });
        }

        /// <summary>Stand-in only: the control is let go.</summary>
        public void Cancel()
        {
            if (enabled) canceled?.Invoke(new CallbackContext());
        }
    }

    public class InputActionMap
    {
        public string name { get; }
        public List<InputAction> actions { get; } = new List<InputAction>();
        public InputActionMap(string name) { this.name = name; }

        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            actions.Add(action);
            return action;
        }
    }

    public class InputActionAsset : Object
    {
        public List<InputActionMap> actionMaps { get; } = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            actionMaps.Add(map);
            return map;
        }

        /// <summary>
        /// This stub matches the exact action name only. The Input System also accepts map/action
        /// paths and ids, and matches names regardless of case.
        /// </summary>
        public InputAction FindAction(string actionNameOrId) => actionMaps.SelectMany(m => m.actions).FirstOrDefault(a => a.name == actionNameOrId);
    }
}
