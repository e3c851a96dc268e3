/*
 * Delegate that passes a Talent to each subscriber.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace TalvoNo
{
    public delegate void FusionManipulationEvent(Talent talent);
}
