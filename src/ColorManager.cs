/*
 * A persistent singleton that maps string keys to colors and rewrites rich-text color tags whose
 * value is a key into hex form. ReplaceColorTags splits text on the tag opener and resolves each
 * key through GetKeyHex and GetKeyColor, then rejoins the pieces. Lookups fall back to a
 * lowercased, space-stripped key.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

public class ColorManager : SerializedMonoBehaviour
{
    public static ColorManager Instance;
    public void Awake()
    {
        // A later copy destroys its own GameObject, so the first instance survives scene loads.
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
        
    [SerializeField]
    Dictionary<string, Color> colorDict = new Dictionary<string, Color>();

    public string ReplaceKeyWithColor(string _string, string _key)
    {
        return _string.Replace( _key, GetKeyHex(_key));
    }
    
    public string GetKeyHex(string _key)
    {
        // Keys already starting with '#' pass through unchanged. White counts as "not found" here
        // and triggers the normalized retry, so "Fire Red" can match "firered".
        if(!_key.StartsWith("#"))
            return "#" + ColorUtility.ToHtmlStringRGB(GetKeyColor(_key) == Color.white ? GetKeyColor(_key.ToLower().Replace(" ", "")) : GetKeyColor(_key));
        return _key;
    }
    
    public Color GetKeyColor(string _key)
    {
        // The exact key is used unless it is missing or maps to white; then the lowercased,
        // space-free key is tried, with white as the default.
        if (colorDict.GetValueOrDefault(_key, Color.white) != Color.white)
        {
            return colorDict.GetValueOrDefault(_key, Color.white);
        }
        else
        {
            return colorDict.GetValueOrDefault(_key.ToLower().Replace(" ",""), Color.white);
        }
    }

    public string ReplaceColorTags(string _text)
    {
        if (_text == null) return "";
        var splitString = _text.Split("<color"); //replaces text from the text library with its proper color
        var combined = "";
        if(_text.StartsWith("<color"))
            combined += "<color";
        // The result starts with the text before the first tag; each later piece is re-prefixed
        // with "<color" in the loop.
        combined = splitString[0];
        int index = 0;
                
        foreach (var item in splitString)
        {
            if (item.StartsWith("="))
            {
                int bracketIndex = (item.IndexOf(">"));
                
                // Example: the piece "=red>Hit" has bracketIndex 4 and key "red". Replacing it
                // inside "red>" yields "#RRGGBB>", so the piece becomes "=#RRGGBB>Hit".
                splitString[index] = "=" + Instance.ReplaceKeyWithColor(item.Substring(1, bracketIndex), item.Substring(1, bracketIndex-1))
                                     + item.Substring( (bracketIndex + 1 ), (item.Length - bracketIndex -1));
                
            }
            
            if (index > 0)
            {
                combined += "<color" + splitString[index];
            }
            index++;
        }
        if(splitString.Length != 0)
        return combined;
        return _text;
    }
}
