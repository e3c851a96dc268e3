/*
 * Returns the jinn talent's scaling at its current level as a fraction, finding the talent on the
 * hero on first use and caching it.
 */
using System.Linq;
using TalvoNo;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;

public class JinnHandler : MonoBehaviour
{
    public static JinnHandler Instance;
    public string jinnTalentid;
    public Talent jinnLevel3Talent;
    private void Start() => Instance = this;

    public float GetCurrentJinnScale()
    {
        if (jinnLevel3Talent == null)
            jinnLevel3Talent = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t != null && t.id == jinnTalentid);

        // Scaling is stored in percent, so 150 at the current level returns 1.5; if no talent is
        // found the result is 0.
        return jinnLevel3Talent != null ? jinnLevel3Talent.scaling[jinnLevel3Talent.talentLevel] / 100f : 0;
    }
}
