/*
 * A talent action that gives the gift talent to every relationship of the acting proxy, passing
 * the owner's GameObject along. With giftScale on, leveling up this action also levels up the
 * owner's own copy of the gift, found by its Talent id.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

public class GiftAllChildren : TalvoNo.Action
{
    [SerializeField]
    private GameObject gift;

    public bool giftScale;

    public override void OnLevelIncrement()
    {
        // Nothing happens, not even the base increment, unless giftScale is set and the owner
        // already has the gift talent.
        if (!giftScale || !OwnerProxy.HasTalent(gift.GetComponent<TalvoNo.Talent>().id))
        {
            return;
        }
        
        base.OnLevelIncrement();

        OwnerProxy.talents.Find(t => t.id == gift.GetComponent<TalvoNo.Talent>().id).LevelUp();
    }

    public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler,
        LifeCycleHook hook)
    {
        foreach (TalentProxy relationship in proxy.Relationships)
        {
            relationship.AddTalent(gift, OwnerProxy.gameObject);
        }
    }
}
