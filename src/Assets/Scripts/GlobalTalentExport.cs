/*
 * Filters a serialized talent list down to talents that have no SkillNonRegular action and a blank
 * description, then every frame copies the blank-description entries into t for inspection.
 */
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;

public class GlobalTalentExport : MonoBehaviour
{
    public List<Talent> talents = new List<Talent>();
    public List<Talent> t = new List<Talent>();

    void Start()
    {
        talents = talents.Where(t => !t.actions.Any(a => a is SkillNonRegular)).ToList();
        talents = talents.FindAll(t => string.IsNullOrWhiteSpace(t.description));
    }

    private void Update()
    {
        t = talents.FindAll(t => string.IsNullOrWhiteSpace(t.description));
    }
}
