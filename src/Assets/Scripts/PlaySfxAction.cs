/*
 * Pipeline action that, after the base behaviour, plays its audio source unless the game manager
 * refuses the clip name; each play records the clip name with a value of 0.125 in the manager's
 * history.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro;
using UnityEngine;

public class PlaySfxAction : Action
{
    public AudioSource audioFX;

    public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter,
        IActionPipelineHandler handler, LifeCycleHook hook)
    {
        base.Act(talentId, action, proxy, isEmitter, handler, hook);
        if (audioFX == null) return;
        if (!GameManager.Instance.CanPlayAudio(audioFX.clip.name)) return;
        GameManager.Instance.SetHistory(audioFX.clip.name, 0.125f);
        audioFX.Play();
    }
}
