/*
 * Fixes the generic dictionary to string keys and Sprite values, as a serializable class.
 */
using UnityEngine;

namespace BeastBreaker
{
    [System.Serializable]
    public class StringSpriteDictionary : SerializableDictionary<string, Sprite>{}
}
