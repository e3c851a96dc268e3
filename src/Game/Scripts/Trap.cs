/*
 * Destroys itself after timeToDestroy seconds. If an Enemy-tagged collider enters first, it adds
 * trapEffect to that enemy as a talent and destroys itself at once.
 */
using AlmeTro.Talents;
using UnityEngine;

namespace Game.Scripts {
	public class Trap : MonoBehaviour
	{
		public float timeToDestroy;

		public GameObject trapEffect;

		private void Start()
		{
			Destroy(base.gameObject, timeToDestroy);
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if (col.gameObject.tag.Equals("Enemy"))
			{
				col.GetComponent<TOSTalentProxy>().AddTalent(trapEffect);
				Destroy(base.gameObject);
			}
		}
	}
}
