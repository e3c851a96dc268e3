/*
 * Keeps one or two stats of the owner's unit modified in proportion to its health slices, each
 * slice being lostHealthAmount percent of maximum health. Every Act recomputes the slice counts
 * from current health. It then removes and re-adds the modifier tagged _tempId, so repeated calls
 * refresh the bonus rather than pile it up. Dispose strips the modifiers again, using the stats
 * cached by the last Act.
 */
using UnityEngine;
using JALMEFEN.Stats;
using DG.Tweening;
using JALMEFEN.HitboxSystem;
using TMPro;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;

namespace AlmeTro.RPG
{
    public class BOHStatModAction : TalvoNo.Action
    {
        public CheckType checkType;
        [Range(0, 100)]
        public float lostHealthAmount;
        public TOSRpg.ExistingStats targetStat;
        public TOSRpg.ExistingStats targetStat2;

        float _healthFraction;

        int _lostHealthStacks;
        int _maxHealthStacks;
        int _curHealthStacks;

        public JALMEFEN.Stats.AttributeType modifierType;

        public bool canScale;

        public float statModifyValue;

        FloatStat _stat;
        FloatStat _stat2;

        Health _health;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {  
            _stat = OwnerProxy.gameObject.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat(targetStat.ToString());
            _stat2 = targetStat2 == TOSRpg.ExistingStats.None ? null : OwnerProxy.gameObject.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat(targetStat2.ToString());
            _health = OwnerProxy.gameObject.GetComponent<Health>();

            // Example: Max 500 with lostHealthAmount 20 gives 100 per slice, so Current 250 yields
            // 2 current and 3 lost stacks.
            _healthFraction = (_health.Attribute.Max) * (lostHealthAmount / 100);
            _curHealthStacks = Mathf.FloorToInt(_health.Attribute.Current / _healthFraction);
            _maxHealthStacks = Mathf.FloorToInt(_health.Attribute.Max / _healthFraction);
            _lostHealthStacks = _maxHealthStacks - _curHealthStacks;

            _stat.RemoveModifier(_tempId);

            if (canScale)
                statModifyValue = OwnerTalent.LevelValue<float>();

            // Any checkType other than Lost uses the current-stack count; this class has no
            // maximum-stack option.
            _stat.AddModifier(checkType == CheckType.Lost ? new AttributeModifier(statModifyValue * _lostHealthStacks, _tempId, 0, modifierType) : new AttributeModifier(statModifyValue * _curHealthStacks, _tempId, 0, modifierType));

            // With no second stat chosen, _stat2 stays null and only the first stat is modified.
            if (targetStat2 == TOSRpg.ExistingStats.None)
                return;

            _stat2.RemoveModifier(_tempId);

            _stat2.AddModifier(checkType == CheckType.Lost ? new AttributeModifier(statModifyValue * _lostHealthStacks, _tempId, 0, modifierType) : new AttributeModifier(statModifyValue * _curHealthStacks, _tempId, 0, modifierType));


        }

        public override void Dispose()
        {
            base.Dispose();
            _stat.RemoveModifier(_tempId);

            if (_stat2 != null)
                _stat2.RemoveModifier(_tempId);
        }
    }
}
