/*
 * Sends at most one lunarembraceheal message per activation. The ray sensor stays off for
 * delaySpawn seconds after each enable. The first detection after that sends the message and sets
 * a flag that blocks repeats until the object is disabled and enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SensorToolkit;
using GartaRel;
using com.ootii.Messages;
using TalvoNo;
using AlmeTro.RPG;
using Steamworks;

public class LunarEmbraceHealing : MonoBehaviour
{
    [SerializeField] private float delaySpawn = 0.67f;

    private RaySensor2D _raySensor2D;

    private bool triggered;

    private void Awake() => _raySensor2D = GetComponent<RaySensor2D>();

    private void OnEnable()
    {
        triggered = false;
        // Switched off here and in OnDisable, so every re-enable waits the full delay before it
        // can detect.
        _raySensor2D.enabled = false;
        StartCoroutine(WaitTime());
    }

    private void OnDisable()
    {
        triggered = false;
        _raySensor2D.enabled = false;
    }

    private void Update()
    {
        if (_raySensor2D.DetectedObjects.Count <= 0 || triggered) return;
        HandleEffect();
    }

    private void HandleEffect()
    {
        triggered = true;
        MessageDispatcher.SendMessage(gameObject, "lunarembraceheal", gameObject, 0);
        _raySensor2D.DetectedObjects.Clear();
    }

    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(delaySpawn);
        _raySensor2D.enabled = true;
    }
}
