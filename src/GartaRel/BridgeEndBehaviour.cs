/*
 * Ends the bridge run when the range sensor detects something. It opens the "fade" UI, advances
 * the corruption state, asks for the game over screen after a one-second delay and removes the
 * bridge mission if one exists. After one second it clears the fade controller's Permanent flag
 * and opens the "results" UI.
 */
using System.Collections;
using System.Collections.Generic;
using SensorToolkit;
using UnityEngine;

namespace GartaRel
{
    public class BridgeEndBehaviour : MonoBehaviour
    {
        [SerializeField] private RangeSensor2D sensor;
        
        void Awake()
        {
            // Registered in Awake, so the sensor must already be assigned in the inspector.
            sensor.OnDetected.AddListener(Call);
        }

        private void Call(GameObject arg0, Sensor arg1)
        {
            // Each detection starts its own copy of the end sequence.
            StartCoroutine(EndRoutine());
        }

        IEnumerator EndRoutine()
        {
            JALMEFEN.UI.UIManager.Instance.Open("fade");

            ScarletScale.Instance.IncrementCorruptionState();
            
            ScarletController.Instance.LoadGameOverScreenDelayed(1f);

            if (ScarletSpawner.Instance != null && ScarletSpawner.Instance.bridgeMission != null)
            {
                GartaRel.Allies.Mission.MissionManager.Instance.RemoveMission(ScarletSpawner.Instance.bridgeMission, true);
            }
            yield return new WaitForSeconds(1);

            FadeUIController.Instance.Permanent = false;
            JALMEFEN.UI.UIManager.Instance.Open("results");
        }
    }
}
