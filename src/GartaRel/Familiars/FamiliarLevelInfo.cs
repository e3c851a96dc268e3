/*
 * Maps a familiar's total XP to level 1, 2 or 3 using two thresholds, and to a fraction used for
 * progress display.
 */
using System;

namespace GartaRel.Familiars
{
    [Serializable]
    public class FamiliarLevelInfo
    {
        public int toLevelTwo = 80000;
        public int toLevelThree = 190000;

        public int
            GetCurrentLevel(int xp) =>
            xp >= toLevelTwo
                ? xp >= toLevelThree ? 3 : 2
                : 1;

        public float GetLevelNormalization(int xp)
        {
            // The fraction is measured from zero and not from the previous threshold, so 100000 XP
            // at level 2 gives 100000/190000, about 0.53.
            var level = GetCurrentLevel(xp);

            return level switch
            {
                1 => (float)xp / toLevelTwo,
                2 => (float)xp / toLevelThree,
                3 => 1,
                _ => 0
            };
        }
    }
}
