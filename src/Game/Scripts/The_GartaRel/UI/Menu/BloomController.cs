/*
 * Each frame, copies the saved bloom amount from settings into the Bloom override of this object's
 * Volume profile, so a change in settings shows at once.
 */
using JALMEFEN.Settings;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Game.Scripts.The_GartaRel.UI.Menu {
	public class BloomController : MonoBehaviour
	{
		private Volume _volume;

		private Bloom _bloom;

		private void Start()
		{
			_volume = GetComponent<Volume>();
			_volume.profile.TryGet<Bloom>(out _bloom);
		}

		private void Update()
		{
			_bloom.intensity.Override(SettingsController.Data.bloomAmount);
		}
	}
}
