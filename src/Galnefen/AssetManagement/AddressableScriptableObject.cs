using UnityEngine;

namespace Galnefen.AssetManagement
{
    /// <summary>
    /// A data asset that knows its address in the asset catalogue.
    /// </summary>
    public abstract class AddressableScriptableObject : ScriptableObject, IAddressable
    {
        [field: SerializeField]
        public string address { get; set; }
    }
}
