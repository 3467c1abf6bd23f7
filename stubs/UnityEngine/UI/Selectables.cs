// Stand-in for the Unity engine: UnityEngine.UI controls (Button, Toggle, Dropdown, InputField) keeping their values; a button calls its listeners when its onClick is invoked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>Unity makes this the event system's selected object; nothing here reads the selection.</summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int selected;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        /// <summary>Kept within the options.</summary>
        public int value { get => selected; set => selected = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1)); }

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
