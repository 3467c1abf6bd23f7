using UnityEngine;

namespace Galnefen.AssetManagement
{
    /// <summary>
    /// A prefab component that knows the address of its prefab in the asset catalogue.
    /// </summary>
    public abstract class AddressableMonoBehaviour : MonoBehaviour, IAddressable
    {
        [field: SerializeField]
        public string address { get; set; }
    }
}
