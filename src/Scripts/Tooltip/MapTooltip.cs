using JALMEFEN.DialogueSystem;
using TMPro;

namespace JALMEFEN.UI.Tooltip
{
    public class MapTooltip : TooltipController
    {
        public TextMeshProUGUI description;
        public string[] mapsId = new string[5];
        public string[] mapsDescription = new string[5];
    }
}
