/*
 * Fills a weapon tooltip from a Talent with its name, sub-type, a physical or magical damage icon
 * and a level-dependent description. It also shows one pooled FusionViewer for each talent
 * Shuffler returns as a fusion pair. Viewers from the previous call are despawned first, so
 * repeated calls replace them rather than adding more.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using TalvoNo;
using GartaRel;
using GartaRel.UI;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALMEFEN.UI.Tooltip
{
    public class WeaponTooltip : TooltipController
    {
        public Sprite physicSprite;
        public Sprite magicSprite;

        public TextMeshProUGUI weaponName;
        public TextMeshProUGUI weaponType;
        public TextMeshProUGUI weaponDescription;
        public Image damageTypeImage;

        public Transform viewerContainer;
        public FusionViewer weaponViewer;

        private Talent _talent;
        private readonly List<FusionViewer> _viewers = new List<FusionViewer>();

        public override void ReceiveData<T>(T data)
        {
            if (!(data is Talent talent))
            {
                TooltipManager.Instance.Close();
                return;
            }

            _talent = talent;
            weaponName.text = _talent.TalentName;
            weaponType.text = _talent.TalentSubType();
            damageTypeImage.sprite = _talent.TalentHitType() == JALMEFEN.Skills.HitboxType.Physical
                ? physicSprite
                : magicSprite;

            // Talents with a SkillNonRegular action ask for the description at level -1, and if
            // that throws, level 0 is used instead. Other talents use their current talentLevel.
            if (_talent.actions.FirstOrDefault(a => a is SkillNonRegular) as SkillNonRegular)
            {
                try
                {
                    weaponDescription.text = _talent.GetDescription(-1);
                }
                catch (System.Exception e)
                {
                    weaponDescription.text = _talent.GetDescription(0);
                }
                
            }
            else
            {
                weaponDescription.text = _talent.GetDescription(_talent.talentLevel);
            }

            // _viewers tracks what this tooltip spawned so that it can be returned to the pool.
            foreach (var viewer in _viewers)
            {
                LeanPool.Despawn(viewer);
            }

            _viewers.Clear();

            var pair = Shuffler.Instance.GetAFusionPair(_talent);
            // Show No weapon possible to pair
            viewerContainer.gameObject.SetActive(pair.Count > 0);
            
            foreach (var talNeeded in pair)
            {
                // With worldPositionStays set to false, each viewer takes its place inside the
                // container instead of keeping the prefab's world position.
                var viewer = LeanPool.Spawn(weaponViewer, viewerContainer, false);
                viewer.Init(talNeeded);
                _viewers.Add(viewer);
            }
        }
    }
}
