/*
 * Exposes RunStateSave to Unity.Properties as eight writable properties, making it the container
 * that links several other bags in this set. Visitors that step into avatar, inventory and
 * sandController continue through the AvatarStateSave, InventoryStateSave and SandControllerSave
 * bags. From there they reach the weapon, relic, enhancement and card saves. activitiesPerformed
 * is a List<ActivityType> and gets its list bag registered just before it is added. The remaining
 * properties are seed, tier, avatarCoords and grid, which hold a string, an int, a Vector2Int and
 * a CityMapSave.
 */
using System.Collections.Generic;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using Unity.Properties;
using UnityEngine;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for RunStateSave.
    /// </summary>
    class BeastBreaker_Roguelike_Prototype_RunStateSave_PropertyBag : ContainerPropertyBag<RunStateSave>
    {
        /// <summary>
        /// Properties are added and visited in this order: seed, avatar, inventory,
        /// activitiesPerformed, tier, avatarCoords, grid, sandController. The Name strings act as
        /// the lookup keys for each field.
        /// </summary>
        public BeastBreaker_Roguelike_Prototype_RunStateSave_PropertyBag()
        {
            AddProperty(new seed_Property());
            AddProperty(new avatar_Property());
            AddProperty(new inventory_Property());
            // Needed so each ActivityType entry in activitiesPerformed can be visited. Without it
            // the list would be reachable only as a whole.
            PropertyBag.RegisterList<RunStateSave, List<ActivityType>, ActivityType>();
            AddProperty(new activitiesPerformed_Property());
            AddProperty(new tier_Property());
            AddProperty(new avatarCoords_Property());
            AddProperty(new grid_Property());
            AddProperty(new sandController_Property());
        }

        /// <summary>
        /// The seed is kept as a string, so no parsing happens here. Whatever text is stored is
        /// returned as is.
        /// </summary>
        class seed_Property : Property<RunStateSave, string>
        {
            public override string Name => "seed";
            public override bool IsReadOnly => false;
            public override string GetValue(ref RunStateSave container) => container.seed;
            public override void SetValue(ref RunStateSave container, string value) => container.seed = value;
        }

        /// <summary>
        /// Visitors continue from here into the eleven avatar properties described by the
        /// AvatarStateSave bag.
        /// </summary>
        class avatar_Property : Property<RunStateSave, AvatarStateSave>
        {
            public override string Name => "avatar";
            public override bool IsReadOnly => false;
            public override AvatarStateSave GetValue(ref RunStateSave container) => container.avatar;
            public override void SetValue(ref RunStateSave container, AvatarStateSave value) => container.avatar = value;
        }

        /// <summary>
        /// Visitors continue from here into the five inventory lists described by the
        /// InventoryStateSave bag.
        /// </summary>
        class inventory_Property : Property<RunStateSave, InventoryStateSave>
        {
            public override string Name => "inventory";
            public override bool IsReadOnly => false;
            public override InventoryStateSave GetValue(ref RunStateSave container) => container.inventory;
            public override void SetValue(ref RunStateSave container, InventoryStateSave value) => container.inventory = value;
        }

        class activitiesPerformed_Property : Property<RunStateSave, List<ActivityType>>
        {
            public override string Name => "activitiesPerformed";
            public override bool IsReadOnly => false;
            public override List<ActivityType> GetValue(ref RunStateSave container) => container.activitiesPerformed;
            /// <summary>
            /// Assigns the list reference as given, so null is stored without substitution.
            /// </summary>
            public override void SetValue(ref RunStateSave container, List<ActivityType> value) => container.activitiesPerformed = value;
        }

        /// <summary>
        /// A plain int, so reads return a copy and changes take effect only through SetValue.
        /// </summary>
        class tier_Property : Property<RunStateSave, int>
        {
            public override string Name => "tier";
            public override bool IsReadOnly => false;
            public override int GetValue(ref RunStateSave container) => container.tier;
            public override void SetValue(ref RunStateSave container, int value) => container.tier = value;
        }

        /// <summary>
        /// Vector2Int is a struct, so GetValue returns a copy. Changing its x or y needs a SetValue
        /// call with the updated value.
        /// </summary>
        class avatarCoords_Property : Property<RunStateSave, Vector2Int>
        {
            public override string Name => "avatarCoords";
            public override bool IsReadOnly => false;
            public override Vector2Int GetValue(ref RunStateSave container) => container.avatarCoords;
            public override void SetValue(ref RunStateSave container, Vector2Int value) => container.avatarCoords = value;
        }

        /// <summary>
        /// The map is visited through whatever bag exists for CityMapSave. CellSave, covered below,
        /// exposes per-cell coords and activity data.
        /// </summary>
        class grid_Property : Property<RunStateSave, CityMapSave>
        {
            public override string Name => "grid";
            public override bool IsReadOnly => false;
            public override CityMapSave GetValue(ref RunStateSave container) => container.grid;
            public override void SetValue(ref RunStateSave container, CityMapSave value) => container.grid = value;
        }

        /// <summary>
        /// Last property visited. It leads into the six SandControllerSave fields.
        /// </summary>
        class sandController_Property : Property<RunStateSave, SandControllerSave>
        {
            public override string Name => "sandController";
            public override bool IsReadOnly => false;
            public override SandControllerSave GetValue(ref RunStateSave container) => container.sandController;
            public override void SetValue(ref RunStateSave container, SandControllerSave value) => container.sandController = value;
        }
    }
}
