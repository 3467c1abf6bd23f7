using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Galnefen.SaveSystem
{
    /// <summary>
    /// Turns saves into JSON and back, and keeps them locally as one file per save
    /// ("{saveId}.json") in the Saves folder under Application.persistentDataPath.
    /// </summary>
    public class VoSaveSystem
    {
        const int version = 1;

        /// <summary>
        /// Public fields only, as Unity serializes; a value held in a field of another declared
        /// type (an object, a base class) carries its type name so it reads back as that type.
        /// The root carries none, so any save reads as any VoSave type.
        /// </summary>
        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new FieldsContractResolver(),
            Formatting = Formatting.Indented,
        };

        static string localSaveFolder => Path.Combine(Application.persistentDataPath, "Saves");

        public static string SerializeSave(VoSave save)
        {
            return JsonConvert.SerializeObject(save, jsonSettings);
        }

        public static T DeserializeSave<T>(string json) where T : VoSave
        {
            return JsonConvert.DeserializeObject<T>(json, jsonSettings);
        }

        /// <summary>
        /// Gives the save a new id and time stamp. When it replaces toOverwrite, it continues that
        /// save's lineage, count and version history.
        /// </summary>
        public void UpdateSaveMetadata(VoSave save, VoSave toOverwrite)
        {
            var metadata = save.metadata;
            var previous = toOverwrite?.metadata;
            var assembly = typeof(VoSaveSystem).Assembly;
            var now = DateTime.UtcNow;

            metadata.saveId = Guid.NewGuid().ToString("N");
            metadata.lineageId = previous?.lineageId ?? metadata.saveId;
            metadata.overwriteId = previous?.saveId;
            metadata.saveCount = (previous?.saveCount ?? 0) + 1;
            metadata.datetime = now.ToString("o");
            metadata.numericDatetime = now.Ticks;

            metadata.saveSystemVersion = version;
            metadata.buildVersion = assembly.ManifestModule.ModuleVersionId.ToString();
            metadata.appVersion = assembly.GetName().Version.ToString();
            metadata.saveSystemVersions = WithLast(previous?.saveSystemVersions, metadata.saveSystemVersion);
            metadata.buildVersions = WithLast(previous?.buildVersions, metadata.buildVersion);
            metadata.appVersions = WithLast(previous?.appVersions, metadata.appVersion);
        }

        static List<T> WithLast<T>(List<T> history, T value)
        {
            var list = history != null ? new List<T>(history) : new List<T>();
            if (list.Count == 0 || !Equals(list[list.Count - 1], value))
                list.Add(value);
            return list;
        }

        public async Task PersistSaveLocally(VoSave save)
        {
            Directory.CreateDirectory(localSaveFolder);
            File.WriteAllText(GetLocalSavePath(save), SerializeSave(save));
        }

        public Task DeleteLocalSave(VoSave save)
        {
            File.Delete(GetLocalSavePath(save));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The local save with the latest time stamp read as T, or null when there is none.
        /// </summary>
        public async Task<T> GetMostRecentLocalSave<T>(SaveLocation location) where T : VoSave
        {
            if (!Directory.Exists(localSaveFolder))
                return null;

            T mostRecent = null;
            foreach (var path in Directory.GetFiles(localSaveFolder, "*.json"))
            {
                var save = DeserializeSave<T>(File.ReadAllText(path));
                if (mostRecent == null || save.metadata.numericDatetime > mostRecent.metadata.numericDatetime)
                    mostRecent = save;
            }
            return mostRecent;
        }

        static string GetLocalSavePath(VoSave save) => Path.Combine(localSaveFolder, save.metadata.saveId + ".json");

        class FieldsContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
            }
        }
    }
}
