/*
 * When the range sensor detects anything and the hero lacks the holylightheal talent, sends
 * holylighttrigger from this object and clears the detections. When the hero has that talent,
 * nothing happens.
 */
using SensorToolkit;
using UnityEngine;
using com.ootii.Messages;
using System.Linq;
using TalvoNo;
using AlmeTro.RPG;
using GartaRel;

public class HolyLight : MonoBehaviour
{
    [SerializeField] private RangeSensor2D sensor2D;

    private bool _triggered;

    /// <summary>
    /// Replaces any inspector-assigned sensor with the one on this same object.
    /// </summary>
    private void Awake() => sensor2D = GetComponent<RangeSensor2D>();

    private void Update()
    {
        if (sensor2D.DetectedObjects.Count <= 0) return;
        HandleEffect();
    }

    private void HandleEffect()
    {
        if (!Hero.Instance.TalentProxy.HasTalent("holylightheal"))
        {
            MessageDispatcher.SendMessage(gameObject, "holylighttrigger", gameObject, 0);
            sensor2D.DetectedObjects.Clear();
        }
    }
}
