using Galnefen;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BaseGraphicsSettings.
    /// </summary>
    class Galnefen_BaseGraphicsSettings_PropertyBag : ContainerPropertyBag<BaseGraphicsSettings>
    {
        public Galnefen_BaseGraphicsSettings_PropertyBag()
        {
            // Visit order is uiScale, displayMode, resolutionX, resolutionY, vsyncEnabled, and
            // stored settings list them in that order.
            AddProperty(new uiScale_Property());
            AddProperty(new displayMode_Property());
            AddProperty(new resolutionX_Property());
            AddProperty(new resolutionY_Property());
            AddProperty(new vsyncEnabled_Property());
        }

        class uiScale_Property : Property<BaseGraphicsSettings, float>
        {
            /// <summary>
            /// uiScale is taken as any float; no range is enforced here.
            /// </summary>
            public override string Name => "uiScale";
            public override bool IsReadOnly => false;
            public override float GetValue(ref BaseGraphicsSettings container) => container.uiScale;
            public override void SetValue(ref BaseGraphicsSettings container, float value) => container.uiScale = value;
        }

        /// <summary>
        /// DisplayMode is an enum, so renumbering or renaming its members can change how stored
        /// values map back.
        /// </summary>
        class displayMode_Property : Property<BaseGraphicsSettings, DisplayMode>
        {
            public override string Name => "displayMode";
            public override bool IsReadOnly => false;
            public override DisplayMode GetValue(ref BaseGraphicsSettings container) => container.displayMode;
            public override void SetValue(ref BaseGraphicsSettings container, DisplayMode value) => container.displayMode = value;
        }

        /// <summary>
        /// Width and height are separate ints under resolutionX and resolutionY; nothing here
        /// checks them against each other or for zero.
        /// </summary>
        class resolutionX_Property : Property<BaseGraphicsSettings, int>
        {
            public override string Name => "resolutionX";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BaseGraphicsSettings container) => container.resolutionX;
            public override void SetValue(ref BaseGraphicsSettings container, int value) => container.resolutionX = value;
        }

        class resolutionY_Property : Property<BaseGraphicsSettings, int>
        {
            public override string Name => "resolutionY";
            public override bool IsReadOnly => false;
            public override int GetValue(ref BaseGraphicsSettings container) => container.resolutionY;
            public override void SetValue(ref BaseGraphicsSettings container, int value) => container.resolutionY = value;
        }

        class vsyncEnabled_Property : Property<BaseGraphicsSettings, bool>
        {
            public override string Name => "vsyncEnabled";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref BaseGraphicsSettings container) => container.vsyncEnabled;
            public override void SetValue(ref BaseGraphicsSettings container, bool value) => container.vsyncEnabled = value;
        }
    }
}
