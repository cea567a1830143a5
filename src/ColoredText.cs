/*
 * Pairs a string with a color and renders it as a rich-text color tag: red "Hi" becomes
 * <color=#FF0000>Hi</color>. The implicit conversion lets an instance be passed wherever a string
 * is expected.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;
using Color = UnityEngine.Color;
using ColorUtility = UnityEngine.ColorUtility;

public class ColoredText
{
    public ColoredText(string text, Color color)
    {
        this.text = text;
        this.color = color;

    }

    readonly string text;
    readonly Color color;
    
    public static implicit operator string(ColoredText cText)
    {
        return cText.ToString();
    }

    public override string ToString()
    {
        var htmlColor = ColorUtility.ToHtmlStringRGB(color);
        return $"<color=#{htmlColor}>{text}</color>";
    }

}
