/*
 * Returns three talents, each drawn independently with PXDice.Range from ScarletDatabase's talent
 * list. Nothing stops the same talent from appearing more than once.
 */
using System.Collections.Generic;
using Dravirel.Helpers;
using TalvoNo;
using GartaRel;
using UnityEngine;

public class ScarletRelicProvider : MonoBehaviour
{
    public static ScarletRelicProvider Instance;

    public void Awake()
    {
        Instance = this;
    }

    public List<Talent> Get()
    {
        List<Talent> talents = new List<Talent>();
        talents.Add(ScarletDatabase.Instance.talents[PXDice.Range(0, ScarletDatabase.Instance.talents.Count)]);
        talents.Add(ScarletDatabase.Instance.talents[PXDice.Range(0, ScarletDatabase.Instance.talents.Count)]);
        talents.Add(ScarletDatabase.Instance.talents[PXDice.Range(0, ScarletDatabase.Instance.talents.Count)]);
        return talents;
    }
}
