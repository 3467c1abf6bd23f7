// Stand-in for Unity.Serialization (JSON): JsonSerialization hands on to Newtonsoft.Json with Unity's rules (public and [SerializeField] fields, registered property bags, "$type" where the runtime type differs, user adapters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Unity.Properties;
using Unity.Serialization.Json.Adapters;

namespace Unity.Serialization
{
    // src/ imports this namespace and uses nothing from it directly; a namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker { }
}

namespace Unity.Serialization.Json.Adapters
{
    public interface IJsonAdapter { }

    public interface IJsonAdapter<TValue> : IJsonAdapter
    {
        void Serialize(JsonStringBuffer writer, TValue value);
        TValue Deserialize(SerializedValueView view);
    }
}

namespace Unity.Serialization.Json
{
    public struct JsonSerializationParameters
    {
        public List<IJsonAdapter> UserDefinedAdapters;
    }

    /// <summary>The text an adapter writes in place of a value.</summary>
    public class JsonStringBuffer
    {
        readonly StringBuilder builder = new StringBuilder();
        public void Write(string value) => builder.Append(value);
        public override string ToString() => builder.ToString();
    }

    /// <summary>A read-only view of one value of the parsed JSON, given to adapters.</summary>
    public readonly struct SerializedValueView
    {
        readonly JToken token;
        internal SerializedValueView(JToken token) { this.token = token; }
        public SerializedStringView AsStringView() => new SerializedStringView(token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None));
    }

    public readonly struct SerializedStringView
    {
        readonly string value;
        internal SerializedStringView(string value) { this.value = value; }
        public override string ToString() => value;
    }

    public static class JsonSerialization
    {
        public static string ToJson<T>(T value, JsonSerializationParameters parameters = default)
            => JsonConvert.SerializeObject(value, typeof(T), Formatting.Indented, Settings(parameters));

        public static T FromJson<T>(string json, JsonSerializationParameters parameters = default)
            => JsonConvert.DeserializeObject<T>(json, Settings(parameters));

        static JsonSerializerSettings Settings(JsonSerializationParameters parameters)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(),
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            };
            foreach (IJsonAdapter adapter in parameters.UserDefinedAdapters ?? Enumerable.Empty<IJsonAdapter>())
                foreach (Type face in adapter.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IJsonAdapter<>)))
                    settings.Converters.Add((JsonConverter)Activator.CreateInstance(typeof(AdapterConverter<>).MakeGenericType(face.GetGenericArguments()), adapter));
            return settings;
        }

        sealed class AdapterConverter<TValue> : JsonConverter<TValue>
        {
            readonly IJsonAdapter<TValue> adapter;
            public AdapterConverter(IJsonAdapter<TValue> adapter) { this.adapter = adapter; }

            public override void WriteJson(JsonWriter writer, TValue value, JsonSerializer serializer)
            {
                var buffer = new JsonStringBuffer();
                adapter.Serialize(buffer, value);
                writer.WriteRawValue(buffer.ToString());
            }

            public override TValue ReadJson(JsonReader reader, Type objectType, TValue existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                JToken token = JToken.ReadFrom(reader);
                return token.Type == JTokenType.Null ? default : adapter.Deserialize(new SerializedValueView(token));
            }
        }

        /// <summary>Containers with a registered property bag are written through its properties; the rest through
        /// their public fields and [SerializeField] private fields (not readonly, static or [NonSerialized]).</summary>
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IPropertyBag bag = PropertyBag.Get(type);
                if (bag != null)
                    return bag.Properties.Select(p => new JsonProperty
                    {
                        PropertyName = p.Name,
                        UnderlyingName = p.Name,
                        PropertyType = p.ValueType,
                        DeclaringType = type,
                        ValueProvider = new BagValueProvider(p),
                        Readable = true,
                        Writable = !p.IsReadOnly,
                    }).ToList();

                var properties = new List<JsonProperty>();
                var hierarchy = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
                foreach (Type t in hierarchy)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.IsNotSerialized) continue;
                        if (!field.IsPublic && !field.IsDefined(typeof(UnityEngine.SerializeField))) continue;
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.Readable = property.Writable = true;
                        properties.Add(property);
                    }
                return properties;
            }

            /// <summary>A struct cannot be filled in its box through value providers, so a bagged struct gets a converter.</summary>
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                IPropertyBag bag = objectType.IsValueType ? PropertyBag.Get(objectType) : null;
                return bag != null ? new BaggedStructConverter(bag) : base.ResolveContractConverter(objectType);
            }
        }

        sealed class BagValueProvider : IValueProvider
        {
            readonly IUntypedProperty property;
            public BagValueProvider(IUntypedProperty property) { this.property = property; }
            public object GetValue(object target) => property.GetBoxed(target);
            public void SetValue(object target, object value) => property.SetBoxed(target, value);
        }

        sealed class BaggedStructConverter : JsonConverter
        {
            readonly IPropertyBag bag;
            public BaggedStructConverter(IPropertyBag bag) { this.bag = bag; }
            public override bool CanConvert(Type objectType) => objectType == bag.ContainerType;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                foreach (IUntypedProperty property in bag.Properties)
                {
                    writer.WritePropertyName(property.Name);
                    serializer.Serialize(writer, property.GetBoxed(value), property.ValueType);
                }
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                object container = existingValue ?? Activator.CreateInstance(bag.ContainerType);
                if (reader.TokenType == JsonToken.Null) return container;
                JObject json = JObject.Load(reader);
                foreach (IUntypedProperty property in bag.Properties)
                    if (!property.IsReadOnly && json.TryGetValue(property.Name, out JToken token))
                        container = property.SetBoxed(container, token.ToObject(property.ValueType, serializer));
                return container;
            }
        }
    }
}
