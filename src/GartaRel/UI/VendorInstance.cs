using Lean.Pool;
using GartaRel.Relics;
using JALMEFEN.Input;
using JALMEFEN.UI;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.UI
{
    /// <summary>
    /// The vendor standing on the map (placed by a vendor Spawnables): near the hero it shows its prompt, and Interact
    /// opens its shop, the level-up screen in vendor mode (vendor offers priced in hunter points, less VendorManager's deal).
    /// </summary>
    public class VendorInstance : MonoBehaviour
    {
        [SerializeField] private GameObject interactionPrefab;
        [SerializeField] private RangeSensor2D sensor;
        [SerializeField] private Transform interactionPoint;
        [SerializeField] private float waveFrequency = 1;
        [SerializeField] private float waveAmplitude = 1;

        private GameObject _interactionInstance;

        private void Update()
        {
            // `is null` tests only the C# reference, so the prompt is spawned once, lazily, and
            // never again.
            if (_interactionInstance is null)
            {
                _interactionInstance =
                    LeanPool.Spawn(interactionPrefab, GameAssets.Instance.ingameCanvas.transform);
            }

            // The prompt hides when there is no sensor, nothing is in range, or any UI is open.
            // That also keeps Interact from reopening the shop.
            if (sensor == null || sensor.DetectedObjects.Count <= 0 || UIManager.Instance.UIIsActive)
            {
                _interactionInstance.SetActive(false);
                return;
            }

            _interactionInstance.SetActive(true);
            // Bobs above interactionPoint. An amplitude of 1 moves it ±1 unit, with a period of
            // 2π/waveFrequency seconds.
            _interactionInstance.transform.position = interactionPoint.position + new Vector3(0, Mathf.Sin(Time.time * waveFrequency) * waveAmplitude);

            if (PXInputManager.Input.Player.Interact.WasPerformedThisFrame())
            {
                ShowUI();
            }
        }

        /// <summary>
        /// The prompt sits under the canvas, not this object, so it must be hidden here explicitly.
        /// </summary>
        private void OnDisable()
        {
            if (_interactionInstance != null)
            {
                _interactionInstance.SetActive(false);
            }
        }

        private static void ShowUI()
        {
            // The shop flags are set before the offers are built and the level-up screen opens.
            VendorManager.Instance.vendorOpen = true;
            LevelUPUIController.Instance.VendorMode = true;
            LevelUPUIController.Instance.Init(Shuffler.Instance.Get(false, true));
            UIManager.Instance.Open("levelUp");
        }
    }
}
