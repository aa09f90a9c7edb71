// Stand-in for the Unity engine: Font, TextMesh and CharacterInfo. There are no font files: glyph metrics
// are computed from the font size (a plain proportional face) so text can be measured and laid out.
using System;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public static event Action<Font> textureRebuilt;

        public Font() : this("Arial") { }
        public Font(string name)
        {
            this.name = name;
            fontSize = 16;
        }

        public Material material { get; set; }
        public bool dynamic { get { return true; } }
        public int fontSize { get; private set; }
        public int ascent { get { return (int)Math.Round(fontSize * 0.8f); } }
        public int lineHeight { get { return (int)Math.Round(fontSize * 1.15f); } }
        public string[] fontNames { get; set; } = new string[0];
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            Font f = new Font(fontname);
            f.fontSize = size;
            return f;
        }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            Font f = CreateDynamicFontFromOSFont(fontnames.Length > 0 ? fontnames[0] : "Arial", size);
            f.fontNames = fontnames;
            return f;
        }
        /// <summary>
        /// Fixed list in this stub; Unity returns the names of the fonts installed on the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() { return new[] { "Arial" }; }

        public bool HasCharacter(char c) { return !char.IsControl(c) || c == '\t'; }

        public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0, FontStyle.Normal); }
        public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }
        /// <summary>
        /// Empty in this stub, so glyphs are never added to a texture and textureRebuilt is never
        /// raised; in Unity this call renders the characters into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
        /// <summary>
        /// Returns true for any non-control character even if it was never requested, unlike Unity,
        /// which gives false for a character not yet in the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size > 0 ? size : fontSize;
            info = new CharacterInfo();
            info.index = ch;
            info.size = size;
            info.style = style;
            if (!HasCharacter(ch)) return false;
            float width = WidthFactor(ch) * ((style & FontStyle.Bold) != 0 ? 1.1f : 1f);
            int advance = (int)Math.Round(s * width);
            info.advance = advance;
            info.minX = 0;
            info.maxX = char.IsWhiteSpace(ch) ? 0 : advance;
            info.minY = char.IsWhiteSpace(ch) ? 0 : -(int)Math.Round(s * 0.2f);
            info.maxY = char.IsWhiteSpace(ch) ? 0 : (int)Math.Round(s * 0.8f);
            return true;
        }

        static float WidthFactor(char c)
        {
            if (c == ' ') return 0.28f;
            if (c == '\t') return 1.12f;
            if ("il.,:;'|!".IndexOf(c) >= 0) return 0.28f;
            if ("fjrt()[]{}\"".IndexOf(c) >= 0) return 0.36f;
            if ("mwMW@".IndexOf(c) >= 0) return 0.85f;
            if (char.IsUpper(c) || char.IsDigit(c)) return 0.64f;
            if (c > 0x2E80) return 1f;
            return 0.55f;
        }
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
        public int minX { get; set; }
        public int maxX { get; set; }
        public int minY { get; set; }
        public int maxY { get; set; }
        public int glyphWidth { get { return maxX - minX; } }
        public int glyphHeight { get { return maxY - minY; } }
        public int bearing { get { return minX; } }
        public Vector2 uvBottomLeft { get; set; }
        public Vector2 uvBottomRight { get; set; }
        public Vector2 uvTopLeft { get; set; }
        public Vector2 uvTopRight { get; set; }
    }

    [Flags]
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float offsetZ { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public Color color { get; set; } = Color.white;
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
