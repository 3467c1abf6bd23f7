/*
 * Addressable ScriptableObject, created from the editor's asset menu, that carries one BBSave.
 */
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Save
{
    [CreateAssetMenu(menuName="Beast Breaker/Save Asset")]
    public class BBSaveAsset : AddressableScriptableObject
    {
        [SerializeField] public BBSave save;
    }
}
