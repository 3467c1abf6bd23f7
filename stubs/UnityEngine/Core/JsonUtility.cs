// Stand-in for the Unity engine: JsonUtility through Newtonsoft.Json, writing what Unity serializes (public and [SerializeField] fields).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        sealed class FieldResolver : DefaultContractResolver
        {
            readonly ObjectReferenceConverter reference = new ObjectReferenceConverter();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                // Only [NonSerialized], readonly, visibility and delegates are checked here, not a
                // field's type. So a Dictionary or a class without [Serializable] is written,
                // where Unity's JsonUtility leaves that field out.
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                Type element = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(property.PropertyType)) property.Converter = reference;
                else if (element != null && typeof(Object).IsAssignableFrom(element)) property.ItemConverter = reference;
                return property;
            }
        }

        // References to engine objects inside the serialized one are written as Unity does, by instance id; they are not read back.
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanRead => false;
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
        }
    }
}
