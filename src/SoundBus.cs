/*
 * Enumerates the Master, Music and Sfx sound buses, numbered zero to two.
 */
using BeastBreaker.Animation;
using BeastBreaker.BBUI;
using BeastBreaker.Input;
using Unity.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker
{
    public enum SoundBus
    {
        Master,
        Music,
        Sfx
    }
}
