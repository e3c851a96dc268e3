/*
 * Applies a named set of talent prefabs to the hero. Talents that handle passive loading are added
 * only when the saved passive selection for their owners matches their id. All other talents are
 * always added.
 */
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
	[CreateAssetMenu(fileName = "new ScarletKit", menuName = "Scarlet Kit", order = 0)]
	public class ScarletKit : ScriptableObject
	{
		public string id;
		
		public List<GameObject> talents = new List<GameObject>();

		public void UseKit()
		{
			// Entries that are null or have no Talent component are skipped.
			foreach (var talentObject in talents.Where(talent => talent != null && talent.GetComponent<Talent>() != null))
			{
				var talent = talentObject.GetComponent<Talent>();
				if (talent != null)
				{
					if (talent.handlePassiveLoad)
					{
						// A missing save entry for these owners, or a different selected id, skips
						// the talent. Only the selected passive is added.
						if (ScarletSave.Instance.characterSelectedPassives.TryGetValue(
							    talent.owners, out var value))
						{
							if (value.selectedTalentId != talent.id)
							{
								continue;
							}
							Hero.Instance.TalentProxy.AddTalent(talentObject, Hero.Instance.gameObject);
						}
						continue;
					}
					
					Hero.Instance.TalentProxy.AddTalent(talentObject, Hero.Instance.gameObject);
				}
			}
		}
	}
}
