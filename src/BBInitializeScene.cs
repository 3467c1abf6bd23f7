/*
 * Waits for the shared toolbox to report ready, then starts the move to the main menu and destroys
 * this bootstrap object.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
    public class BBInitializeScene : MonoBehaviour
    {
        public bool isReady
        {
            get { return Galnefen.GalnefenToolbox.I != null && Galnefen.GalnefenToolbox.I.isReady; }
        }
        
        // Update is called once per frame
        void Update()
        {
            // The frame count test holds the handoff back until the frame count is above one, even
            // when the toolbox is ready sooner.
            if (isReady && Time.frameCount > 1)
            {
                BBToolbox.I.sceneTransitioner.TransitionToScene(Data.SceneID.MainMenu);
                
                Object.Destroy(gameObject);
            }
        }
    }
}
