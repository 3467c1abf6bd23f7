using System;
using System.Threading.Tasks;
using Galnefen.AssetManagement;

namespace Galnefen.State
{
    /// <summary>
    /// A piece of game state that writes itself into a save object and rebuilds itself from one.
    /// The owner creates the save object (of GetSaveDataType) and hands it to WriteTo; LoadFrom
    /// fills an existing state, loading the assets the save refers to by address.
    /// </summary>
    public interface IGameStateData
    {
        void WriteTo(object saveData);
        Task LoadFrom(object saveData, GroupedAssetManager assetManager);
        Type GetSaveDataType();
    }

    /// <summary>
    /// Typed form of IGameStateData for a state paired with the save class TSave.
    /// </summary>
    public interface IGameStateData<TSave> : IGameStateData
    {
        void WriteTo(TSave saveData);
        Task LoadFrom(TSave saveData, GroupedAssetManager assetManager);
    }
}
