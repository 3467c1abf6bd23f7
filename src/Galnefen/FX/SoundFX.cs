/*
 * An asset holding an FMOD event reference and whether the sound pans toward its emitter.
 */
using Galnefen.Attributes;
using FMODUnity;
using UnityEngine;

namespace Galnefen.FX
{
    [CreateAssetMenu(fileName = "NewShake", menuName = "Galnefen/Sound", order = 20)]
    public class SoundFX : ScriptableObject
    {
        [EventRef]
        public string sound;
        public bool panToEmitter = true;
    }
}
