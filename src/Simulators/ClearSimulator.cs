/*
 * Exposes the shared PXInputManager input and holds a talent action handler field; it has no
 * per-frame behaviour.
 */
using JALMEFEN.Input;
using UnityEngine;

namespace Simulators
{
	public class ClearSimulator : MonoBehaviour
	{
		public TalvoNo.TalentActionHandler talentActionHandler;

		private PXSpacialOrientation Input
		{
			get
			{
				return PXInputManager.Input;
			}
		}

		private void Update()
		{
		}
	}
}
