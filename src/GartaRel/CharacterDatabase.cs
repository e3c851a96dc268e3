/*
 * Scene-wide store of per-hero talent data and talent price curves, reachable through the static
 * Instance that Awake sets. The price methods sample a curve one step past the given level. The
 * search methods use List.Find to get the hero's TalentSet and return one of its parts.
 */
using System.Collections.Generic;
using TalvoNo;
using UnityEngine;

namespace GartaRel {
  public class CharacterDatabase : MonoBehaviour {
    [SerializeField] private List<TalentSet> talents;
    [SerializeField] private AnimationCurve ultimatePrice;
    [SerializeField] private AnimationCurve passivePrice;
    [SerializeField] private AnimationCurve glyphPrice;
    public static CharacterDatabase Instance;

    /// <summary>
    /// The curve is read at talentLevel + 1, so level 0 reads the curve at x = 1 and level 4 reads
    /// it at x = 5.
    /// </summary>
    public float UltimatePrice(int talentLevel) {
      return this.ultimatePrice.Evaluate(talentLevel + 1);
    }

    public float PassivePrice(int talentLevel) {
      return this.passivePrice.Evaluate(talentLevel + 1);
    }

    public float GlyphPrice(int talentLevel) {
      return this.glyphPrice.Evaluate(talentLevel + 1);
    }

    private void Awake() {
      Instance = this;
    }

    /// <summary>
    /// When no TalentSet matches the hero, Find returns null and reading .ultimate throws a
    /// NullReferenceException. The other search methods behave the same way.
    /// </summary>
    public Talent SearchUltimate(Heroes hero) {
      return this.talents.Find(t => t.hero == hero).ultimate;
    }

    public List<PassiveSet> SearchPassives(Heroes hero) {
      return this.talents.Find(t => t.hero == hero).set;
    }

    public Talent SearchWeapon(Heroes hero) {
      return this.talents.Find(t => t.hero == hero).weapon;
    }

    /// <summary>
    /// Two-step lookup: first the hero's TalentSet, then the PassiveSet whose talent id equals
    /// passive.id. It returns the stored glyph list reference, not a copy.
    /// </summary>
    public List<Talent> SearchGlyphs(Heroes hero, Talent passive) {
      return this.talents.Find(t => t.hero == hero).set.Find(t => t.talent.id.Equals(passive.id)).glyph;
    }
  }
}
