/*
 * SetLvl sets the hero's first talent's talentLevel straight to lvl. It logs the talent's name and
 * its level before and after, and keeps the talent in the talent field.
 */
using UnityEngine;

namespace Simulators
{
	public class TalentLvlSimulator : MonoBehaviour
	{
		public GameObject talent;

		public void SetLvl(int lvl)
		{
			talent = AlmeTro.RPG.Hero.Instance.TalentProxy.talents[0].gameObject;
			Debug.Log("Talento: " + talent.name);
			Debug.Log($"Antes: {talent.GetComponent<TalvoNo.Talent>().talentLevel}");
			talent.GetComponent<TalvoNo.Talent>().talentLevel = lvl;
			Debug.Log($"Depois: {talent.GetComponent<TalvoNo.Talent>().talentLevel}");
		}
	}
}
