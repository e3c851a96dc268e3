/*
 * Serializable record pairing a talent id with its level.
 */
using System;
using com.ootii.Messages;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;

namespace TalvoNo
{
    [Serializable]
    public class TalentState
    {
        public string id;
        public int talentLevel;
    }
}
