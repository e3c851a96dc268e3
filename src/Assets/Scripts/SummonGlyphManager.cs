using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using UnityEngine;

/// <summary>
/// Gives a follower the skill that goes with the glyph the hero carries, or its default skill.
/// </summary>
public class SummonGlyphManager : MonoBehaviour
{
    [Serializable]
    public class GlyphSkill
    {
        public string glyphId;
        public GameObject skill;
    }

    public GameObject defaultSkill;
    public List<GlyphSkill> glyphSkills = new List<GlyphSkill>();

    /// <summary>
    /// Without a hero, the default skill is returned. Otherwise the first entry whose glyph the
    /// hero holds wins, so list order sets priority. Entries with no skill are skipped.
    /// </summary>
    public GameObject UpdateSkill()
    {
        if (Hero.Instance == null)
        {
            return defaultSkill;
        }

        var glyph = glyphSkills.FirstOrDefault(g => g != null && g.skill != null && Hero.Instance.TalentProxy.HasTalent(g.glyphId));
        return glyph != null ? glyph.skill : defaultSkill;
    }
}
