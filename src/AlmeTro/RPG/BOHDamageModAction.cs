/*
 * Adds a modifier to a passing damage action that grows with how many health slices a unit has.
 * The unit is the damage action's target owner when targetEnemy is set, and the proxy's own unit
 * otherwise. Its maximum health is cut into slices of healthAmount percent. The lost, current or
 * maximum slice count, times damageIncreaseValue, becomes the modifier.
 */
using JALMEFEN.Stats;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using JALMEFEN.HitboxSystem;
using UnityEngine;


namespace AlmeTro.RPG
{
 public class BOHDamageModAction : TalvoNo.Action
{

    public bool targetEnemy;
    public HealthCheckType healthCheckType;
    [Range(0, 100)]
    public float healthAmount;
    float _healthFraction;
    int _lostHealthStacks;
    int _maxHealthStacks;
    int _curHealthStacks;

    public bool canScale;
    public float damageIncreaseValue;
    public JALMEFEN.Stats.AttributeType damageIncreaseType;
    public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
    {

        
        if (action is DamageAction)
        {
            DamageAction dmgAction = action as DamageAction;
            Health health = targetEnemy ? dmgAction.target.Owner.GetComponent<Health>() : proxy.GetComponent<Health>();
            // Example: Max 200 with healthAmount 10 gives a slice of 20, so Current 130 yields 6
            // current stacks, 10 max stacks and 4 lost stacks.
            _healthFraction = (health.Attribute.Max) * (healthAmount / 100);
            _curHealthStacks = Mathf.FloorToInt(health.Attribute.Current / _healthFraction);
            _maxHealthStacks = Mathf.FloorToInt(health.Attribute.Max / _healthFraction);
            _lostHealthStacks = _maxHealthStacks - _curHealthStacks;

            // Scaling overwrites the damageIncreaseValue field itself, so the inspector value is
            // replaced from the first scaled call on.
            if (canScale)
                damageIncreaseValue = OwnerTalent.LevelValue<float>();

            switch (healthCheckType)
            {
                case HealthCheckType.Lost:
                    dmgAction.damage.AddModifier(new AttributeModifier(damageIncreaseValue * _lostHealthStacks, _tempId, 0, damageIncreaseType));
                    break;

                case HealthCheckType.Current:
                    dmgAction.damage.AddModifier(new AttributeModifier(damageIncreaseValue * _curHealthStacks, _tempId, 0, damageIncreaseType));
                    break;

                case HealthCheckType.Max:
                    dmgAction.damage.AddModifier(new AttributeModifier(damageIncreaseValue * _maxHealthStacks, _tempId, 0, damageIncreaseType));
                    break;
            }
        }
    }
}

}
