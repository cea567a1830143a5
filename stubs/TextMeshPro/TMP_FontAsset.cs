// Stand-in for TextMesh Pro's TMPro.TMP_Asset and TMP_FontAsset: a font asset and the font file it was built from.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
        [SerializeField] private Font m_SourceFontFile;

        public Font sourceFontFile
        {
            get => m_SourceFontFile;
            set => m_SourceFontFile = value;
        }
    }
}
