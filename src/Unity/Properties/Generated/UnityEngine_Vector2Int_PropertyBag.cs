using Unity.Properties;
using UnityEngine;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for Vector2Int.
    /// </summary>
    class UnityEngine_Vector2Int_PropertyBag : ContainerPropertyBag<Vector2Int>
    {
        /// <summary>
        /// Lets Unity's Vector2Int be visited as a container with x and y, in that order.
        /// </summary>
        public UnityEngine_Vector2Int_PropertyBag()
        {
            AddProperty(new x_Property());
            AddProperty(new y_Property());
        }

        class x_Property : Property<Vector2Int, int>
        {
            public override string Name => "x";
            public override bool IsReadOnly => false;
            public override int GetValue(ref Vector2Int container) => container.x;
            /// <summary>
            /// Vector2Int is a struct, so the ref is what lets this write reach the caller's value.
            /// </summary>
            public override void SetValue(ref Vector2Int container, int value) => container.x = value;
        }

        class y_Property : Property<Vector2Int, int>
        {
            public override string Name => "y";
            public override bool IsReadOnly => false;
            public override int GetValue(ref Vector2Int container) => container.y;
            public override void SetValue(ref Vector2Int container, int value) => container.y = value;
        }
    }
}
