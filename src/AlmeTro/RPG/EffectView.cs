using System;
using TalvoNo;
using UnityEngine;

namespace AlmeTro.RPG
{
    /// <summary>
    /// This struct is what we use to display our data on the status effect display.
    /// </summary>
    [Serializable]
    public struct EffectView
    {
        /// <summary>
        /// As a struct this is copied on assignment, so editing a copy leaves the displayed entry
        /// unchanged.
        /// </summary>
        public Talent talent;
        public bool isMaleficentEffect;
        public bool isTimeless;
        public float timeInSeconds;
        public int stacks;
        public float createdAt;
    }
}
