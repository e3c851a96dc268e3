/*
 * Adds a random curse chosen from all curses to the current set, or removes one chosen from the
 * current curses. The Type enum decides which. With persistCurseLvl set, the chosen curse's level
 * is also written into the owning talent's persistantValue.
 */
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;

namespace Game.Scripts.Talents.Actions
{
    public class RandomCurseHandler : Action
    {
        /// <summary>
        /// This nested Type enum shadows System.Type inside the class.
        /// </summary>
        public Type actionType;
        private AffixConfig _randomCurse;
        private int _randomCurseLvl;
        public bool persistCurseLvl;

        public enum Type
        {
            Add,
            Remove,
        }
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Selection and application are split into two switches so the curse level can be
            // stored between them, before the curse set changes.
            switch (actionType)
            {
                case Type.Add:
                    _randomCurse = AffixHandler.Instance.GetRandomCurseFromAll();
                    break;
                case Type.Remove:
                    _randomCurse = AffixHandler.Instance.GetRandomCurseFromCurrent();
                    break;
            }
            
            // Each enum member is covered by both switches, so _randomCurse is set here by the
            // first switch for either mode.
            _randomCurseLvl = _randomCurse.curseLevel;

            if (persistCurseLvl)
            {
                OwnerTalent.persistantValue = _randomCurseLvl;
            }
            
            switch (actionType)
            {
                case Type.Add:
                    AffixHandler.Instance.AddCurseToCurrents(_randomCurse.curseID);
                    break;
                case Type.Remove:
                    AffixHandler.Instance.RemoveCurseFromCurrents(_randomCurse.curseID);
                    break;
            }
        }
    }
}
