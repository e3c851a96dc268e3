/*
 * Sacrifices allies whose health is low to heal the hero and grant a "transplantgift" talent. For
 * each of the hero's relationships whose health percent is under lifeThreshold, the ally is
 * killed, the hero is healed by healValue percent of max health, and the gift talent is declared
 * through the action pipeline with a value built from the level value, the curse level and the
 * ally's slots. Nothing happens once the hero already holds maxStacks gift talents.
 */
using System;
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class TransplantAction : Action
    {
        public float lifeThreshold = 10;
        public float healValue = 10;
        public float curseValue = 7;
        public float maxStacks = 5;
        float _buffValue;
        public GameObject giftTalent;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter,
            IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Counts gift talents already on the hero, so the action stops at the stack cap.
            var talents = Hero.Instance.TalentProxy.talents.FindAll(t => t != null && t.id== "transplantgift").ToList();
            if (talents.Count() >= maxStacks)
            {
                return;
            }
           
            _buffValue = OwnerTalent.LevelValue<float>();
            foreach (var ally in Hero.Instance.TalentProxy.Relationships)
            {
                // The count is taken again for every ally, so the rest of the loop is skipped once
                // the cap is reached.
                var talent = Hero.Instance.TalentProxy.talents.FindAll(t => t != null && t.id== "transplantgift").ToList();
                if (talent.Count() >= maxStacks)
                {
                    continue;
                }
                
                
                var slot = ally.gameObject.GetComponent<Ally>().slots;
                var health = ally.GetComponent<Health>();
                // Health percent is computed as 100 / max × current. Example: max 200 and current
                // 15 give 7.5, which is under 10, so this ally is sacrificed.
                if (100 /health.Attribute.Max*health.Attribute.Current < lifeThreshold)
                {
                    health.Kill();
                    // Example: level value 4, curseValue 7, curse level 2 and 3 slots give (4 +
                    // 14) × 3 = 54.
                    var finalValue = (_buffValue + (curseValue *AffixHandler.Instance.currentCurseLevel)) * slot;
                    // Example: healValue 10 on a 300 max heals 30.
                    Hero.Instance.Health.Attribute.Add(Hero.Instance.Health.Attribute.Max*healValue/100);
                    // The value is written onto the gift prefab's Talent before the gift is
                    // declared; Dispose sets it back to 0.
                    giftTalent.GetComponent<Talent>().persistantValue = finalValue;
                    ActionPipeline.Instance.DeclareMessage(new AlmeTro.ActionPipelineActions.GiftAction(giftTalent, giftTalent.GetComponent<Talent>().id, OwnerTalent.talentLevel, TalentRarity.Common, Hero.Instance.TalentProxy, Hero.Instance.TalentProxy, Hero.Instance.TalentProxy.giftActionHandler, Hero.Instance.TalentProxy.giftActionHandlerReceiver, false, OwnerTalent.id));

                }
            }
        }
        public override void Dispose()
        {
            base.Dispose();
            if (giftTalent != null)
            {
                giftTalent.GetComponent<Talent>().persistantValue = 0;
            }


        }
    }
}
