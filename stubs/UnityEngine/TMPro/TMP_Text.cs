// Stand-in for TextMeshPro's text components (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : MaskableGraphic
    {
        private string shownText = "";
        private int visibleCharacters = 99999;
        private float maxFontSize = 72f;

        public string text
        {
            get { return shownText; }
            // Only stores the string; TextMeshPro also marks its mesh and layout for rebuilding.
            set { shownText = value; }
        }

        public int maxVisibleCharacters
        {
            get { return visibleCharacters; }
            set { visibleCharacters = value; }
        }

        public float fontSizeMax
        {
            get { return maxFontSize; }
            set { maxFontSize = value; }
        }
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TextMeshPro : TMP_Text { }
}
