/*
 * Small serializable holders used by SkinData. The sprite and color pairs return the shadow
 * variant only when it is asked for and set, otherwise the normal one. SkinSFX pairs a clip with a
 * volume from 0 to 1.
 */
using UnityEngine;

[System.Serializable]
public class SkinPair
{
    public Sprite Sprite;
    public Sprite SpriteShadow;

    public Sprite Get(bool isShadow)
    {
        if (isShadow && SpriteShadow != null)
        {
            return SpriteShadow;
        }

        return Sprite;
    }
}

[System.Serializable]
public class SkinSFX
{
    public AudioClip AudioClip;

    [Range(0f, 1f)] public float Volume = 1f;
}

[System.Serializable]
public class SkinColor
{
    public Color ColorNormal = Color.white;
    /// <summary>
    /// Color.clear marks that there is no shadow color, so asking for the shadow variant then
    /// returns ColorNormal.
    /// </summary>
    public Color ColorShadow = Color.clear;

    public Color Get(bool isShadow)
    {
        if (isShadow && ColorShadow != Color.clear)
        {
            return ColorShadow;
        }

        return ColorNormal;
    }
}
