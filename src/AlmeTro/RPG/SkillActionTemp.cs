/*
 * Creates a new skill from skillPrefab under the SkillHolder object on every trigger and launches
 * it from the owner. Its damage equals the owner hero's chosen stat times the talent level value.
 * A skill with no data is logged and destroyed before any launch.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Skills;
using JALMEFEN.Utility;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class SkillActionTemp : TalvoNo.Action
    {
        [SerializeField] private Skill     skillPrefab;
        [SerializeField] private StatList  scaleStat;
        private                  Skill     _skillInstance;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            _skillInstance = Instantiate(skillPrefab, GameObject.FindWithTag("SkillHolder").transform);
            

            if (_skillInstance.data == null)
            {
                Debug.LogError($"Skill {_skillInstance.name} data está vazia.");
                Destroy(_skillInstance);
                return;
            }
            
            // A stat of 30 at a level value of 1.5 gives 45 damage.
            _skillInstance.damage = OwnerProxy.hero.Stats.GetFloatStat(scaleStat.ToString()).Current * OwnerTalent.LevelValue<float>();
            _skillInstance.Launch(OwnerProxy.gameObject.transform.position, OwnerProxy.gameObject.transform.rotation.z, OwnerProxy.gameObject.transform);
        }
    }
}
