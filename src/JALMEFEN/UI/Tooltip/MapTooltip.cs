/*
 * Shows a localized map description picked by integer index into the parallel mapsId and
 * mapsDescription arrays. The data must be a boxed int, or the cast throws.
 */
using TMPro;

namespace JALMEFEN.UI.Tooltip
{
    public class MapTooltip : TooltipController
    {
        public TextMeshProUGUI description;
        public string[] mapsId = new string[5];
        public string[] mapsDescription = new string[5];

        public override void ReceiveData<T>(T data)
        {
            var index = (int)(object)data;
            description.text = Language.Intl.Get(mapsId[index], mapsDescription[index]);
        }
    }
}
