/*
 * Looks up a talent by id on the triggering proxy and changes its timer. Reset refreshes the
 * talent and destroys its GameObject when it is refreshable, Add extends time by value, and Set
 * overwrites time with value. Each case skips a missing talent.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Talents;
using Action = TalvoNo.Action;

namespace AlmeTro.RPG
{
    public class RefreshEffectAction : Action
    {
        public string          talentId;
        public bool            checkEnemy;
        public TalentCheckType checkType;
        public RefreshType     refreshType;
        public float           value;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            // Matches the talentId field, not the talentId parameter of Act. Find returns only the
            // first match, so any later talents with the same id are left untouched.
            Talent talent = proxy.talents.Find(t => t.id.Equals(this.talentId));

            switch (refreshType)
            {
                case RefreshType.Reset:
                    if (talent != null && talent.isRefreshable)
                    {
                        talent.Refresh(proxy, null);
                        Destroy(talent.gameObject);
                    }

                    break;
                
                case RefreshType.Add: 
                    
                    if (talent != null)
                        talent.time += value;
                    break;
                
                case RefreshType.Set: 
                    
                    if (talent != null)
                        talent.time = value;
                    break;
            }
        }
    }
}
