/*
 * Lengthens a talent's time by newDuration for every chunk of missing hero health, where a chunk
 * is healthAmount percent of max health. Start waits for the hero, then caches its Health, the
 * percent and the talent's base time. Act recomputes the time from the current health, and Dispose
 * restores the base time.
 */
using System.Collections;
using System.Collections.Generic;
using Dravirel.Helpers;
using UnityEngine;
using TalvoNo;

namespace AlmeTro.RPG
{
    public class GlacialReckoning : Action
    {
        public GameObject talentObj;
        Talent talentData;
        float healthAmount, baseDuration, _healthFraction;
        public float newDuration;
        private int _lostHealthStacks, _maxHealthStacks, _curHealthStacks;
        Health health;

        IEnumerator Start()
        {
            yield return new WaitUntil(() => Hero.Instance != null);
            health = Hero.Instance.Health;
            healthAmount = OwnerTalent.LevelValue<float>();
            if (!talentObj.TryGetComponent(out Talent talent)) yield break;
            talentData = talent;
            baseDuration = talentData.time;
        }

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // Act does nothing until Start has found the Talent component on talentObj.
            if(talentData == null) return;
            _healthFraction = health.Attribute.Max * (healthAmount / 100);
            // Example: healthAmount 10 and Max 200 give chunks of 20; Current 130 floors to 6
            // stacks and Max to 10, so 4 lost stacks add 4 * newDuration to the base time.
            _curHealthStacks = Mathf.FloorToInt(health.Attribute.Current / _healthFraction);
            _maxHealthStacks = Mathf.FloorToInt(health.Attribute.Max / _healthFraction);
            _lostHealthStacks = _maxHealthStacks - _curHealthStacks;
            talentData.time = baseDuration + newDuration * _lostHealthStacks;
        }
    
        public override void Dispose()
        {
            base.Dispose();
            talentData.time = baseDuration;
        }
    }
}
