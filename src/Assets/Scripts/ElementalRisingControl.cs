/*
 * Starting 0.1 seconds after Awake and then once a second, sets aoeData.duration to
 * FrostfireBurn's base duration plus its current bonus duration.
 */
using JALMEFEN.Skills.Data;
using GartaRel.Masteries;
using UnityEngine;

public class ElementalRisingControl : MonoBehaviour
{
    public AOEData aoeData;

    private void Awake()
    {
        InvokeRepeating("UpdateDuration", 0.1f, 1f);
    }

    private void UpdateDuration()
    {
        aoeData.duration = FrostfireBurn.Instance.baseDuration + FrostfireBurn.Instance._bonusDuration.Current;
    }
}
