// Stand-in for the Unity engine: UnityEngine.LayerMask, with the layer names of this project's settings.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers plus the project's (GameLayer.cs gives their numbers; PickupRadius has none there).
        private static readonly string[] layerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "",
            "DamageZone", "BeastBarrier", "AvatarAttack", "BeastCore", "BeastScale", "Wall", "PackingGuide", "PickupRadius", "BeastBreakable",
            "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>
        /// Names come from the fixed table, not from the project settings Unity reads.
        /// </summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] : "";

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
