using System;
using System.Collections.Generic;
using Unity.Properties;

namespace Galnefen.SaveSystem
{
    /// <summary>
    /// The game a save belongs to.
    /// </summary>
    public enum VoGame
    {
        BeastBreaker
    }

    /// <summary>
    /// Where saves are kept.
    /// </summary>
    public enum SaveLocation
    {
        Local
    }

    /// <summary>
    /// Base of every save root: the game's fields plus the metadata the save system keeps.
    /// </summary>
    [Serializable]
    public class VoSave
    {
        public VoSaveMetadata metadata = new VoSaveMetadata();
    }

    /// <summary>
    /// Identity and history of a save. A save that replaces another keeps its lineageId, names it
    /// in overwriteId and counts one more in saveCount; the version lists record every version of
    /// the save system, build and app the lineage was saved with.
    /// </summary>
    [Serializable, GeneratePropertyBag]
    public class VoSaveMetadata
    {
        public VoGame game;
        public string name;
        public string nameLocalizationKey;
        public string snapshot;
        public string saveId;
        public string lineageId;
        public string overwriteId;
        public int saveCount;
        public string datetime;
        public long numericDatetime;
        public int saveSystemVersion;
        public List<int> saveSystemVersions = new List<int>();
        public string buildVersion;
        public List<string> buildVersions = new List<string>();
        public string appVersion;
        public List<string> appVersions = new List<string>();
    }
}
