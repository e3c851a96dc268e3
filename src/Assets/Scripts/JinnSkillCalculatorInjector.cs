/*
 * Each time the object is enabled, replaces its hitbox's damage calculator with a new
 * JinnDamageCalculator after a 0.075 second delay.
 */
using JALMEFEN.HitboxSystem;
using AlmeTro.RPG;
using UnityEngine;

public class JinnSkillCalculatorInjector : MonoBehaviour
{
    private Hitbox _hitbox;
    private void OnEnable() => Invoke(nameof(InjectCalculator), 0.075f);

    private void InjectCalculator()
    {
        _hitbox = GetComponent<Hitbox>();
        _hitbox.InjectDamageCalculator(new JinnDamageCalculator());
    }


}
