using System;

namespace Galnefen.State
{
    /// <summary>
    /// Puts the assets referenced by a state field (one asset or a list of them) in an asset group
    /// when the state is loaded, so they can be unloaded together with that group.
    /// The group is a value of the game's group enum, e.g. [AssetGroup(BBAssetGroup.Battle)].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AssetGroupAttribute : Attribute
    {
        public readonly Enum group;

        public AssetGroupAttribute(object group)
        {
            this.group = (Enum)group;
        }
    }
}
