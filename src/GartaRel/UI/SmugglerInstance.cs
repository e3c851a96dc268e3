/*
 * Controls the in-world smuggler. While the 2D range sensor detects something and no UI is active,
 * it shows a pooled interaction prompt bobbing above an anchor point, and the Interact input opens
 * the "smuggler" UI. Closing that UI sends "smuggler-exit", which reaches Close here. If this
 * instance opened the UI, it fades out, despawns its prompt, and after one second despawns itself
 * and resets the sensor and fade so the pooled object can be reused.
 */
using System.Collections;
using com.ootii.Messages;
using Lean.Pool;
using JALMEFEN.Input;
using JALMEFEN.UI;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.UI
{
    public class SmugglerInstance : MonoBehaviour
    {
        [SerializeField] private GameObject interactionPrefab;
        [SerializeField] private RangeSensor2D sensor;
        [SerializeField] private Transform interactionPoint;
        [SerializeField] private FadeInOut fade;
        [SerializeField] private float waveFrequency = 1;
        [SerializeField] private float waveAmplitude = 1;

        private GameObject _interactionInstance;

        private bool _open;
        private void Start()
        {
            MessageDispatcher.AddListener("smuggler-exit", Close);
        }

        private void Update()
        {
            
            // The prompt is spawned lazily on the first Update and parented under the in-game
            // canvas rather than under this object.
            if (_interactionInstance is null)
            {
                _interactionInstance =
                    LeanPool.Spawn(interactionPrefab, GameAssets.Instance.ingameCanvas.transform);
            }

            if (sensor == null || sensor.DetectedObjects.Count <= 0 || UIManager.Instance.UIIsActive)
            {
                _interactionInstance.SetActive(false);
                return;
            }
            
            _interactionInstance.SetActive(true);
            // The vertical offset is sin(time × frequency) × amplitude; with the defaults of 1 and
            // 1 it swings between one unit above and one unit below the anchor.
            _interactionInstance.transform.position = interactionPoint.position + new Vector3(0,Mathf.Sin(Time.time * waveFrequency) * waveAmplitude);
            
            if (PXInputManager.Input.Player.Interact.WasPerformedThisFrame())
            {
                ShowUI();
                _open = true;
            }
        }

        public void Close(IMessage rmessage)
        {
            // The _open flag limits the exit sequence to the instance that opened the UI; inactive
            // objects are skipped because Unity cannot start a coroutine on them.
            if (gameObject == null || !gameObject.activeInHierarchy || !_open)
            {
                return;
            }
            StartCoroutine(Routine());
        }

        
        private IEnumerator Routine()
        {
            // The sensor is switched off during the fade so the prompt and input check stop
            // reacting before the object returns to the pool.
            sensor.enabled = false;
            _open = false;
            fade.FadeOut();
            if(_interactionInstance != null) LeanPool.Despawn(_interactionInstance);
            yield return new WaitForSeconds(1f);
            LeanPool.Despawn(gameObject);
            sensor.enabled = true;
            fade.Reset();
        }

        private static void ShowUI()
        {
            UIManager.Instance.Open("smuggler");
        }
    }
}
