using System;

namespace Galnefen.State
{
    /// <summary>
    /// A save class that names the game state type it loads into, so a save held in an untyped or
    /// base-typed field (an object, a WeaponPartSave) rebuilds the right state.
    /// </summary>
    public interface ISaveData
    {
        Type GetGameStateType();
    }
}
