/*
 * A map node holding its activity data and the nodes it connects to.
 */
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;

namespace BeastBreaker.StsMapPrototype {
    
    public class MapNodeProxy : MonoBehaviour {

        public ActivityData activityData;

        public MapNodeProxy[] connections;

    }

}
