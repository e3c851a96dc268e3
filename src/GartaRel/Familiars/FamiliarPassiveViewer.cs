/*
 * Shows one familiar talent slot, locked unless the familiar's level reaches the slot's level,
 * with the talent's saved level, icon and next upgrade cost, and reports clicks through OnClicked
 * so the controller can handle the purchase. Init stores the slot data and Reload redraws it,
 * which also serves after an upgrade.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.UI;
using TalvoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Familiars
{
   public class FamiliarPassiveViewer : MonoBehaviour
   {
      [SerializeField]
      private Image bgLocked;
      [SerializeField]
      private Image icon;
      [SerializeField]
      private Image level;
      [SerializeField]
      private PXButton button;
      [SerializeField]
      private TextMeshProUGUI nameTmp;
      [SerializeField]
      private TextMeshProUGUI descriptionTmp;
      [SerializeField]
      private TextMeshProUGUI costTmp;
      [SerializeField]
      private List<Sprite> levelSprites;
      
      private AnimationCurve _costCurve;
      
      private Talent _talent;
      private Familiar _familiar;
      private int _level;
      public event Action<Talent, FamiliarPassiveViewer> OnClicked;

      public int Level => _level;

      private void Awake()
      {
         button.pointerClick.action.AddListener(OnClickedBehaviour);
      }

      private void OnClickedBehaviour()
      {
         OnClicked?.Invoke(_talent, this);
      }

      public void Init(Talent t,int l, Familiar f, AnimationCurve c)
      {
         _talent = t;
         _familiar = f;
         _level = l;
         _costCurve = c;

         Reload();
      }

      public void Reload()
      {
         bool unlocked = _level <= _familiar.CurrentLevel;
         Dictionary<string, TalentState> list = ScarletSave.Instance.characterTalents;
         // Falls back to talent level 0 when the save has no entry for this talent.
         _talent.talentLevel = list.TryGetValue(_talent.id, out TalentState state) ? state.talentLevel : 0;
         bgLocked.gameObject.SetActive(!unlocked);
         button.interactable = unlocked;
         icon.sprite = _talent.icon;
         nameTmp.text = _talent.TalentName;
         descriptionTmp.text = _talent.ToString();
         // levelSprites is indexed by talent level 0 to 4, so it needs five entries; below level 4
         // the cost is the curve at talentLevel + 2, e.g. at 2 for a level-0 talent.
         level.sprite = levelSprites[_talent.talentLevel];
         costTmp.text = _talent.talentLevel == 4 ? "---" : ((int) _costCurve.Evaluate(_talent.talentLevel+2)).ToString();
      }
   }
}
