/*
 * Exposes pooled particle prefabs, camera shake definitions and FMOD event paths for battle
 * visuals and audio, all set in the Unity inspector. The class holds no logic; other components
 * read these fields when they play an effect.
 */
using UnityEngine;
using Galnefen.FX;
using Galnefen.Extensions;
using BeastBreaker.Player;
using UnityAsync;
using DG.Tweening;
using DG.Tweening.BBExtras;

namespace BeastBreaker
{
    public class BattleEffects : MonoBehaviour
    {
        /// <summary>
        /// Header attributes only group the fields under captions in the inspector and do not
        /// change behaviour.
        /// </summary>
        [Header("Particles")]

        public PrefabPool shatteredTileFragmentPrefabPool;
        public PrefabPool tileAfterImagePrefabPool;
        public PrefabPool tileSparklesPrefabPool;
        public PrefabPool omnidirectionalTileSparklesPrefabPool;
        public PrefabPool coreExplosionPrefabPool;
        public PrefabPool coreVortexPrefabPool;
        public PrefabPool vitalCoreExplosionPrefabPool;
        public PrefabPool vitalCoreVortexPrefabPool;

        [Header("Shakes")]

        public Galnefen.FX.ShakeDefinition coreExplosionShake;
        public Galnefen.FX.ShakeDefinition vitalCoreExplosionShake;
        public Galnefen.FX.ShakeDefinition vitalCoreVortexShake;

        [Header("Sounds")]

        [FMODUnity.EventRef]
        public string gainConditionSound;

        [FMODUnity.EventRef]
        public string scaleShatterSound;

        [FMODUnity.EventRef]
        public string scaleRegrowSound;

        [FMODUnity.EventRef]
        public string scaleRegrowFailSound;

        [FMODUnity.EventRef]
        public string coreImpactSound;

        [FMODUnity.EventRef]
        public string corePreDeathSound;

        [FMODUnity.EventRef]
        public string coreDeathSound;

        [FMODUnity.EventRef]
        public string vitalCorePreDeathSound;

        [FMODUnity.EventRef]
        public string vitalCoreDeathSound;

        [FMODUnity.EventRef]
        public string finalBlinkOutSound;
    }
}
