// Stand-in for the Unity engine: Shader ids, Material, MaterialPropertyBlock, textures, Sprite and TextAsset (values kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores material and property-block values in dictionaries keyed by Shader.PropertyToID ids;
    /// textures keep only their sizes and pixels, and nothing is drawn or sent to a GPU.
    /// </summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same id for the same name, a new one for each new name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>The values set on a material or property block, by Shader.PropertyToID.</summary>
    internal sealed class PropertySheet
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        internal T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;
        internal void CopyFrom(PropertySheet other)
        {
            values.Clear();
            foreach (var pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    public class Material : Object
    {
        internal readonly PropertySheet sheet = new PropertySheet();

        /// <summary>
        /// The shader argument is ignored in this stub, unlike Unity, where it becomes the
        /// material's shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            sheet.CopyFrom(source.sheet);
        }

        public void SetFloat(string name, float value) => sheet.values[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => sheet.Get<float>(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture value) => sheet.values[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(int id) => sheet.Get<Texture>(id);
        public bool HasTexture(int id) => sheet.Get<Texture>(id) != null;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet sheet = new PropertySheet();

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => sheet.values[id] = value;
        public void SetColor(int id, Color value) => sheet.values[id] = value;
        public void SetVector(string name, Vector4 value) => sheet.values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => sheet.values[Shader.PropertyToID(name)] = value;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public enum RenderTextureFormat { ARGB32 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Rect and pivot are ignored here, unlike Unity, which uses them for the sprite's area and
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }
}
