// Stand-in for Unity's UIElements style values: inline style properties as StyleX wrappers (keyword Null while unset), plus the enums they hold.
using System;

namespace UnityEngine.UIElements
{
    public enum StyleKeyword
    {
        Undefined,
        Null,
        Auto,
        None,
        Initial,
    }

    public enum DisplayStyle
    {
        Flex,
        None,
    }

    public enum Visibility
    {
        Visible,
        Hidden,
    }

    // A length in pixels.
    public struct Length
    {
        /// <summary>
        /// Unity's Length also carries a unit, such as pixel or percent. This one keeps only the
        /// number, so percent sizes cannot be expressed.
        /// </summary>
        public Length(float value)
        {
            this.value = value;
        }

        public float value { get; set; }

        public static implicit operator Length(float value) => new Length(value);
    }

    public struct Translate
    {
        public Translate(Length x, Length y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Translate(Length x, Length y) : this(x, y, 0f)
        {
        }

        public Length x { get; set; }
        public Length y { get; set; }
        public float z { get; set; }
    }

    public struct Background
    {
        public Sprite sprite { get; set; }

        public static Background FromSprite(Sprite s) => new Background { sprite = s };
    }

    public struct FontDefinition
    {
        public Font font { get; set; }

        public static FontDefinition FromFont(Font f) => new FontDefinition { font = f };
    }

    // The StyleX wrappers: a value, or a keyword that says how the property is (not) set.
    public struct StyleLength
    {
        public StyleLength(Length v) : this() => value = v;
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(StyleKeyword keyword) : this() => this.keyword = keyword;

        public Length value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword keyword) => new StyleLength(keyword);
    }

    public struct StyleFloat
    {
        public StyleFloat(float v) : this() => value = v;
        public StyleFloat(StyleKeyword keyword) : this() => this.keyword = keyword;

        public float value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword keyword) => new StyleFloat(keyword);
    }

    public struct StyleColor
    {
        public StyleColor(Color v) : this() => value = v;
        public StyleColor(StyleKeyword keyword) : this() => this.keyword = keyword;

        public Color value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword keyword) => new StyleColor(keyword);
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public StyleEnum(T v) : this() => value = v;
        public StyleEnum(StyleKeyword keyword) : this() => this.keyword = keyword;

        public T value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword keyword) => new StyleEnum<T>(keyword);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);

        public bool Equals(StyleEnum<T> other) => keyword == other.keyword && value.Equals(other.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
    }

    public struct StyleBackground
    {
        public StyleBackground(Background v) : this() => value = v;
        public StyleBackground(Sprite v) : this(Background.FromSprite(v)) { }
        public StyleBackground(StyleKeyword keyword) : this() => this.keyword = keyword;

        public Background value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleBackground(StyleKeyword keyword) => new StyleBackground(keyword);
    }

    public struct StyleTranslate
    {
        public StyleTranslate(Translate v) : this() => value = v;
        public StyleTranslate(StyleKeyword keyword) : this() => this.keyword = keyword;

        public Translate value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleTranslate(Translate v) => new StyleTranslate(v);
        public static implicit operator StyleTranslate(StyleKeyword keyword) => new StyleTranslate(keyword);
    }

    public struct StyleFontDefinition
    {
        public StyleFontDefinition(FontDefinition v) : this() => value = v;
        public StyleFontDefinition(StyleKeyword keyword) : this() => this.keyword = keyword;

        public FontDefinition value { get; set; }
        public StyleKeyword keyword { get; set; }

        public static implicit operator StyleFontDefinition(FontDefinition v) => new StyleFontDefinition(v);
        public static implicit operator StyleFontDefinition(StyleKeyword keyword) => new StyleFontDefinition(keyword);
    }

    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleFloat opacity { get; set; }
        StyleLength left { get; set; }
        StyleLength top { get; set; }
        StyleLength width { get; set; }
        StyleLength height { get; set; }
        StyleLength fontSize { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleTranslate translate { get; set; }
        StyleFontDefinition unityFontDefinition { get; set; }
    }

    public interface IResolvedStyle
    {
        float marginTop { get; }
        float marginBottom { get; }
    }

    // An element's inline style; the position and size properties feed its layout.
    internal sealed class InlineStyle : IStyle
    {
        private readonly VisualElement owner;
        private StyleLength left = StyleKeyword.Null, top = StyleKeyword.Null, width = StyleKeyword.Null, height = StyleKeyword.Null;

        public InlineStyle(VisualElement owner)
        {
            this.owner = owner;
        }

        public StyleEnum<DisplayStyle> display { get; set; } = StyleKeyword.Null;
        public StyleEnum<Visibility> visibility { get; set; } = StyleKeyword.Null;
        public StyleFloat opacity { get; set; } = StyleKeyword.Null;
        public StyleLength fontSize { get; set; } = StyleKeyword.Null;
        public StyleBackground backgroundImage { get; set; } = StyleKeyword.Null;
        public StyleColor unityBackgroundImageTintColor { get; set; } = StyleKeyword.Null;
        /// <summary>
        /// translate is only stored here. In Unity it shifts worldBound and picking, but in this
        /// stub it has no effect on an element's position.
        /// </summary>
        public StyleTranslate translate { get; set; } = StyleKeyword.Null;
        public StyleFontDefinition unityFontDefinition { get; set; } = StyleKeyword.Null;

        /// <summary>
        /// Setting one of these four sends GeometryChangedEvent at once if the rect changed. Unity
        /// sends that event only after its next layout pass.
        /// </summary>
        StyleLength IStyle.left { get => left; set { left = value; owner.LayoutInputChanged(); } }
        StyleLength IStyle.top { get => top; set { top = value; owner.LayoutInputChanged(); } }
        StyleLength IStyle.width { get => width; set { width = value; owner.LayoutInputChanged(); } }
        StyleLength IStyle.height { get => height; set { height = value; owner.LayoutInputChanged(); } }

        // A pixel value set inline, or NaN.
        public static float Pixels(StyleLength s) =>
            s.keyword == StyleKeyword.Undefined ? s.value.value : float.NaN;

        public Rect Apply(Rect r)
        {
            float v;
            if (!float.IsNaN(v = Pixels(left))) r.x = v;
            if (!float.IsNaN(v = Pixels(top))) r.y = v;
            if (!float.IsNaN(v = Pixels(width))) r.width = v;
            if (!float.IsNaN(v = Pixels(height))) r.height = v;
            return r;
        }
    }

    /// <summary>
    /// Every element shares this one instance and reads zero margins. Unity resolves margins per
    /// element from its inline and stylesheet styles.
    /// </summary>
    internal sealed class ResolvedStyle : IResolvedStyle
    {
        public static readonly ResolvedStyle Instance = new ResolvedStyle();

        public float marginTop => 0f;
        public float marginBottom => 0f;
    }
}
