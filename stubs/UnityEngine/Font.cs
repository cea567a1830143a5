// Stand-in for Unity's UnityEngine.Font: a font file asset (used as TMP_FontAsset's source).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
