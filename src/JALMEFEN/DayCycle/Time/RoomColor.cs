/*
 * A creatable asset that groups three RoomColorData entries: character, parallax and ground.
 */
using UnityEngine;

namespace JALMEFEN.DayCycle.Time {
	[CreateAssetMenu(fileName = "new RoomColor", menuName = "new RoomColor", order = 0)]
	public class RoomColor : ScriptableObject
	{
		public RoomColorData character;

		public RoomColorData parallax;

		public RoomColorData ground;
	}
}
