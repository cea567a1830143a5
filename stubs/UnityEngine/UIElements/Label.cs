// Stand-in for Unity's UIElements TextElement and Label: the text, and a plain size estimate for it.
using System.Text.RegularExpressions;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";

        // Each character half the font size wide, each line 1.2 font sizes tall, words wrapped at the width when it is AtMost/Exactly.
        public Vector2 MeasureTextSize(string textToMeasure, float width, MeasureMode widthMode, float height, MeasureMode heightMode)
        {
            float size = InlineStyle.Pixels(style.fontSize);
            if (float.IsNaN(size)) size = 12f;
            float charWidth = size * 0.5f;
            bool wrap = widthMode != MeasureMode.Undefined && width > 0f;
            float widest = 0f;
            int lines = 0;
            foreach (string paragraph in Regex.Replace(textToMeasure ?? "", "<[^>]*>", "").Split('\n'))
            {
                float line = 0f;
                lines++;
                foreach (string word in paragraph.Split(' '))
                {
                    // At size 12, width 40 AtMost and height Undefined, "hello world" wraps
                    // because the second word would end at 66, giving 30 by 28.8; Unity measures
                    // real glyphs instead.
                    float w = word.Length * charWidth, next = line > 0f ? line + charWidth + w : w;
                    if (wrap && line > 0f && next > width)
                    {
                        widest = Mathf.Max(widest, line);
                        lines++;
                        line = w;
                    }
                    else line = next;
                }
                widest = Mathf.Max(widest, line);
            }
            if (widthMode == MeasureMode.Exactly) widest = width;
            float tall = lines * size * 1.2f;
            if (heightMode == MeasureMode.Exactly) tall = height;
            else if (heightMode == MeasureMode.AtMost) tall = Mathf.Min(tall, height);
            return new Vector2(widest, tall);
        }
    }

    public class Label : TextElement
    {
        public Label() : this("")
        {
        }

        public Label(string text)
        {
            this.text = text;
        }
    }
}
