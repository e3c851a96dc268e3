/*
 * Drives the familiar screen: after the base Start it creates one FamiliarViewer per familiar from
 * FamiliarAPI and subscribes to the passive slot clicks. Opening refreshes the viewers and shows
 * the selected familiar; clicking a familiar selects it and refills the passive slots and XP bar,
 * and clicking a slot buys a talent level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using TalvoNo;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Familiars
{
   public class FamiliarUIController : UIController
   {
      public static FamiliarUIController Instance;
      private static FamiliarAPI API => FamiliarAPI.Instance;
      
      [SerializeField]
      private AnimationCurve[] curves = new AnimationCurve[3];
      [SerializeField]
      private Transform familiarContainer;
      [SerializeField]
      private Image xpBar;
      [SerializeField]
      private TMPro.TextMeshProUGUI levelTmp;
      [SerializeField] 
      private List<FamiliarPassiveViewer> passives;
      [SerializeField] 
      private FamiliarViewer familiarViewerPrefab;
      private readonly List<FamiliarViewer> _viewers = new();

      private void Awake()
      {
         Instance = this;
      }

      protected override IEnumerator Start()
      {
         yield return base.Start();

         foreach (Familiar familiar in API.Get())
         {
            FamiliarViewer viewer = Instantiate(familiarViewerPrefab,familiarContainer);
            viewer.Init(familiar);
            viewer.OnClicked += FamiliarOnClicked;
            _viewers.Add(viewer);
         }

         foreach (FamiliarPassiveViewer viewer in passives)
         {
            viewer.OnClicked += FamiliarTalentUpgrade;
         }
      }

      public override void Open()
      {
         base.Open();
         var list = API.Get();
         // Reuses viewers by index, so FamiliarAPI.Get must return the same familiars in the same
         // order as in Start.
         for (int i = 0; i < _viewers.Count; i++)
            _viewers[i].Init(list[i]);
         Familiar current = list.FirstOrDefault(familiar => familiar.id.Equals(FamiliarAPI.Instance.currentFamiliarSelected));

         if (current is { })
         {
            FamiliarOnClicked(current);
         }
      }

      private void FamiliarTalentUpgrade(Talent talent, FamiliarPassiveViewer viewer)
      {
         // Slot level picks both the curve and the currency, 1 gold, 2 nightshard, 3 bloodgem; the
         // cost matches the slot's displayed one, the curve at talentLevel + 2.
         AnimationCurve curve = curves[viewer.Level - 1];
         int talentCost = (int) curve.Evaluate(talent.talentLevel+2);
         int currency = viewer.Level switch
         {
            1 => ScarletSave.Instance.gold,
            2 => ScarletSave.Instance.nightshard,
            3 => ScarletSave.Instance.bloodgem,
            _ => 0
         };
         // Refused with an error sound when the currency is short or the talent is already at
         // level 4.
         if (currency < talentCost || talent.talentLevel >= 4)
         {
            JALMEFEN.Audio.AudioManager.Play("error", "ui");
            return;
         }
         // The max sound plays for the step from level 3 to 4.
         JALMEFEN.Audio.AudioManager.Play(talent.talentLevel==3 ? "talent-upgrade-max" : "talent-upgrade", "ui");
         switch (viewer.Level)
         {
            case 1:
               ScarletSave.Instance.gold -= talentCost;
               break;
            case 2:
               ScarletSave.Instance.nightshard -= talentCost;
               break;
            case 3:
               ScarletSave.Instance.bloodgem -= talentCost;
               break;
         }
         
         // The new level is registered in the save and the slot redrawn so its sprite and cost
         // follow.
         talent.talentLevel++;
         ScarletSave.Instance.RegisterTalent(talent.GetState(), false, true, true);
         viewer.Reload();
      }

      private void FamiliarOnClicked(Familiar familiar)
      {
         API.Select(familiar.id);
         FamiliarUpdate(familiar);
      }

      private void FamiliarUpdate(Familiar familiar)
      {
         for (int i = 0; i < passives.Count; i++)
         {
            // Slot i shows stage i's talent as level i + 1 with curves[i], so the record needs at
            // least as many stages as there are slots.
            passives[i].Init(familiar.record.stages[i].talent, i+1, familiar, curves[i]);
         }

         xpBar.fillAmount = familiar.CurrentLevelNormalization;
         levelTmp.text = $"LVL {familiar.CurrentLevel}";
      }
   }
}
