/*
 * When the action runs, instantiates prefab at the acting proxy's position, but only if that proxy
 * is within VampireMission's potionRange and the mission component is enabled.
 */
using System;
using Lean.Pool;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel.Allies;
using GartaRel.Allies.Mission;
using UnityEngine;

public class BloodmancerKill : TalvoNo.Action
{
    public GameObject prefab;
    
    public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler,
        LifeCycleHook hook)
    {
        if (Vector2.Distance(proxy.transform.position, VampireMission.Instance.transform.position) < VampireMission.Instance.potionRange && VampireMission.Instance.enabled)
        {
            Instantiate(prefab, proxy.transform.position, Quaternion.identity);
        }
    }
}
