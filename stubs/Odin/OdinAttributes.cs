// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes src/ names; they only describe editor drawing.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class PropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// The order is dropped here, where Odin keeps it in the attribute's Order field.
        /// </summary>
        public PropertyOrderAttribute(float order) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class PropertyTooltipAttribute : Attribute
    {
        public PropertyTooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class InlineEditorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool Expanded;
        public bool Draggable;
        public string ListElementLabelName;
        public bool DefaultExpandedState;
    }
}
