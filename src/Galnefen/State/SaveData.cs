using System;

namespace Galnefen.State
{
    /// <summary>
    /// Base of a save class that loads into the game state TState.
    /// </summary>
    [Serializable]
    public class SaveData<TState> : ISaveData
    {
        public Type GetGameStateType()
        {
            return typeof(TState);
        }
    }
}
