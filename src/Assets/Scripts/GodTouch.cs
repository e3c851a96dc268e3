/*
 * While the hero has the godtouch talent, sends godtouchtrigger each frame in which the child ray
 * sensor detects something and no cooldown is running. When nothing is detected, or when this
 * component is disabled, the godtouchgift talent is removed. A godtouchsave message starts a
 * cooldown whose length comes from the godtouch talent's level value.
 */
using System.Collections;
using System.Linq;
using com.ootii.Messages;
using Dravirel.Helpers;
using TalvoNo;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;

public class GodTouch : MonoBehaviour
{
    private RaySensor2D _sensor2D;
    private bool _onCd;

    private void Awake()
    {
        _sensor2D = GetComponentInChildren<RaySensor2D>();
        MessageDispatcher.AddListener("godtouchsave", TriggerCd);
    }

    private void Update()
    {
        if (!Hero.Instance.TalentProxy.HasTalent("godtouch"))
            return;

        if (_sensor2D.DetectedObjects.Count <= 0)
        {
            Hero.Instance.TalentProxy.RemoveTalentFromProxyLists("godtouchgift", 0, true);
            return;
        }

        if (_onCd) return;

        MessageDispatcher.SendMessage("godtouchtrigger");
    }

    private void TriggerCd(IMessage msg) => StartCoroutine(GodTouchCd(Hero.Instance.TalentProxy.talents
        .FirstOrDefault(t => t != null && t.id == "godtouch").LevelValue<float>()));

    private IEnumerator GodTouchCd(float cd)
    {
        // The timer is polled once per second, so _onCd can stay true for up to about a second
        // after the timer ends.
        var timer = new PXTimer();
        timer.StartTimer(cd);

        while (timer.IsRunning)
        {
            _onCd = true;
            yield return new WaitForSeconds(1);
        }
        _onCd = false;
    }

    private void OnDisable() =>
        Hero.Instance.TalentProxy.RemoveTalentFromProxyLists("godtouchgift", 0, true);
}
