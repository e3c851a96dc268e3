using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Unlockables
{
    /// <summary>
    /// Shows an unlockable completed in the run on the results screen.
    /// </summary>
    public class UnlockableGOViewer : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;

        public void Init(ScarletUnlockable unlockable)
        {
            // Each field is optional, so a prefab can leave any of them out. The unlockable itself
            // must not be null.
            if (icon != null) icon.sprite = unlockable.completeSprite;
            if (title != null) title.text = unlockable.Title;
            if (description != null) description.text = unlockable.Description;
        }
    }
}
