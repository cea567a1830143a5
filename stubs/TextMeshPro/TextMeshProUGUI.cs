// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: the uGUI text component.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
