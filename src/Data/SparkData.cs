/*
 * Spark asset holding its Mote type, display name, full and empty icons, stamp colour and sort
 * position, plus battle numbers.
 */
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(fileName = "NewSpark", menuName = "Beast Breaker/Spark", order = 0)]
    public class SparkData : AddressableScriptableObject
    {
        public Mote type;
        public string displayName;

        public AssetReferenceSprite iconFull;
        public AssetReferenceSprite iconEmpty;
        public Color stampColor;
        public int sortOrder;

        //BATTLE
        [Header("Battle")]
        public AssetReferenceGameObject battleMotePrefab;
        /// <summary>
        /// New assets default to 12 motes per spark, 20 dust created and 5 dust on destroy.
        /// </summary>
        public int motesPerSpark = 12;
        public int dustToCreate = 20;
        public int dustOnDestroy = 5;
    }
}
