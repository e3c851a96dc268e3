/*
 * Payload delegate with the same signature as PayloadHandler, though C# will not convert between
 * the two.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace TalvoNo
{
    public delegate void TalentProxyEvent(Payload payload);

}
