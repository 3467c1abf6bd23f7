/*
 * Contract for types that accept a SceneData value through OnReceivedData.
 */
using UnityEngine;

namespace BeastBreaker
{
    public interface ISceneDataReceiver
    {
        void OnReceivedData(SceneData data);
    }
}
