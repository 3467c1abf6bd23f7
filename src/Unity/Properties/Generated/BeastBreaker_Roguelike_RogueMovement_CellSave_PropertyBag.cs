/*
 * Exposes CellSave to Unity.Properties as four writable properties: coords, a Vector2Int;
 * activity, a string; activityState, declared only as object; and isWarning, a bool. Each accessor
 * reads or assigns one field of the container passed by ref.
 */
using BeastBreaker.Roguelike.RogueMovement;
using Unity.Properties;
using UnityEngine;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for CellSave.
    /// </summary>
    class BeastBreaker_Roguelike_RogueMovement_CellSave_PropertyBag : ContainerPropertyBag<CellSave>
    {
        /// <summary>
        /// No list bag is needed because none of the four properties is declared as a List.
        /// </summary>
        public BeastBreaker_Roguelike_RogueMovement_CellSave_PropertyBag()
        {
            AddProperty(new coords_Property());
            AddProperty(new activity_Property());
            AddProperty(new activityState_Property());
            AddProperty(new isWarning_Property());
        }

        class coords_Property : Property<CellSave, Vector2Int>
        {
            public override string Name => "coords";
            public override bool IsReadOnly => false;
            public override Vector2Int GetValue(ref CellSave container) => container.coords;
            /// <summary>
            /// Vector2Int is a struct, so a changed coordinate has to be written back through
            /// SetValue to take effect.
            /// </summary>
            public override void SetValue(ref CellSave container, Vector2Int value) => container.coords = value;
        }

        class activity_Property : Property<CellSave, string>
        {
            public override string Name => "activity";
            public override bool IsReadOnly => false;
            public override string GetValue(ref CellSave container) => container.activity;
            public override void SetValue(ref CellSave container, string value) => container.activity = value;
        }

        /// <summary>
        /// The declared type is object, so a visitor's handling of activityState depends on the
        /// runtime value it holds. Null passes straight through both accessors.
        /// </summary>
        class activityState_Property : Property<CellSave, object>
        {
            public override string Name => "activityState";
            public override bool IsReadOnly => false;
            public override object GetValue(ref CellSave container) => container.activityState;
            public override void SetValue(ref CellSave container, object value) => container.activityState = value;
        }

        class isWarning_Property : Property<CellSave, bool>
        {
            public override string Name => "isWarning";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref CellSave container) => container.isWarning;
            /// <summary>
            /// A plain bool assigned directly; it is the last of the four properties visited on
            /// CellSave.
            /// </summary>
            public override void SetValue(ref CellSave container, bool value) => container.isWarning = value;
        }
    }
}
