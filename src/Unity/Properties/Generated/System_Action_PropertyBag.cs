using System;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for Action.
    /// </summary>
    class System_Action_PropertyBag : ContainerPropertyBag<Action>
    {
        public System_Action_PropertyBag()
        {
        }
    }
}
