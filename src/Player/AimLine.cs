/*
 * Exposes the LineRenderer on its own object, fetched once in Awake.
 */
using UnityEngine;

namespace BeastBreaker.Player
{
    public class AimLine : MonoBehaviour
    {

        public LineRenderer line { get; private set; }

        private void Awake()
        {
            line = GetComponent<LineRenderer>();
        }
    }

}
