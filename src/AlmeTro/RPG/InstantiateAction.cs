/*
 * Spawns prefab on each trigger, and spawn picks where: under the object tagged "SkillHolder",
 * under the owner proxy, or at the target of a damage or death action.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using JALMEFEN.HitboxSystem;
using Dravirel.Helpers;
using GartaRel;
using Sirenix.OdinInspector;
using UnityEngine;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Talents;

namespace AlmeTro.RPG
{
    public class InstantiateAction : Action
    {
        public GameObject prefab;
        public SpawnPoint spawn;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {

            switch (spawn)
            {
                // Passing true keeps the prefab's world position instead of placing it relative to
                // the new parent.
                case SpawnPoint.Any:
                    //spawn at the root
                    Instantiate(prefab, GameObject.FindWithTag("SkillHolder").transform, true);
                    break;
                case SpawnPoint.Caster:
                    //spawns at sender
                    Instantiate(prefab, OwnerProxy.transform, true);
                    break;
                case SpawnPoint.Target:
                    if (action is DamageAction d)
                    {
                        var enemy = d.target.Owner.GetComponent<Enemy>();
                        // Here false places the prefab relative to the enemy, and the target owner
                        // must have an Enemy component.
                        Instantiate(prefab, enemy.transform, false);
                    }
                    //spawn at target
                    if (action is DeathAction e)
                    {
                        var parent = e._health.gameObject.transform;
                        // Death spawns are not parented to the dying object and sit at its
                        // position.
                        Instantiate(prefab, parent.transform.position, Quaternion.identity);
                    }
                    // Target spawns for any other action type create nothing.
                    break;
            }
        }
    }
}
