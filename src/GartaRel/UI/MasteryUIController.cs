/*
 * Builds the in-game mastery and talent display whenever an "UpdateMastery" message arrives. Each
 * MasteryUISet ties one talent subtype to a layout container and remembers the viewers already
 * spawned for it. This lets repeated updates add only what is new and never duplicate a viewer.
 * The listener lives from Awake to OnDestroy, and the loyalty system and the hero's talent proxy
 * are cached in Start.
 */
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using JALMEFEN.UI.Layout;
using TalvoNo;
using GartaRel.Talents;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.UI
{
    [System.Serializable]
    public class MasteryUISet
    {
        public TalentSubtype type;
        public PXLayout container;
        /// <summary>
        /// Set at runtime by MasteryUIController, which holds at most one mastery viewer per set.
        /// </summary>
        [HideInInspector] public MasteryViewer masteryViewer;
        [HideInInspector] public List<InGameTalentViewer> talentViewers;
    }
    public class MasteryUIController : MonoBehaviour
    {
        [SerializeField] private bool useCustomContainer;
        [SerializeField] private MasteryViewer masteryViewerPrefab;
        [SerializeField] private InGameTalentViewer talentViewerPrefab;
        [SerializeField] private PXLayout main;
        [SerializeField] private List<MasteryUISet> loyaltyList;
        [SerializeField] private Transform container;
        private LoyaltySystem _loyalty;
        private TalentProxy _proxy;
        private void Awake()
        {
            // Registered in Awake, so the matching removal in OnDestroy keeps the dispatcher from
            // calling a destroyed object.
            MessageDispatcher.AddListener("UpdateMastery", UpdateLayout);
        }

        private void OnDestroy()
        {
            MessageDispatcher.RemoveListener("UpdateMastery", UpdateLayout);
        }

        private void Start()
        {
            _loyalty = LoyaltySystem.Instance;
            _proxy = Hero.Instance.TalentProxy;
        }

        private void UpdateLayout(IMessage rmessage)
        {
            // Goes through active loyalties in type order. A set gets a mastery viewer only if its
            // type matches and it has none yet.
            foreach (var loyalty in _loyalty.Loyalties.Where(l => l.Active).OrderBy(l => l.type))
            {
                var exists = loyaltyList.FirstOrDefault(l => l.type == loyalty.type);
                
                if (exists == null || exists.masteryViewer != null) continue;
                // With useCustomContainer, every viewer goes under one shared container instead of
                // its subtype's layout.
                exists.masteryViewer = Instantiate(masteryViewerPrefab, useCustomContainer ? container : exists.container.transform);
                exists.masteryViewer.Init(loyalty.Mastery);
            }
            // Skips null entries, weapon and fusion talents, and the None, Loyalty and Cursed
            // subtypes. The rest are ordered by subtype.
            foreach (var talent in _proxy.talents.Where(t => t != null && 
                                                             t.talentType != TalentType.Weapon && 
                                                             t.talentType != TalentType.Fusion && 
                                                             t.talentSubType != TalentSubtype.None && 
                                                             t.talentSubType != TalentSubtype.Loyalty && 
                                                             t.talentSubType != TalentSubtype.Cursed).OrderBy(t => t.talentSubType))
            {
                var exists = loyaltyList.FirstOrDefault(l => l.type == talent.talentSubType);
                
                // Talent ids make the update idempotent: a talent that already has a viewer in its
                // set is skipped, and talents whose subtype has no set are ignored.
                if(exists == null || exists.talentViewers.FirstOrDefault(v => v.talent.id == talent.id) != null)continue;
                var viewer = Instantiate(talentViewerPrefab, useCustomContainer ? container : exists.container.transform);
                viewer.Init(talent);
                exists.talentViewers.Add(viewer);
            }
        }
    }
}
