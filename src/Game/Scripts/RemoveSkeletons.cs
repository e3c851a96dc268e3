/*
 * Kills each hero relationship whose Ally component has the intlID "skeletonAlly", by calling Kill
 * on its Health. Null entries are skipped, and the loop walks the list that ToList builds.
 */
using System.Linq;
using AlmeTro.RPG;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;

namespace Game.Scripts
{
	public class RemoveSkeletons : Action {

		public override void Act (string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			foreach (TalentProxy talent in  AlmeTro.RPG.Hero.Instance.TalentProxy.Relationships.FindAll(s => s!= null && s.gameObject.GetComponent<Ally>().intlID == "skeletonAlly").ToList())
			{
				talent.gameObject.GetComponent<Health>().Kill();
			}
		}
	}
}
