/*
 * Shows one familiar in a list with its current sprite and name, or "???" in the locked colour
 * when locked, marks it while it is FamiliarAPI's current selection, and depending on its flags
 * raises OnClicked on click or opens a familiar tooltip on selection.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JALMEFEN.UI.Tooltip;

namespace GartaRel.Familiars
{
   public class FamiliarViewer : MonoBehaviour
   {
      [SerializeField] 
      private bool hasEquip = true; 
      [SerializeField]
      private bool hasTooltip = false;
      [SerializeField]
      private Color unlockedTextColor;
      [SerializeField]
      private Color lockedTextColor;
      [SerializeField]
      private Image bgLocked;
      [SerializeField]
      private Image icon;
      [SerializeField] 
      private TextMeshProUGUI nameTmp;
      [SerializeField]
      private GameObject equipped;
      [SerializeField]
      private JALMEFEN.UI.PXButton button;
      
      private Familiar _familiar;
      public event Action<Familiar> OnClicked;

      private void Awake()
      {
         // The flags are read only here, so changing them later does not change the listeners.
         if(hasEquip)
            button.pointerClick.action.AddListener(ClickBehaviour);
         if (hasTooltip)
         {
            button.select.action.AddListener(SelectBehaviour);
         }
      }

      private void Update()
      {
         if (equipped != null)
         {
            // Checked every frame, so the mark follows selections made elsewhere; it reads
            // _familiar.id and so depends on Init having set a familiar.
            equipped.SetActive(FamiliarAPI.Instance.currentFamiliarSelected.Equals(_familiar.id));
         }
      }

      public void Init(Familiar f)
      {
         _familiar = f;

         // A null familiar leaves an empty slot that cannot be pressed.
         if (_familiar == null)
         {
            icon.enabled = false;
            button.interactable = false;
            return;
         }
         bool unlocked = _familiar.unlocked;
         icon.sprite = _familiar.currentSprite;
         icon.enabled = true;
         button.interactable = unlocked;
         if (bgLocked != null) bgLocked.gameObject.SetActive(!unlocked);

         // Name and colour are set only when the viewer has a name text.
         if (nameTmp == null) return;
         nameTmp.text = unlocked ? _familiar.Name : "???"; 
         nameTmp.color = unlocked ? unlockedTextColor : lockedTextColor; 
      }

      private void ClickBehaviour()
      {
         OnClicked?.Invoke(_familiar);
      }
      
      private void SelectBehaviour()
      {
         if (_familiar == null)
         {
            return;
         }
         TooltipManager.Instance.Open("familiar", transform as RectTransform);
         TooltipManager.Instance.SendData(_familiar);
      }
   }
}
