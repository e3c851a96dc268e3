/*
 * Trigger events; None aliases OnStart at 0, so an unset field reads as OnStart and ToString on 0
 * may return either name. OnHit is 1 and OnRemoveFollower is 19.
 */
namespace TalvoNo
{
    public enum TriggerType
    {
        OnStart  ,
        None = OnStart,
        OnHit      ,
        OnAttack   ,
        OnDeath    ,
        OnTakeDamage,
        OnEachFrame,
        OnDash,
        OnImpact,
        OnEnter,
        OnClear,
        OnInterval,
        OnGift,
        OnPickUpXp,
        OnAddFollower,
        OnEcho,
        OnReceiveHealing,
        OnDealHealing,
        OnShell,
        OnShellEnd,
        OnRemoveFollower
        
    }
}
