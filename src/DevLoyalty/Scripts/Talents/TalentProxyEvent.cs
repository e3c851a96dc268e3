using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace TalvoNo
{
    public delegate void TalentProxyEvent(Payload payload);

}
