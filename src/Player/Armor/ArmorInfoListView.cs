/*
 * Holds a pool of view prefabs for an avatar's armor; SetAvatar accepts an avatar and leaves the
 * view unchanged.
 */
using UnityEngine;
using Galnefen;

using BeastBreaker.Data.Equipment;
using BeastBreaker.UI;

namespace BeastBreaker.Player.Armor
{
    public class ArmorInfoListView : MonoBehaviour
    {
        [SerializeField] private PrefabPool viewPool;
        
        public void SetAvatar(Avatar avatar)
        {
        }
    }
}
