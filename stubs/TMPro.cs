// Stand-in for TextMesh Pro (TMPro): text components that keep their text; nothing is drawn.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text { }
}
