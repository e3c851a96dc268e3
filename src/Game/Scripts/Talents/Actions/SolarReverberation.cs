/*
 * Sets up a skill for the hero on Start and then runs a check once per second. The skill prefab is
 * spawned under the object tagged "SkillHolder". Its hitbox is registered with the hero's talent
 * proxy and given a PureDamageCalculator, and the hero becomes the skill's owner. The scheduled
 * check does nothing further while the mirror holds fewer than three charges.
 */
using JALMEFEN.Skills;
using GartaRel.Masteries;
using AlmeTro.RPG;
using UnityEngine;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.HitboxSystem;
using AlmeTro.Talents;

namespace Game.Scripts.Talents.Actions
{
    public class SolarReverberation : MonoBehaviour
    {
        public GameObject skill;
        
        GameObject _skillInstance;
        Skill _skill;
        TOSTalentProxy _heroProxy;
        

        void Start()
        {
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();
            _skillInstance = Instantiate(skill, GameObject.FindWithTag("SkillHolder").transform);
            _skill = _skillInstance.GetComponent<Skill>();
            if (_heroProxy != null)
            {
                // Registration happens only when the hero carries a TOSTalentProxy.
                _heroProxy.RegisterHitbox(_skill.prefab.GetComponent<Hitbox>());
            }
            
            _skill.prefab.GetComponent<Hitbox>().InjectDamageCalculator(new PureDamageCalculator());
            _skill.owner = _heroProxy.gameObject;
            
            // The first call comes after one second, then again every second. nameof keeps the
            // method name and the scheduled string in step.
            InvokeRepeating(nameof(SkillCheck), 1f, 1f);

        }

        private void SkillCheck()
        {
            if (AlchemicalMirror.Instance.charges < 3) return;
            if (TimeCounter.Instance.IsDay)
            {
                
            }
        }
    }
}
