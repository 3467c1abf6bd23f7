using System;
using System.Threading.Tasks;
using Galnefen.AssetManagement;

namespace Galnefen.State
{
    /// <summary>
    /// A state that writes and loads its save class TSave by hand. The untyped IGameStateData
    /// calls cast the save object and pass it on.
    /// </summary>
    public abstract class BaseGameStateData<TSave> : IGameStateData<TSave>
    {
        public abstract void WriteTo(TSave saveData);

        public abstract Task LoadFrom(TSave saveData, GroupedAssetManager assetManager);

        public Type GetSaveDataType()
        {
            return typeof(TSave);
        }

        void IGameStateData.WriteTo(object saveData)
        {
            WriteTo((TSave)saveData);
        }

        Task IGameStateData.LoadFrom(object saveData, GroupedAssetManager assetManager)
        {
            return LoadFrom((TSave)saveData, assetManager);
        }
    }
}
