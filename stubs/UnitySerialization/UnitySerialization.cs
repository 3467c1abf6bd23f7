// Stand-in for Unity.Serialization (JSON): the adapter types src/'s AssetReferenceDialogueDataAdapter implements. Nothing calls
// JsonSerialization (the save system serializes through Newtonsoft.Json itself), so no adapter is run and no view is made.
namespace Unity.Serialization
{
    // src/ imports this namespace and uses nothing from it directly; a namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker { }
}

namespace Unity.Serialization.Json.Adapters
{
    public interface IJsonAdapter<TValue>
    {
        void Serialize(JsonStringBuffer writer, TValue value);
        TValue Deserialize(SerializedValueView view);
    }
}

namespace Unity.Serialization.Json
{
    /// <summary>The text an adapter writes in place of a value.</summary>
    public class JsonStringBuffer
    {
        readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
        public void Write(string value) => builder.Append(value);
        public override string ToString() => builder.ToString();
    }

    /// <summary>A read-only view of one value of the parsed JSON, given to adapters.</summary>
    public readonly struct SerializedValueView
    {
        readonly string text;
        public SerializedStringView AsStringView() => new SerializedStringView(text);
    }

    public readonly struct SerializedStringView
    {
        readonly string value;
        internal SerializedStringView(string value) { this.value = value; }
        public override string ToString() => value;
    }
}
