/*
 * Serializable data read by CharacterDatabase. Each hero has an ultimate, a weapon and a list of
 * passives, and each passive carries its own list of glyph talents.
 */
using System;
using System.Collections.Generic;
using TalvoNo;
using UnityEngine;

namespace GartaRel {
  [Serializable]
  public class TalentSet {
    public Heroes hero;
    public Talent ultimate;
    public Talent weapon;
    [Space(15)]
    public List<PassiveSet> set;
  }

  [Serializable]
  public class PassiveSet {
    public Talent talent;
    public List<Talent> glyph;
  }
}
