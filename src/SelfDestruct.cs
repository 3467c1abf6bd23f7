/*
 * Adds up frame time and destroys its object once selfDestructTime seconds have passed; zero or
 * less destroys it on the first Update.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class SelfDestruct : MonoBehaviour
    {
        public float selfDestructTime = 1;

        float time;

        // Update is called once per frame
        void Update()
        {
            time += Time.deltaTime;
            if (time >= selfDestructTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
