/*
 * Shows one talent as a buff or debuff icon. Init copies the talent's icon, picks the background
 * sprite from its maleficent flag, and writes the counter as text only when it is above zero.
 * Selecting the button opens the "buff" tooltip anchored to this transform and sends it the stored
 * talent.
 */
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class BuffViewer : MonoBehaviour
    {
        [SerializeField] private Sprite buffBg;
        [SerializeField] private Sprite debuffBg;
        [SerializeField] private Image icon;
        [SerializeField] private Image bg;
        [SerializeField] private TextMeshProUGUI countTMP;
        [SerializeField] private PXButton button;
        
        /// <summary>
        /// Read only inside Init to build the count label; a value of zero or less leaves the label
        /// empty.
        /// </summary>
        [HideInInspector] public int counter;
        [HideInInspector] public Talent talent;

        private void Awake()
        {
            button.select.action.AddListener(OnTalentSelected);
        }

        public void Init(Talent t)
        {
            // A null talent leaves the stored talent and the current display unchanged.
            if (t == null)
            {
                return;
            }
            talent = t;
            icon.sprite = talent.icon;
            countTMP.text = counter > 0 ? counter.ToString() : "";
            bg.sprite = t.isMaleficentEffect ? debuffBg : buffBg;
        }

        private void OnTalentSelected()
        {
            TooltipManager.Instance.Open("buff", (RectTransform)transform);
            TooltipManager.Instance.SendData(talent);
        }
    }

}
