// Stand-in for TextMeshPro (TMPro): text components that keep what they are told and lay their text out in a plain measure (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Numbered as TextMeshPro's (horizontal flags in the low byte, vertical in the high one), so serialized values match.</summary>
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514 }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
    }

    public struct TMP_LinkInfo
    {
        internal string id;
        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        /// <summary>The characters left once the rich-text tags are taken out.</summary>
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>
    /// The text graphic. Its layout is a plain measure, not a font's: each character is half an em wide and each line one
    /// em high (an em is fontSize, in the units of the text's rect), and word wrapping breaks lines at the rect's width.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex("<[^<>]*>");
        static readonly Regex Link = new Regex("<link=\"?([^\">]*)\"?>");

        string content = "";

        public string text { get => content; set => content = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMax { get; set; } = 72f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public bool isOrthographic { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;

        protected virtual float unitsPerEm => fontSize;

        public TMP_TextInfo textInfo => Layout(out _);

        /// <summary>The box of the laid out text, in local space.</summary>
        public Bounds bounds
        {
            get
            {
                Layout(out Vector2 size);
                Rect r = rectTransform != null ? rectTransform.rect : default;
                int horizontal = (int)alignment & 0xFF, vertical = (int)alignment & 0xFF00;
                float x = horizontal == 1 ? r.x : horizontal == 2 ? r.x + (r.width - size.x) / 2f : r.x + r.width - size.x;
                float y = vertical == 256 ? r.y + r.height - size.y : vertical == 512 ? r.y + (r.height - size.y) / 2f : r.y;
                return new Bounds(new Vector3(x + size.x / 2f, y + size.y / 2f), new Vector3(size.x, size.y));
            }
        }

        /// <summary>Width of the widest line and height of all lines.</summary>
        public Vector2 GetRenderedValues()
        {
            Layout(out Vector2 size);
            return size;
        }

        public virtual void ForceMeshUpdate() { }

        TMP_TextInfo Layout(out Vector2 size)
        {
            var links = Link.Matches(content).Cast<Match>().Select(m => new TMP_LinkInfo { id = m.Groups[1].Value }).ToArray();
            string plain = Tag.Replace(content, "");
            float advance = unitsPerEm / 2f;
            float width = enableWordWrapping && rectTransform != null ? rectTransform.rect.width : float.PositiveInfinity;
            int maxChars = Math.Max(1, (int)Math.Floor(width / advance));
            var lines = new List<int>();
            foreach (string line in plain.Split('\n'))
            {
                var current = new StringBuilder();
                foreach (string word in line.Split(' '))
                {
                    if (current.Length > 0 && current.Length + 1 + word.Length > maxChars)
                    {
                        lines.Add(current.Length);
                        current.Clear();
                    }
                    else if (current.Length > 0) current.Append(' ');
                    current.Append(word);
                }
                lines.Add(current.Length);
            }
            int lineCount = plain.Length == 0 ? 0 : lines.Count;
            size = new Vector2(lineCount == 0 ? 0f : lines.Max() * advance, lineCount * unitsPerEm);
            return new TMP_TextInfo { characterCount = plain.Length, lineCount = lineCount, linkCount = links.Length,
                characterInfo = plain.Select(c => new TMP_CharacterInfo { character = c }).ToArray(), linkInfo = links };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The text in the world: its mesh (bounds only) is given to the MeshRenderer at each ForceMeshUpdate and LateUpdate; sizes are a tenth of fontSize.</summary>
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer => GetComponent<MeshRenderer>();
        public int sortingOrder { get => renderer.sortingOrder; set => renderer.sortingOrder = value; }
        public int sortingLayerID { get => renderer.sortingLayerID; set => renderer.sortingLayerID = value; }

        protected override float unitsPerEm => fontSize / 10f;

        public override void ForceMeshUpdate()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter.sharedMesh == null) filter.sharedMesh = new Mesh { name = "TextMeshPro Mesh" };
            filter.sharedMesh.bounds = bounds;
        }

        void LateUpdate() => ForceMeshUpdate();
    }

    public class TMP_InputField : Selectable
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }
}
