/*
 * Describes BBSaveGameState to Unity.Properties as a container with two read-write members, scene
 * and battleState, each exposed through a nested Property class that reads or writes the field
 * through the ref container. Visitors walk a bag's properties in the order the constructor adds
 * them, so scene comes before battleState.
 */
using BeastBreaker.Data;
using BeastBreaker.Save;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for BBSaveGameState.
    /// </summary>
    class BeastBreaker_Save_BBSaveGameState_PropertyBag : ContainerPropertyBag<BBSaveGameState>
    {
        public BeastBreaker_Save_BBSaveGameState_PropertyBag()
        {
            AddProperty(new scene_Property());
            AddProperty(new battleState_Property());
        }

        class scene_Property : Property<BBSaveGameState, SceneID>
        {
            public override string Name => "scene";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Taking the container by ref lets SetValue write into the caller's own instance even
            /// when the container is a value type.
            /// </summary>
            public override SceneID GetValue(ref BBSaveGameState container) => container.scene;
            public override void SetValue(ref BBSaveGameState container, SceneID value) => container.scene = value;
        }

        class battleState_Property : Property<BBSaveGameState, BBSaveBattleState>
        {
            public override string Name => "battleState";
            public override bool IsReadOnly => false;
            public override BBSaveBattleState GetValue(ref BBSaveGameState container) => container.battleState;
            public override void SetValue(ref BBSaveGameState container, BBSaveBattleState value) => container.battleState = value;
        }
    }
}
