/*
 * A creatable asset that holds four GameObject references: hold, special, cast and ultimate.
 */
using UnityEngine;

namespace Game.Scripts {
	[CreateAssetMenu(fileName = "new Weapon Starter Kit", menuName = "new Weapon Starter Kit", order = 0)]
	public class WeaponStarterKit : ScriptableObject
	{
		public GameObject hold;

		public GameObject special;

		public GameObject cast;

		public GameObject ultimate;
	}
}
