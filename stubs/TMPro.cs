// Stand-in for TextMeshPro (TMPro): only the members that the sample manager, its example and its tests
// call. Nothing is drawn; the text keeps its string and colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; }
        public Color color { get; set; }
    }

    public class TMP_InputField : Behaviour
    {
    }
}
