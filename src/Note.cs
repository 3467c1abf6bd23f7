/*
 * Empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace BeastBreaker {

    public class Note : MonoBehaviour
    {
        
    }
}
