/*
 * Propagation modes with None at 0, followed by Replica and Bridge.
 */
using UnityEngine;

namespace JALMEFEN.ActionPipelineSystem
{
    public enum PropagationType
    {
        None, Replica, Bridge
    }
}
