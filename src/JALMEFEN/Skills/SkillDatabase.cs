/*
 * Static registry of Skills, filled from Skill.Start. Add ignores skills already listed; Get
 * returns the first with an equal id, or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALMEFEN.Skills
{
    public static class SkillDatabase
    {
        private static List<Skill> skills = new();
        public static void Add(Skill skill)
        {
            if (skills.Contains(skill))
                return;
            skills.Add(skill);
        }

        public static Skill Get(string id)
        {
            return skills.Find(s => s.id.Equals(id));
        }

    }
}
